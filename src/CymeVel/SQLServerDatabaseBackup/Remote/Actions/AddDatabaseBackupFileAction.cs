using System;
using CymeVelRemoteActions.RSync.RemoteActions.Upload;
using RSyncLib.DataPackages.InitTaskPackages.UploadElementPackages.AddFilePackages;
using CymeVelCoreStructure.FunctionalSubsystems.DatabaseBackup;
using Utils;
using RSyncLib.DataPackages.InitTaskPackages;
using CymeVelCoreStructure.RemoteCommunication;
using System.IO;
using CymeVelCoreStructure.FunctionalSubsystems.Crypt;

/// <summary>
/// Выполняет запрос на добавление файла в список резервных копий стораджа.
/// </summary>
internal sealed class AddDatabaseBackupFileAction : AddFileRemoteAction
{
	/// <summary>
	/// Создает новый запрос на добавление резервной копии в список резервных копий стораджа.
	/// </summary>
	/// <param name="pLoggedUserContext">Контекст пользователя, от имени которого был осуществлен вход на сервер.</param>
	/// <param name="parentId">Идентификатор родительского каталога.</param>
	/// <param name="fileName">Имя файла.</param>
	/// <param name="localModificationDate">Дата локальной модификации.</param>
	/// <param name="attributes">Атрибуты файла.</param>
	/// <param name="contentType">Тип файла.</param>
	/// <param name="pFileStream">Поток для доступа к файлу.</param>
	/// <param name="pRemoteFileDescription">Описание папки на удаленном устройстве.</param>
	/// <param name="streamDecoratorProvider">Поставщик декораторов Stream, со всеми необходимыми данными для создания декоратора.</param>
	/// <param name="backupInfoIdOnServer">Идентификатор бэкапа базы данных на сервере.</param>
	/// <param name="backupComment">Комментарий к бэкапу.</param>
	/// <param name="pTypeDatabaseBackup">Тип бэкапа базы данных.</param>
	public AddDatabaseBackupFileAction (ILoggedUserContext pLoggedUserContext, long parentId, string fileName, DateTime localModificationDate, byte attributes, string contentType, FileStream pFileStream, RemoteFileDescription pRemoteFileDescription, StreamDecoratorProvider streamDecoratorProvider, long backupInfoIdOnServer, string backupComment, DBBackupType pTypeDatabaseBackup):
		base(pLoggedUserContext, parentId, fileName, localModificationDate, attributes, false, contentType, pFileStream, pRemoteFileDescription, streamDecoratorProvider)
	{
		if (backupComment == null) 
			throw new ArgumentNullException("Имя базы данных не может быть пустым");

		//Установим тип бекапа базы данных.
		switch (pTypeDatabaseBackup) 
		{
			case DBBackupType.Diffrential:
				TypeDatabaseBackup = AddDatabaseBackupFilePackage.DatabaseBackupType.Diffrential;
				break;
			case DBBackupType.Full:
				TypeDatabaseBackup = AddDatabaseBackupFilePackage.DatabaseBackupType.Full;
				break;
			default:
				throw new ArgumentException("Попытка создания резервной копии неопределенного типа.");
		}

		//Установим идентификатор бэкапа на сервере.
		BackupInfoIdOnServer = backupInfoIdOnServer;

		//Установим комментарий к бэкапу.
		BackupComment = backupComment;
	}

	/// <summary>
	/// Возвращает идентификатор бэкапа базы данных на сервере.
	/// </summary>
	private long BackupInfoIdOnServer
	{
		get;
		set;
	}

	/// <summary>
	/// Возвращает комментарий к бэкапу.
	/// </summary>
	private String BackupComment
	{
		get;
		set;
	}

	/// <summary>
	/// Возвращает тип бэкапа базы данных.
	/// </summary>
	private AddDatabaseBackupFilePackage.DatabaseBackupType TypeDatabaseBackup
	{
		get;
		set;
	}

	/// <summary>
	/// Генерирует пакет запроса к удаленному объекту для бэкапа резервной копии.
	/// </summary>
	/// <returns>Пакет данных для инициализации процесса резервного копирования (только для резервных копий).</returns>
	protected sealed override UploadRequestPackage GenerateInitPackage()
	{
		return new AddDatabaseBackupFilePackage(ParentId, FileName, FileSize, _localModificationDate, _attributes, _contentType, (byte)RemoteFileDescription.Encryption, BackupInfoIdOnServer, TypeDatabaseBackup, BackupComment);
	}
}
