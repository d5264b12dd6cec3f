using System;

namespace CymeVelCommon.Paths
{
    /// <summary>
    /// Path of an element on the storage server as the user sees it ('/'-separated, from the root).
    /// </summary>
    [Serializable]
    public sealed class CymeVelVisualRemotePath
    {
        private CymeVelVisualRemotePath(string fullPath)
        {
            FullPath = "/" + fullPath.Replace('\\', '/').Trim('/');
        }

        /// <summary>
        /// Full path of the element.
        /// </summary>
        public string FullPath { get; private set; }

        /// <summary>
        /// Wraps a remote path.
        /// </summary>
        public static CymeVelVisualRemotePath Wrap(string path)
        {
            return new CymeVelVisualRemotePath(path);
        }

        /// <summary>
        /// Returns the path of a child element.
        /// </summary>
        public CymeVelVisualRemotePath Combine(string name)
        {
            return new CymeVelVisualRemotePath(FullPath + "/" + name);
        }

        /// <summary>
        /// Returns the path of the parent folder.
        /// </summary>
        public CymeVelVisualRemotePath GetParent()
        {
            return new CymeVelVisualRemotePath(FullPath.Substring(0, FullPath.LastIndexOf('/')));
        }

        /// <summary>
        /// Returns the name of the element.
        /// </summary>
        public string GetFileName()
        {
            return FullPath.Substring(FullPath.LastIndexOf('/') + 1);
        }

        public override string ToString()
        {
            return FullPath;
        }
    }
}
