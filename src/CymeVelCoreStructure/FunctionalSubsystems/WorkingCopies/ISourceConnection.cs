using CymeVelCommon.Paths;

namespace CymeVelCoreStructure.FunctionalSubsystems.WorkingCopies
{
    /// <summary>
    /// Access to local files.
    /// </summary>
    public interface ISourceConnection
    {
        /// <summary>
        /// Describes a file.
        /// </summary>
        IFSInfo GetInfo(CymeVelLocalPath path);

        /// <summary>
        /// Tells whether a file exists.
        /// </summary>
        bool Exists(CymeVelLocalPath path);
    }
}
