namespace CymeVelCoreStructure.Configuration
{
    /// <summary>
    /// Settings of the user's profile.
    /// </summary>
    public class ProfileConfiguration
    {
        public ProfileConfiguration(string temporaryPath, string defaultBackupFolder)
        {
            TemporaryPath = temporaryPath;
            DefaultBackupFolder = defaultBackupFolder;
        }

        /// <summary>
        /// Local folder for temporary files.
        /// </summary>
        public string TemporaryPath { get; private set; }

        /// <summary>
        /// Remote folder that receives backups when none is chosen.
        /// </summary>
        public string DefaultBackupFolder { get; private set; }
    }
}
