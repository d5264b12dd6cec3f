using System.Collections.Generic;

namespace CymeVelCoreStructure.DataElements
{
    /// <summary>
    /// A collection of items stored in the profile.
    /// </summary>
    public class ProfiledItemsCollection<T> : List<T>
    {
    }
}
