using System;

namespace BelmeLia.Model
{
    /// <summary>
    /// Ordinals run from LogicalName = 0 in declaration order, so FileGroupName is 3 and
    /// TDEThumbprint is 20.
    /// </summary>
    public enum RestoreFileColumns
    {
        /// <summary>
        /// The logical name
        /// </summary>
        LogicalName = 0,
        /// <summary>
        /// The physical name
        /// </summary>
        PhysicalName,
        /// <summary>
        /// The type
        /// </summary>
        Type,
        FileGroupName,
        Size,
        MaxSize,
        FileId,
        CreateLSN,
        DropLSN,
        UniqueId,
        ReadOnlyLSN,
        ReadWriteLSN,
        BackupSizeInBytes,
        SourceBlockSize,
        FileGroupId,
        LogGroupGUID,
        DifferentialBaseLSN,
        DifferentialBaseGUID,
        IsReadOnly,
        IsPresent,
        TDEThumbprint
    }
}
