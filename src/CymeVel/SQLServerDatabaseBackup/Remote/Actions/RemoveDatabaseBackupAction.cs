using System;
using CymeVelRemoteActions.RSync.RemoteActions;
using CymeVelCoreStructure.RemoteCommunication.Actions;
using CymeVel.SQLServerDatabaseBackup.Remote.Actions;
using RSyncLib;
using RSyncLib.DataPackages.InitTaskPackages.SQLBackupPackages;

/// <summary>
/// Выполняет запрос на удаление бэкапа с заданным уникальным идентификатором.
/// </summary>
internal sealed class RemoveDatabaseBackupAction : RSyncRemoteAction, IRemoveDatabaseBackupRemoteAction
{
	public RemoveDatabaseBackupAction(Utils.ILoggedUserContext loggedUser, UInt64 databaseBackupId) : base(loggedUser)
	{
		DatabaseBackupId = databaseBackupId;
	}

	/// <summary>
	/// Возвращает или задает уникальный идентификатор бекапа.
	/// </summary>
	public UInt64 DatabaseBackupId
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
		pOS.SendPackage(new RemoveDatabaseBackupPackage(DatabaseBackupId));
	}
}
