// Namespaces that the code imports and that hold no type.

namespace CymeVelCommon.Debug { }

namespace CymeVelCoreStructure.FunctionalSubsystems.DatabaseBackup.Enums { }

namespace CymeVelCoreStructure.FunctionalSubsystems.DatabaseBackup.Exceptions { }

namespace CymeVelCoreStructure.FunctionalSubsystems.SqlServerUtils { }

namespace CymeVelCoreStructure.Logic.GUIContext { }

namespace CymeVelCoreStructure.Logic.SQLServerWrapper { }

namespace CymeVelCoreStructure.RemoteCommunication.ClientTransfers { }

namespace CymeVelCoreStructure.RemoteCommunication.Exceptions.RSyncExceptions.CommandExceptions { }

namespace CymeVelCoreStructure.RemoteCommunication.RSyncCommands { }

namespace CymeVel.SQLServerDatabaseBackup.DatabaseBackup.Interfaces { }
