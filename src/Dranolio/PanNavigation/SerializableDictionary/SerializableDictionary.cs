using System;

namespace Dranolio.PanNavigation.SerializableDictionary
{
    /// <summary>
    /// Older name of Dranolio.Plugins.Utility.SerializableDictionary, kept for the callers of that
    /// name.
    /// </summary>
    [Serializable]
    public class SerializableDictionary<TKey, TValue> :
        Dranolio.Plugins.Utility.SerializableDictionary.SerializableDictionary<TKey, TValue>
    {
    }
}
