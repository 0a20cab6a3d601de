/*
 * Connects a ColorPicker to the color skin item named by colorPicker's Title: OnSetColor writes a
 * chosen color into that item and restarts the game when restartOnColorChange is set, and
 * OnGetColor reads the item's color back into the given picker.
 */
using UniSkin;
using UnityEngine;

namespace SnakeBalls
{
    [AddComponentMenu("SnakeBalls/SkinColorPicker")]
    public class SkinColorPicker : MonoBehaviour
    {
        public ColorPicker colorPicker;
        public SkinSelector skinSelector;
        public bool restartOnColorChange = false;

        public void OnSetColor(Color color)
        {
            SkinItem_Color item = skinSelector.GetSkinItem<SkinItem_Color>(colorPicker.Title);
            item.SetColor(color);

            if (restartOnColorChange == true)
            {
                GameFramework.Game.Instance.Restart();
            }
        }

        public void OnGetColor(ColorPicker picker)
        {
            SkinItem_ColorBase item = skinSelector.GetSkinItem<SkinItem_ColorBase>(colorPicker.Title);
            picker.SetColor(item.GetColor());
        }
    }
}
