using System;
using CymeVelRemoteActions.RSync.RemoteActions;
using CymeVelCoreStructure.RemoteCommunication.Actions;
using CymeVel.SQLServerDatabaseBackup.Remote.Actions;
using RSyncLib;
using RSyncLib.DataPackages.InitTaskPackages.SQLBackupPackages;
using RSyncLib.DataPackages;

/// <summary>
/// Выполняет запрос на обновление параметров бэкапа с заданным уникальным идентификатором.
/// </summary>
internal sealed class UpdateDatabaseBackupAction : RSyncRemoteAction, IUpdateDatabaseBackupRemoteAction
{
	public UpdateDatabaseBackupAction(Utils.ILoggedUserContext loggedUser, UInt64 databaseBackupId, UInt32 maxBackupLimit) : base(loggedUser)
	{
		DatabaseBackupId = databaseBackupId;
		MaxBackupLimit = maxBackupLimit;
	}

	/// <summary>
	/// Возвращает или задает уникальный идентифткатор бекапа
	/// </summary>
	public UInt64 DatabaseBackupId
	{
		get;
		private set;
	}

    /// <summary>
    /// Возвращает или задает новое значение максимального количества бекапов на сервере.
    /// </summary>
    public UInt32 MaxBackupLimit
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
		//Формируем пакет с запросом и отправляем его.
		pOS.SendPackage(new UpdateDatabaseBackupPackage(DatabaseBackupId, MaxBackupLimit));
	}
}
