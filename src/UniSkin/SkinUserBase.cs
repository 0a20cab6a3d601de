using System;
using System.Collections.Generic;
using UnityEngine;

namespace UniSkin
{
    /// <summary>
    /// Something that reads skin items: from its own skins first, then from its parent skin
    /// user. onSkinChange tells listeners to read again.
    /// </summary>
    public class SkinUserBase : MonoBehaviour
    {
        public Action onSkinChange;

        public T GetSkinItem<T>(string skinItemName) where T : SkinItemBase
        {
            foreach (var skin in OwnSkins)
            {
                if (skin != null)
                {
                    T item = skin.GetSkinItem<T>(skinItemName);

                    if (item != null)
                    {
                        return item;
                    }
                }
            }

            return Parent != null ? Parent.GetSkinItem<T>(skinItemName) : null;
        }

        /// <summary>
        /// Own skins, the one that wins first.
        /// </summary>
        protected virtual IEnumerable<Skin> OwnSkins
        {
            get { return new Skin[0]; }
        }

        protected virtual SkinUserBase Parent
        {
            get { return null; }
        }

        protected void NotifySkinChange()
        {
            if (onSkinChange != null)
            {
                onSkinChange();
            }
        }
    }
}
