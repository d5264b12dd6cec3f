using System.IO;

namespace CymeVelCoreStructure.FunctionalSubsystems.Crypt
{
    /// <summary>
    /// Decorates the stream an upload writes its file bytes into; this one leaves them unchanged.
    /// </summary>
    public class StreamDecoratorProvider
    {
        /// <summary>
        /// Returns the stream to write the plain bytes into; disposing it completes <paramref name="target"/>'s data.
        /// </summary>
        public virtual Stream Decorate(Stream target)
        {
            return target;
        }
    }
}
