using System.Collections.Generic;
using UnityEngine;

namespace UniSkin
{
    /// <summary>
    /// A layered choice of skins; a later slot wins over an earlier one (e.g. slot 2 holds a
    /// challenge's skin). SelectSkin makes it the skin the SkinManager reads from.
    /// </summary>
    [AddComponentMenu("UniSkin/SkinSelector")]
    public class SkinSelector : SkinUserBase
    {
        public List<Skin> skins = new List<Skin>();

        public List<Skin> Skins
        {
            get { return skins; }
        }

        public void SelectSkin()
        {
            SkinManager.Instance.SelectSkinSelector(this);
        }

        protected override IEnumerable<Skin> OwnSkins
        {
            get
            {
                for (int i = skins.Count - 1; i >= 0; i--)
                {
                    yield return skins[i];
                }
            }
        }
    }
}
