using CymeVelCommon.Paths;

namespace CymeVelCoreStructure.FunctionalSubsystems.WorkingCopies
{
    /// <summary>
    /// Opens access to local files.
    /// </summary>
    public interface ISourceAccessManager
    {
        /// <summary>
        /// Opens access to the files under a folder.
        /// </summary>
        ISourceConnection CreateConnection(CymeVelLocalPath root);
    }
}
