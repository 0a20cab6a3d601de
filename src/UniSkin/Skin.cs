using UnityEngine;

namespace UniSkin
{
    /// <summary>
    /// A set of skin items: the SkinItemBase components on this GameObject and its children.
    /// </summary>
    [AddComponentMenu("UniSkin/Skin")]
    public class Skin : MonoBehaviour
    {
        /// <summary>
        /// The first item with that name and of type T, or null.
        /// </summary>
        public T GetSkinItem<T>(string skinItemName) where T : SkinItemBase
        {
            foreach (var item in GetComponentsInChildren<SkinItemBase>(true))
            {
                if (item.skinItemName == skinItemName && item is T)
                {
                    return (T)item;
                }
            }

            return null;
        }
    }
}
