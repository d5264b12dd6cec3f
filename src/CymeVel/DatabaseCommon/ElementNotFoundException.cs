using System;

namespace CymeVel.DatabaseCommon
{
    /// <summary>
    /// Thrown when a requested element is not in the local database.
    /// </summary>
    [Serializable]
    public class ElementNotFoundException : Exception
    {
        public ElementNotFoundException(string message)
            : base(message)
        {
        }
    }
}
