using System;

namespace Utils
{
    /// <summary>
    /// Reads strings by numeric resource id.
    /// </summary>
    public static class ResourceStringReader
    {
        public static string LoadString(int id)
        {
            switch (id)
            {
                case -329330895:
                    return "SQL Server database backup clean-up";
                default:
                    throw new ArgumentOutOfRangeException("id");
            }
        }
    }
}
