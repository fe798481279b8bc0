// Custom persistent storage class, you can modify this as you want to load/save from a different place or if you have dynamic resources 
using UnityEngine;

namespace I2.Loc
{
    /// <summary>
    /// Inherits all load and save behaviour from I2BasePersistentStorage unchanged.
    /// </summary>
    public class I2CustomPersistentStorage : I2BasePersistentStorage
    {
    }
}
