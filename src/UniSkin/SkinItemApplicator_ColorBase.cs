using UnityEngine;

namespace UniSkin
{
    /// <summary>
    /// Passes the colour of the named colour item on to OnColorChange; nothing while the skin has
    /// no such item.
    /// </summary>
    public class SkinItemApplicator_ColorBase : SkinItemApplicatorBase
    {
        protected override void OnSkinChange()
        {
            SkinItem_ColorBase item = GetSkinItem<SkinItem_ColorBase>(skinItemName);

            if (item != null)
            {
                OnColorChange(item.GetColor());
            }
        }

        protected virtual void OnColorChange(Color color)
        {
        }
    }
}
