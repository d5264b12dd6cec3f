using System.Collections.Generic;
using System.IO;

namespace RSyncLib.DataPackages
{
    /// <summary>
    /// A request that carries strings: persist a schedule (its name), find a database backup record (server, database; answer: its id, 0 when none),
    /// find the element at a remote path (answer: its id, 0 when none), make the folders of a remote path.
    /// </summary>
    public sealed class StringsRequestPackage : DataPackage
    {
        private readonly string[] values;

        public StringsRequestPackage(PackageType type, params string[] values) : base(type)
        {
            this.values = values;
        }

        protected override void WriteFields(BinaryWriter writer)
        {
            foreach (string value in values)
            {
                writer.Write(value);
            }
        }
    }

    /// <summary>
    /// Removes elements: their number, then their ids.
    /// </summary>
    public sealed class RemoveElementsPackage : DataPackage
    {
        private readonly List<long> ids;

        public RemoveElementsPackage(List<long> ids) : base(PackageType.RemoveElements)
        {
            this.ids = ids;
        }

        protected override void WriteFields(BinaryWriter writer)
        {
            writer.Write(ids.Count);
            ids.ForEach(writer.Write);
        }
    }
}
