using CymeVelCommon.Paths;

namespace CymeVelCoreStructure.FunctionalSubsystems.WorkingCopies
{
    /// <summary>
    /// Description of a local file.
    /// </summary>
    public interface IFSInfo
    {
        /// <summary>
        /// Path of the file.
        /// </summary>
        CymeVelLocalPath LocalPath { get; }

        /// <summary>
        /// Size of the file in bytes.
        /// </summary>
        long Size { get; }
    }
}
