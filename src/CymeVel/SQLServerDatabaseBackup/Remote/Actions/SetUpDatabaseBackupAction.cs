using System;
using CymeVelRemoteActions.RSync.RemoteActions;
using CymeVelCoreStructure.RemoteCommunication.Actions;
using CymeVel.SQLServerDatabaseBackup.Remote.Actions;
using RSyncLib;
using RSyncLib.DataPackages.InitTaskPackages.SQLBackupPackages;
using RSyncLib.DataPackages;

/// <summary>
/// Выполняет запрос на первичную настройку сервера с инструментами работы с бекапами баз данных.
/// </summary>
internal sealed class SetUpDatabaseBackupAction : RSyncRemoteAction, ISetUpDatabaseBackupRemoteAction
{
	private String userSid;

	private String scheduleName;

	public SetUpDatabaseBackupAction(Utils.ILoggedUserContext loggedUser, String userSid, String serverName, String databaseName, UInt32 maxBackupsAmountOnServer, String scheduleName) : base(loggedUser)
	{
		this.userSid = userSid;
		ServerName = serverName;
		DatabaseName = databaseName;
		MaxBackupsAmountOnServer = maxBackupsAmountOnServer;
		this.scheduleName = scheduleName;
	}

	/// <summary>
	/// Возвращает имя сервера-источника бэкапа.
	/// </summary>
	public String ServerName
	{
		get;
		private set;
	}

	/// <summary>
	/// Возвращает имя базы-источника бэкапа.
	/// </summary>
	public String DatabaseName
	{
		get;
		private set;
	}

	/// <summary>
	/// Возвращает SID пользователя, для которого настраивается бэкап.
	/// </summary>
	public String GetUserSid()
	{
		return userSid;
	}

	/// <summary>
	/// Возвращает максимальное число бэкапов, которое может храниться на сервере.
	/// </summary>
	public UInt32 MaxBackupsAmountOnServer
	{
		get;
		private set;
	}

	/// <summary>
	/// Возвращает имя расписания бэкапа.
	/// </summary>
	public String GetScheduleName()
	{
		return scheduleName;
	}

	/// <summary>
	/// Возвращает или задает уникальный идентификатор бекапа базы данных, настроенного в ходе выполнения действия.
	/// </summary>
	/// <remarks>
	/// До окончания выполнения данного действия это свойство равно 0. После окончания выполнения возвращает уникальный идентификтаор бэкапа прочитанный с сервера.
	/// </remarks>
	public Int64 DatabaseBackupId
	{
		get;
		private set;
	}

	/// <summary>
	/// Обрабатывает запрос к удаленному объекту.
	/// </summary>
	/// <param name="pOS"><see cref="PackageOrientedStream"/> на оснвое которого проводится дальнейшее общение с объектом, к которму был сделан запрос.</param>
	protected override void ProceedRequestInternal(PackageOrientedStream pOS)
	{
		// Формируем пакет с запросом и отправляем его.
		pOS.SendPackage(new SetUpNewDatabaseBackupPackageV2(GetUserSid(), ServerName, DatabaseName, MaxBackupsAmountOnServer, GetScheduleName()));

		// Читаем в ответ уникальный идентфикатор бекапа базы.
        NumberValuePackage databaseBackupIdPackage = new NumberValuePackage(pOS.ReadPackage());
        DatabaseBackupId = databaseBackupIdPackage.Value;
	}
}
