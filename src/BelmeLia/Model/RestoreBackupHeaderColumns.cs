using System;

namespace BelmeLia.Model
{
    /// <summary>
    /// Represents the database backup header columns
    /// </summary>
    public enum RestoreBackupHeaderColumns
    {
        /// <summary>
        /// The backup name
        /// </summary>
        BackupName = 0,
        /// <summary>
        /// The backup description
        /// </summary>
        BackupDescription,
        /// <summary>
        /// The backup type
        /// </summary>
        BackupType,
        /// <summary>
        /// The expiration date
        /// </summary>
        ExpirationDate,
        /// <summary>
        /// The compressed flag
        /// </summary>
        Compressed,
        /// <summary>
        /// The position
        /// </summary>
        Position,
        /// <summary>
        /// The device type
        /// </summary>
        DeviceType,
        /// <summary>
        /// The user name
        /// </summary>
        UserName,
        /// <summary>
        /// The server name
        /// </summary>
        ServerName,
        /// <summary>
        /// The database name
        /// </summary>
        DatabaseName,
        /// <summary>
        /// The database version
        /// </summary>
        DatabaseVersion,
        /// <summary>
        /// The database creation date
        /// </summary>
        DatabaseCreationDate,
        /// <summary>
        /// The backup size
        /// </summary>
        BackupSize,
        /// <summary>
        /// The first LSN, (log sequence number)
        /// </summary>
        FirstLSN,

        /// <summary>
        /// Members from here on have no explicit value, so each is one more than the one before it.
        /// LastLSN is therefore 14, and every ordinal follows declaration order.
        /// </summary>
        LastLSN,

        CheckpointLSN,

        DatabaseBackupLSN,

        BackupStartDate,

        BackupFinishDate,

        SortOrder,

        CodePage,

        UnicodeLocaleId,

        UnicodeComparisonStyle,

        CompatibilityLevel,

        SoftwareVendorId,

        SoftwareVersionMajor,

        SoftwareVersionMinor,

        SoftwareVersionBuild,

        MachineName,

        Flags,

        BindingID,

        RecoveryForkID,

        Collation,

        FamilyGUID,

        HasBulkLoggedData,

        IsSnapshot,

        IsReadOnly,

        IsSingleUser,

        HasBackupChecksums,

        IsDamaged,

        BeginsLogChain,

        HasIncompleteMetaData,

        IsForceOffline,

        IsCopyOnly,

        FirstRecoveryForkID,

        ForkPointLSN,

        RecoveryModel,

        /// <summary>
        /// This DifferentialBaseLSN is 47, while the member of the same name in RestoreFileColumns
        /// is 16. The two enums are numbered independently.
        /// </summary>
        DifferentialBaseLSN,

        DifferentialBaseGUID,

        BackupTypeDescription,

        BackupSetGUID,

        /// <summary>
        /// This is the last member, at 51. Adding, removing or reordering any earlier member shifts
        /// this ordinal and every one after the change.
        /// </summary>
        CompressedBackupSize
    }
}
