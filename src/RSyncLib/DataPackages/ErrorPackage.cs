using System;
using System.IO;
using CymeVelCoreStructure.RemoteCommunication.Exceptions.RSyncExceptions;

namespace RSyncLib.DataPackages
{
    /// <summary>
    /// Error that the storage server reports.
    /// </summary>
    public enum RSyncErrorCode : byte
    {
        Internal,
        ScheduleNotFound,
        DatabaseBackupInfoNotFound,
        FileLocked
    }

    /// <summary>
    /// Answer of a request that failed: the error code, then the message.
    /// </summary>
    public sealed class ErrorPackage : DataPackage
    {
        private readonly RSyncErrorCode code;
        private readonly string message;

        public ErrorPackage(RSyncErrorCode code, string message) : base(PackageType.Error)
        {
            this.code = code;
            this.message = message;
        }

        protected override void WriteFields(BinaryWriter writer)
        {
            writer.Write((byte)code);
            writer.Write(message);
        }

        /// <summary>
        /// Returns the exception that the bytes of an error package stand for.
        /// </summary>
        public static Exception ToException(byte[] data)
        {
            var reader = new BinaryReader(new MemoryStream(data, 1, data.Length - 1));
            var code = (RSyncErrorCode)reader.ReadByte();
            string message = reader.ReadString();
            switch (code)
            {
                case RSyncErrorCode.ScheduleNotFound:
                    return new ScheduleNotFoundException(message);
                case RSyncErrorCode.DatabaseBackupInfoNotFound:
                    return new DatabaseBackupInfoNotFoundException(message);
                case RSyncErrorCode.FileLocked:
                    return new FileLockedException(message);
                default:
                    return new RSyncServerInternalException(message);
            }
        }
    }
}
