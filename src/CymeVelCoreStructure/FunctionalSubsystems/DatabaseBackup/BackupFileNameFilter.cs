using System;
using System.Globalization;
using System.IO;
using System.Text.RegularExpressions;

namespace CymeVelCoreStructure.FunctionalSubsystems.DatabaseBackup
{
    /// <summary>
    /// Names of the backup files of one database of a server:
    /// "{server}_{database}_{yyyyMMddHHmmssfff}_{FULL|DIFF}.bak" plain, ".zip" instead of ".bak" compressed,
    /// and "{server}_{database}_{yyyyMMddHHmmssfff}.tmp" while compressing; characters not allowed in file names become '_'.
    /// </summary>
    public class BackupFileNameFilter
    {
        private const string TimeFormat = "yyyyMMddHHmmssfff";
        private readonly string _prefix;
        private readonly Regex _pattern;

        public BackupFileNameFilter(string serverName, string databaseName)
        {
            _prefix = Clean(serverName) + "_" + Clean(databaseName) + "_";
            _pattern = new Regex("^" + Regex.Escape(_prefix) + @"\d{17}(_(FULL|DIFF)\.(bak|zip)|\.tmp)$", RegexOptions.IgnoreCase);
        }

        /// <summary>
        /// Tells whether a file name is one of this database's backup files (plain, compressed or being compressed).
        /// </summary>
        public bool IsBackupFile(string fileName)
        {
            return _pattern.IsMatch(fileName);
        }

        /// <summary>
        /// Name of the plain backup file made at the given time.
        /// </summary>
        public string CreateServerFileName(DateTime backupTime, DBBackupType type)
        {
            return CreateServerFileName(backupTime, type, false);
        }

        /// <summary>
        /// Name of the backup file made at the given time, compressed or not.
        /// </summary>
        public string CreateServerFileName(DateTime backupTime, DBBackupType type, bool compressed)
        {
            return _prefix + backupTime.ToString(TimeFormat, CultureInfo.InvariantCulture) + (type == DBBackupType.DIFF ? "_DIFF" : "_FULL") + (compressed ? ".zip" : ".bak");
        }

        /// <summary>
        /// Name of the file the backup made at the given time is compressed into.
        /// </summary>
        public string CreateTemporaryCompressedFile(DateTime backupTime)
        {
            return _prefix + backupTime.ToString(TimeFormat, CultureInfo.InvariantCulture) + ".tmp";
        }

        private static string Clean(string name)
        {
            foreach (char c in Path.GetInvalidFileNameChars())
            {
                name = name.Replace(c, '_');
            }
            return name.Replace('\\', '_').Replace(':', '_');
        }
    }
}
