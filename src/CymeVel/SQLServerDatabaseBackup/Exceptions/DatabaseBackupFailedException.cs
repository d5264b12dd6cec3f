/*
 * Serializable backup-failure exception whose equality depends only on its Message text;
 * GetHashCode hashes the same text, returning 0 for null, so equal instances hash alike.
 */
using System;
using CymeVelCoreStructure.FunctionalSubsystems;
using CymeVelCoreStructure.FunctionalSubsystems.DatabaseBackup.Exceptions;
using CymeVelCoreStructure.FunctionalSubsystems.DatabaseBackup.Enums;

namespace CymeVel.SQLServerDatabaseBackup.Exceptions
{
	[Serializable]
	public class DatabaseBackupFailedException : SQLServerBackupException
	{
		public bool Equals(DatabaseBackupFailedException other)
		{
			if (ReferenceEquals(null, other)) return false;
			if (ReferenceEquals(this, other)) return true;
			return string.Equals(other.Message, Message);
		}

		public override bool Equals(object obj)
		{
			if (ReferenceEquals(null, obj)) return false;
			if (ReferenceEquals(this, obj)) return true;
			// Only the exact type matches, so an instance of a subclass never equals one of this
			// class.
			if (obj.GetType() != typeof(DatabaseBackupFailedException)) return false;
			return Equals((DatabaseBackupFailedException)obj);
		}

		public override int GetHashCode()
		{
			unchecked
			{
				return ((Message != null) ? Message.GetHashCode() : 0);
			}
		}
	}
}
