namespace CymeVelCoreStructure.FunctionalSubsystems
{
    /// <summary>
    /// Package compression (deflate) that the storage server always undoes.
    /// </summary>
    public sealed class PackageCompressionFeature : AbstractPackageCompressionFeature
    {
        public override bool EnsureAvaliability(bool wanted)
        {
            return wanted;
        }
    }
}
