namespace RSyncLib.DataPackages
{
    /// <summary>
    /// Answer that ends a request carried out.
    /// </summary>
    public sealed class DonePackage : DataPackage
    {
        public DonePackage() : base(PackageType.Done)
        {
        }
    }
}
