-- A legacy configuration database at version 1: the layout that the upgrade scripts of Resources.resx start from
-- (version 2: Version2UpgradeScript, version 3: Version3UpgradeScript), with tasks, two schedules
-- and segments named by Windows paths.
CREATE TABLE databasebackup (id INTEGER PRIMARY KEY AUTOINCREMENT, scheduleid INTEGER, server TEXT, userloginauthorization BOOLEAN,
    login TEXT, password TEXT, databasename TEXT, targetpathonCymevel TEXT, temporarylocalpath TEXT, forcefullbackup BOOLEAN,
    lastbackuptime DATETIME, incrementalbackupsamountsincelastfull INTEGER, maxincrementalbackupsamount INTEGER, idonserver INTEGER);
CREATE TABLE schedules (ID INTEGER PRIMARY KEY AUTOINCREMENT, NAME TEXT, START_TIME DATETIME);
CREATE TABLE Segments (ID INTEGER PRIMARY KEY AUTOINCREMENT, ParentID INTEGER, Type INTEGER, Size INTEGER, Attributes INTEGER,
    Created DATETIME, Modified DATETIME, Hash TEXT, Name TEXT);
INSERT INTO schedules VALUES (1, 'Nightly', '2020-01-01 02:00:00'), (2, 'Weekly', '2020-01-05 03:00:00');
INSERT INTO databasebackup VALUES
    (1, 1, 'SQL1', 0, NULL, NULL, 'Sales', '/SQL/SQL1', 'tmp1', 0, '2020-01-02 02:10:00', 1, 5, 101),
    (2, 1, 'SQL1', 0, NULL, NULL, 'Stock', '/SQL/SQL1', 'tmp2', 1, NULL, 0, 5, 102),
    (3, 2, 'SQL2', 1, 'sa', 'pw', 'Hr', '/SQL/SQL2', 'tmp3', 0, NULL, 0, 3, 103);
INSERT INTO Segments (ID, ParentID, Type, Size, Attributes, Name) VALUES
    (1, 0, 1, 0, 16, 'C:\Backups\SQL1'), (2, 1, 2, 10, 32, 'C:\Backups\SQL1\Sales.bak'), (3, 0, 1, 0, 16, 'Plain');
PRAGMA user_version = 1;
