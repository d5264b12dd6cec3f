using System;
using System.IO;

namespace CymeVelCommon.Paths
{
    /// <summary>
    /// Full path of a local file or folder, compared by value.
    /// </summary>
    [Serializable]
    public sealed class CymeVelLocalPath : IEquatable<CymeVelLocalPath>
    {
        private CymeVelLocalPath(string fullPath)
        {
            FullPath = Path.TrimEndingDirectorySeparator(Path.GetFullPath(fullPath));
        }

        /// <summary>
        /// Full path of the element.
        /// </summary>
        public string FullPath { get; private set; }

        /// <summary>
        /// Wraps a local path.
        /// </summary>
        public static CymeVelLocalPath Wrap(string path)
        {
            return new CymeVelLocalPath(path);
        }

        /// <summary>
        /// Returns the path of a child element.
        /// </summary>
        public CymeVelLocalPath Combine(string relativePath)
        {
            return new CymeVelLocalPath(Path.Combine(FullPath, relativePath));
        }

        /// <summary>
        /// Returns the path of the parent folder.
        /// </summary>
        public CymeVelLocalPath GetParent()
        {
            return new CymeVelLocalPath(Path.GetDirectoryName(FullPath));
        }

        /// <summary>
        /// Returns the name of the element.
        /// </summary>
        public string GetFileName()
        {
            return Path.GetFileName(FullPath);
        }

        public bool Equals(CymeVelLocalPath other)
        {
            return !ReferenceEquals(other, null) && FullPath == other.FullPath;
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as CymeVelLocalPath);
        }

        public override int GetHashCode()
        {
            return FullPath.GetHashCode();
        }

        public static bool operator ==(CymeVelLocalPath left, CymeVelLocalPath right)
        {
            return ReferenceEquals(left, null) ? ReferenceEquals(right, null) : left.Equals(right);
        }

        public static bool operator !=(CymeVelLocalPath left, CymeVelLocalPath right)
        {
            return !(left == right);
        }
    }
}
