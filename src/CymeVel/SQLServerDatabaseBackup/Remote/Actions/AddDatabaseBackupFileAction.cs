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
	/// <param name="fileSize">Размер передаваемых данных.</param>
	/// <param name="pODatabaseName">Оригинальное имя резервируемой базы данных.</param>
	/// <param name="pTypeDatabaseBackup">Тип бэкапа базы данных.</param>
	public AddDatabaseBackupFileAction (ILoggedUserContext pLoggedUserContext, long parentId, string fileName, DateTime localModificationDate, byte attributes, string contentType, FileStream pFileStream, RemoteFileDescription pRemoteFileDescription, StreamDecoratorProvider streamDecoratorProvider, long fileSize, string pODatabaseName, DBBackupType pTypeDatabaseBackup):
		base(pLoggedUserContext, parentId, fileName, localModificationDate, attributes, false, contentType, pFileStream, pRemoteFileDescription, streamDecoratorProvider)
	{
		if (pODatabaseName == null) 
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

		//Установим размер файла, который будет передаваться.
		FileSizeEx = fileSize;

		//Установим оригинальное имя базы данных.
		ODatabaseName = pODatabaseName;
	}

	/// <summary>
	/// Возвращает длину бэкапа.
	/// </summary>
	private long FileSizeEx
	{
		get;
		set;
	}

	/// <summary>
	/// Возвращает оригинальное имя резервируемой базы данных.
	/// </summary>
	private String ODatabaseName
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
		return new AddDatabaseBackupFilePackage(ParentId, FileName, FileSize, _localModificationDate, _attributes, _contentType, (byte)(int)RemoteFileDescription.Encryption, FileSizeEx, TypeDatabaseBackup, ODatabaseName);
	}
}
