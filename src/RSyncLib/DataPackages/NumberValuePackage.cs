using System;
using System.IO;

namespace RSyncLib.DataPackages
{
    /// <summary>
    /// Answer that carries one number.
    /// </summary>
    public sealed class NumberValuePackage : DataPackage
    {
        public NumberValuePackage(long value) : base(PackageType.NumberValue)
        {
            Value = value;
        }

        /// <summary>
        /// Reads the package from its bytes.
        /// </summary>
        public NumberValuePackage(byte[] data) : this(BitConverter.ToInt64(data, 1))
        {
        }

        /// <summary>
        /// The number.
        /// </summary>
        public long Value { get; private set; }

        protected override void WriteFields(BinaryWriter writer)
        {
            writer.Write(Value);
        }
    }
}
