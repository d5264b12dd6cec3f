namespace CymeVelCoreStructure.FunctionalSubsystems
{
    /// <summary>
    /// Decides whether the packages of an upload are compressed.
    /// </summary>
    public abstract class AbstractPackageCompressionFeature
    {
        /// <summary>
        /// Returns whether package compression is used when <paramref name="wanted"/> asks for it.
        /// </summary>
        public abstract bool EnsureAvaliability(bool wanted);
    }
}
