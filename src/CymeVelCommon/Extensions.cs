using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace CymeVelCommon
{
    /// <summary>
    /// Helpers shared by the client's subsystems.
    /// </summary>
    public static class Extensions
    {
        /// <summary>
        /// Packs file attributes into the byte the storage server keeps.
        /// </summary>
        public static sbyte FileAttributesToSbyte(FileAttributes attributes)
        {
            return (sbyte)attributes;
        }

        /// <summary>
        /// Returns the MIME type of a file by its extension.
        /// </summary>
        public static string GetMimeType(string fileName)
        {
            return Path.GetExtension(fileName).ToLowerInvariant() == ".zip" ? "application/zip" : "application/octet-stream";
        }

        /// <summary>
        /// Returns the elements of a collection typed as one of their base types.
        /// </summary>
        public static ICollection<TResult> TransformCollection<TResult, TSource>(this ICollection<TSource> source) where TSource : TResult
        {
            return source.Cast<TResult>().ToList();
        }
    }
}
