using UnityEngine;

namespace UniSkin
{
    /// <summary>
    /// One named value of a Skin. Skins and skin users find items by skinItemName.
    /// </summary>
    public class SkinItemBase : MonoBehaviour
    {
        public string skinItemName;
    }
}
