/*
 * Lists SQL Server names and their databases for the backup UI; as a MarshalByRefObject it is
 * handed to callers by reference across application domain boundaries. GetServers merges three
 * sources in order: the SMO wrapper's own list, the InstalledInstances registry value, and running
 * Windows services whose display name starts with "SQL Server (". Both merged sources yield bare
 * instance names, which MergeServerNamesUnique turns into local machine-qualified names and
 * deduplicates. Database queries and SMO loading are passed straight to the wrapper held by the
 * factory.
 */
using System;
using CymeVelCoreStructure.FunctionalSubsystems.DatabaseBackup;
using System.Collections.Generic;
using Utils;
using Microsoft.Win32;
using System.Linq;
using System.Management;


namespace CymeVel.SQLServerDatabaseBackup.UI
{
    public class SQLServerInfo : MarshalByRefObject, ISQLServerInfo
    {
        private SmoWrapperFactory _wrapperFactory;

        public SQLServerInfo(SmoWrapperFactory wrapperFactory)
        {
            _wrapperFactory = wrapperFactory;
        }

        /// <summary>
        /// Returns a collection of server names where this task can operate
        /// </summary>
        public ICollection<String> GetServers()
        {
            List<String> serverNames = new List<string>();
            // The wrapper's names are added exactly as returned, with no duplicate check; only the
            // names merged afterwards are compared against the list.
            serverNames.AddRange(_wrapperFactory.Wrapper.GetServers());
            //Get other servers and add
            IEnumerable<String> searchedServerNames = GetSQLServerFromRegistry();
            // Registry and service results for the same instance become the same full name, so the
            // second merge adds nothing for an instance already found in the registry.
            MergeServerNamesUnique(serverNames, searchedServerNames);
            searchedServerNames = GetSQLNetworkServerFromMMC();
            MergeServerNamesUnique(serverNames, searchedServerNames);
            return serverNames;
        }

        /// <summary>
        /// Fetches all databases of a specified server
        /// </summary>
        public ICollection<DatabaseEntry> GetDatabases(String serverName, String userName, String password)
        {
            // Does the same as FetchDatabases with credentials; both overloads forward to the
            // wrapper unchanged.
            return _wrapperFactory.Wrapper.FetchDatabases(serverName, userName, password);
        }
        /// <summary>
        /// Fetches all databases of a specified server
        /// </summary>
        public ICollection<DatabaseEntry> GetDatabases(String serverName)
        {
            return _wrapperFactory.Wrapper.FetchDatabases(serverName);
        }

        #region Search for servers
        private IEnumerable<String> GetSQLServerFromRegistry()
        {
            List<String> serverNames = new List<string>();
            try
            {
                using RegistryKey keyLocal = Registry.LocalMachine.OpenSubKey("Software\\Microsoft\\Microsoft SQL Server\\");
                // If the key is missing, keyLocal is null and GetValue throws; that exception is
                // caught below, so a missing registry entry yields an empty list rather than an
                // error.
                String[] instanceNames = (String[])keyLocal.GetValue("InstalledInstances");
                if ((instanceNames == null) || (instanceNames.Length == 0))
                {
                    return serverNames;
                }
                // Null or empty entries in the multi-string value are dropped by
                // FilterEmptyValues.
                serverNames.AddRange(instanceNames.Where(FilterEmptyValues));
            }
            catch (Exception ex)
            {
                Logger.WriteException(ex);
            }
            return serverNames;
        }

        /// <summary>
        /// Throws NullReferenceException when either list is null. Otherwise every non-empty
        /// instance name is turned into a full server name and appended only when the list does not
        /// already hold it.
        /// </summary>
        private static void MergeServerNamesUnique(List<string> serverNames, IEnumerable<string> searchedServerNames)
        {
            if (serverNames == null)
            {
                Logger.WriteText("Error on LoadData() -> Can't merge servers with a null list");
                throw new NullReferenceException("The server name is an invalid value");
            }
            if (searchedServerNames == null)
            {
                throw new NullReferenceException("The server name is an invalid value");
            }
            foreach (string instanceName in searchedServerNames)
            {
                string serverName = instanceName;

                if (string.IsNullOrEmpty(serverName))
                {
                    Logger.WriteText("Error on LoadData() -> Can't merge server with a null name");
                    continue;
                }

                // The full name is always built from the local machine name, whatever the source;
                // machine PC1 with instance SQLEXPRESS gives PC1\SQLEXPRESS.
                serverName = Environment.MachineName;

                if (string.IsNullOrEmpty(serverName))
                {
                    Logger.WriteText("Error on LoadData() -> ServerName is null or an empty string");
                    throw new NullReferenceException("The server name is an invalid value");
                }

                // The default instance MSSQLSERVER is addressed by the machine name alone, giving
                // PC1.
                if (instanceName != "MSSQLSERVER")
                {
                    serverName = serverName + @"\" + instanceName;
                }

                // Find returns null when no element matches; the match uses String.Equals, which
                // is exact and case-sensitive.
                if (serverNames.Find(delegate(String s) { return s.Equals(serverName); }) == null)
                    serverNames.Add(serverName);
            }
        }

        private static IEnumerable<String> GetSQLNetworkServerFromMMC()
        {
            List<String> serverNames = new List<string>();
            try
            {
                String productLabel = "SQL Server (";
                ManagementScope scope = new ManagementScope();
                // The WMI query runs in the default scope of the local machine; the LIKE pattern
                // matches display names such as "SQL Server (SQLEXPRESS)".
                ObjectQuery query = new ObjectQuery("Select * from Win32_Service Where DisplayName Like 'SQL Server (%'");

                using (ManagementObjectSearcher searcher = new ManagementObjectSearcher(scope, query))
                {
                    using (ManagementObjectCollection collection = searcher.Get())
                    {
                        foreach (ManagementObject management in collection)
                        {
                            // Stopped services are skipped, so only running instances are
                            // reported.
                            bool running = (bool)management["Started"];
                            if (running)
                            {
                                string fullname = management["DisplayName"] as string;
                                if (fullname.StartsWith(productLabel))
                                {
                                    // The label is removed and all trailing ')' characters are
                                    // trimmed, so "SQL Server (SQLEXPRESS)" gives SQLEXPRESS.
                                    string instancename = fullname.Substring(productLabel.Length).TrimEnd(')');
                                    serverNames.Add(instancename);
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any WMI failure is logged, and the names collected before it are still returned.
                Logger.WriteException(ex);
            }
            return serverNames;
        }



        #endregion

        public ICollection<DatabaseEntry> FetchDatabases(String serverName, String userName, String password)
        {
            return _wrapperFactory.Wrapper.FetchDatabases(serverName, userName, password);
        }

        public ICollection<DatabaseEntry> FetchDatabases(String serverName)
        {
            return _wrapperFactory.Wrapper.FetchDatabases(serverName);
        }

        public Boolean LoadSMO()
        {
            // Returns false without calling the wrapper when the factory has none; the other
            // members use Wrapper without this check.
            if (_wrapperFactory.Wrapper == null)
            {
                return false;
            }
            return _wrapperFactory.Wrapper.LoadSmo();
        }

        /// <summary>
        /// Predicate used by Where in GetSQLServerFromRegistry to drop null or empty instance
        /// names.
        /// </summary>
        static bool FilterEmptyValues(String s)
        {
            return !String.IsNullOrEmpty(s);
        }
    }
}
