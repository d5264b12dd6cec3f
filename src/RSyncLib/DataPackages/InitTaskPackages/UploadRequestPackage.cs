namespace RSyncLib.DataPackages.InitTaskPackages
{
    /// <summary>
    /// Package that starts an upload; the file's data packages follow it.
    /// </summary>
    public abstract class UploadRequestPackage : DataPackage
    {
        protected UploadRequestPackage(PackageType type) : base(type)
        {
        }
    }
}
