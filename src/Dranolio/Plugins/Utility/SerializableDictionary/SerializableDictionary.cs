using System;
using System.Collections.Generic;

namespace Dranolio.Plugins.Utility.SerializableDictionary
{
    /// <summary>
    /// Dictionary that inspector-set fields can hold; subclass it with concrete types, as Unity
    /// serializes no open generic.
    /// </summary>
    [Serializable]
    public class SerializableDictionary<TKey, TValue> : Dictionary<TKey, TValue>
    {
    }
}
