using CymeVelCoreStructure.FunctionalSubsystems.DatabaseBackup.Interfaces;

namespace CymeVel.SQLServerDatabaseBackup
{
	/// <summary>
	/// Plain mutable holder of connection settings. Setters do no validation, so any field may be
	/// null or empty. Login and password are kept whatever the authentication type.
	/// </summary>
	public class ServerConnectionInfo
	{

		/// <summary>
		/// Выбранный сервер
		/// </summary>
		private string selectedServer;
		/// <summary>
		/// Тип аутентификации SQL сервера
		/// </summary>
		private AuthenticationType authenticationType;
		/// <summary>
		/// Логин для подключения (не нужен при AuthenticationType.Windows)
		/// </summary>
		private string login;
		/// <summary>
		/// Пароль (не нужен при AuthenticationType.Windows)
		/// </summary>
		private string password;



		/// <summary>
		/// Выбранный сервер
		/// </summary>
		public string SelectedServer
		{
			get { return selectedServer; }
			set { selectedServer = value; }
		}

		/// <summary>
		/// Тип аутентификации SQL сервера
		/// </summary>
		public AuthenticationType AuthenticationType
		{
			get { return authenticationType; }
			set { authenticationType = value; }
		}

		/// <summary>
		/// Логин для подключения (не нужен при AuthenticationType.Windows)
		/// </summary>
		public string Login
		{
			get { return login; }
			set { login = value; }
		}

		/// <summary>
		/// Пароль (не нужен при AuthenticationType.Windows)
		/// </summary>
		public string Password
		{
			get { return password; }
			set { password = value; }
		}
	}

}
