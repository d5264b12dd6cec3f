// Stand-in for the CymeVel storage server, which cannot be had here. It listens on 127.0.0.1 at the port its
// setting gives and answers the RSync packages of the back end: database backup records, schedule names,
// folders and files (kept under files/ in its folder, the bytes as they are sent), its state in state.json.
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text.Json;
using System.Threading;
using RSyncLib;
using RSyncLib.DataPackages;

namespace CymeVel.StorageServerStandIn
{
    /// <summary>
    /// The storage server stand-in; usable in-process.
    /// </summary>
    public sealed class StorageServer
    {
        private readonly string folder;
        private readonly TcpListener listener;
        private readonly object gate = new object();

        public StorageServer(string folder, int port)
        {
            this.folder = folder;
            listener = new TcpListener(IPAddress.Loopback, port);
            Directory.CreateDirectory(Local("/"));
            State = File.Exists(StatePath) ? JsonSerializer.Deserialize<StorageState>(File.ReadAllText(StatePath)) : new StorageState();
        }

        /// <summary>
        /// Port from the first argument or CYMEVEL_STORAGE_PORT; folder from the second argument or CYMEVEL_STORAGE_FOLDER (default storage-data).
        /// </summary>
        public static int Main(string[] args)
        {
            string port = args.Length > 0 ? args[0] : Environment.GetEnvironmentVariable("CYMEVEL_STORAGE_PORT");
            string folder = args.Length > 1 ? args[1] : Environment.GetEnvironmentVariable("CYMEVEL_STORAGE_FOLDER") ?? "storage-data";
            if (port == null)
            {
                Console.Error.WriteLine("usage: StorageServer <port> [folder]  (or CYMEVEL_STORAGE_PORT, CYMEVEL_STORAGE_FOLDER)");
                return 1;
            }
            new StorageServer(folder, int.Parse(port)).Start();
            Console.WriteLine("Storage server stand-in on 127.0.0.1:" + port + ", folder " + Path.GetFullPath(folder));
            Thread.Sleep(Timeout.Infinite);
            return 0;
        }

        /// <summary>
        /// What the server keeps.
        /// </summary>
        public StorageState State { get; private set; }

        private string StatePath
        {
            get { return Path.Combine(folder, "state.json"); }
        }

        public void Start()
        {
            listener.Start();
            new Thread(Accept) { IsBackground = true }.Start();
        }

        public void Stop()
        {
            listener.Stop();
        }

        private void Accept()
        {
            try
            {
                while (true)
                {
                    TcpClient client = listener.AcceptTcpClient();
                    new Thread(() => Serve(client)) { IsBackground = true }.Start();
                }
            }
            catch (Exception ex) when (ex is SocketException || ex is InvalidOperationException)
            {
            }
        }

        private void Serve(TcpClient client)
        {
            using (client)
            {
                var pOS = new PackageOrientedStream(client.GetStream());
                try
                {
                    while (true)
                    {
                        byte[] data = pOS.ReadPackage();
                        var type = (PackageType)data[0];
                        string line;
                        lock (gate)
                        {
                            try
                            {
                                line = Handle(type, Fields(data), pOS);
                                File.WriteAllText(StatePath, JsonSerializer.Serialize(State));
                                pOS.SendPackage(new DonePackage());
                            }
                            catch (Refusal ex)
                            {
                                line = ex.Code + ": " + ex.Message;
                                pOS.SendPackage(new ErrorPackage(ex.Code, ex.Message));
                            }
                        }
                        Console.WriteLine(DateTime.Now.ToString("HH:mm:ss") + " " + type + " -> " + line);
                    }
                }
                catch (Exception ex)
                {
                    if (!(ex is EndOfStreamException))
                    {
                        Console.WriteLine("connection dropped: " + ex.Message);
                    }
                }
            }
        }

        private string Handle(PackageType type, BinaryReader r, PackageOrientedStream pOS)
        {
            switch (type)
            {
                case PackageType.PersistSchedule:
                    string schedule = r.ReadString();
                    if (!State.Schedules.Contains(schedule))
                    {
                        State.Schedules.Add(schedule);
                    }
                    return "schedule " + schedule;
                case PackageType.SetUpDatabaseBackup:
                    r.ReadString(); // user sid
                    var record = new BackupRecord { Server = r.ReadString(), Database = r.ReadString(), Kept = r.ReadUInt32(), Schedule = r.ReadString() };
                    if (!State.Schedules.Contains(record.Schedule))
                    {
                        throw new Refusal(RSyncErrorCode.ScheduleNotFound, "no schedule " + record.Schedule);
                    }
                    record.Id = State.NextId++;
                    State.Records.Add(record);
                    return Answer(pOS, record.Id);
                case PackageType.UpdateDatabaseBackup:
                    record = Find((long)r.ReadUInt64());
                    record.Kept = r.ReadUInt32();
                    Prune(record);
                    return "record " + record.Id + " keeps " + record.Kept;
                case PackageType.UpdateDatabaseBackupSchedule:
                    record = Find(r.ReadInt64());
                    record.Schedule = r.ReadString();
                    return "record " + record.Id + " schedule " + record.Schedule;
                case PackageType.RemoveDatabaseBackup:
                    record = Find((long)r.ReadUInt64());
                    State.Records.Remove(record);
                    return "removed record " + record.Id;
                case PackageType.FindDatabaseBackup:
                    string server = r.ReadString(), database = r.ReadString();
                    record = State.Records.Find(x => x.Server == server && x.Database == database);
                    return Answer(pOS, record == null ? 0 : record.Id);
                case PackageType.FindElement:
                    State.Elements.TryGetValue(r.ReadString(), out long id);
                    return Answer(pOS, id);
                case PackageType.MakeFolders:
                    string path = "";
                    foreach (string name in r.ReadString().Split('/', StringSplitOptions.RemoveEmptyEntries))
                    {
                        path += "/" + name;
                        if (!State.Elements.ContainsKey(path))
                        {
                            State.Elements[path] = State.NextId++;
                            Directory.CreateDirectory(Local(path));
                        }
                    }
                    return "folders " + path;
                case PackageType.RemoveElements:
                    int count = r.ReadInt32();
                    for (int i = 0; i < count; i++)
                    {
                        Remove(PathOf(r.ReadInt64()));
                    }
                    return "removed " + count;
                case PackageType.AddDatabaseBackupFile:
                    string parent = PathOf(r.ReadInt64());
                    path = (parent == "/" ? "" : parent) + "/" + r.ReadString();
                    r.ReadBytes(8 + 8 + 1); // file size, modification date, attributes
                    r.ReadString(); // content type
                    r.ReadByte(); // encryption
                    id = r.ReadInt64();
                    Receive(pOS, parent == null || State.Records.All(x => x.Id != id) ? null : path);
                    record = Find(id);
                    if (parent == null)
                    {
                        throw new Refusal(RSyncErrorCode.Internal, "no folder");
                    }
                    if (!State.Elements.ContainsKey(path))
                    {
                        State.Elements[path] = State.NextId++;
                    }
                    record.Files.Remove(path);
                    record.Files.Add(path);
                    Prune(record);
                    return "file " + path + " of record " + record.Id;
                case PackageType.OverwriteFile:
                    path = PathOf(r.ReadInt64());
                    Receive(pOS, path);
                    if (path == null)
                    {
                        throw new Refusal(RSyncErrorCode.Internal, "no file");
                    }
                    return "overwrote " + path;
                default:
                    throw new Refusal(RSyncErrorCode.Internal, "unknown request");
            }
        }

        private static BinaryReader Fields(byte[] data)
        {
            return new BinaryReader(new MemoryStream(data, 1, data.Length - 1));
        }

        private static string Answer(PackageOrientedStream pOS, long value)
        {
            pOS.SendPackage(new NumberValuePackage(value));
            return value.ToString();
        }

        private BackupRecord Find(long id)
        {
            BackupRecord record = State.Records.Find(x => x.Id == id);
            if (record == null)
            {
                throw new Refusal(RSyncErrorCode.DatabaseBackupInfoNotFound, "no record " + id);
            }
            return record;
        }

        private string PathOf(long id)
        {
            return State.Elements.FirstOrDefault(e => e.Value == id).Key;
        }

        private string Local(string path)
        {
            return Path.Combine(folder, "files", path.TrimStart('/'));
        }

        /// <summary>
        /// Stores the file's data packages at <paramref name="path"/> (drops them when null), inflating the compressed ones.
        /// </summary>
        private void Receive(PackageOrientedStream pOS, string path)
        {
            using (Stream target = path == null ? Stream.Null : File.Create(Local(path)))
            {
                while (true)
                {
                    BinaryReader r = Fields(pOS.ReadPackage());
                    bool compressed = r.ReadBoolean();
                    byte[] bytes = r.ReadBytes(r.ReadInt32());
                    if (bytes.Length == 0)
                    {
                        return;
                    }
                    if (compressed)
                    {
                        new DeflateStream(new MemoryStream(bytes), CompressionMode.Decompress).CopyTo(target);
                    }
                    else
                    {
                        target.Write(bytes, 0, bytes.Length);
                    }
                }
            }
        }

        private void Prune(BackupRecord record)
        {
            while (record.Kept > 0 && record.Files.Count > record.Kept)
            {
                Remove(record.Files[0]);
            }
        }

        private void Remove(string path)
        {
            if (path == null)
            {
                return;
            }
            if (Directory.Exists(Local(path)))
            {
                Directory.Delete(Local(path), true);
            }
            File.Delete(Local(path));
            Func<string, bool> under = p => p == path || p.StartsWith(path + "/");
            foreach (string key in State.Elements.Keys.Where(under).ToList())
            {
                State.Elements.Remove(key);
            }
            State.Records.ForEach(x => x.Files.RemoveAll(new Predicate<string>(under)));
        }

        /// <summary>
        /// A request refused with an error package.
        /// </summary>
        private sealed class Refusal : Exception
        {
            public Refusal(RSyncErrorCode code, string message) : base(message)
            {
                Code = code;
            }

            public RSyncErrorCode Code { get; private set; }
        }
    }
}
