using UnityEngine;

namespace UniSkin
{
    /// <summary>
    /// One colour for every index; SetColor changes it at run time.
    /// </summary>
    [AddComponentMenu("UniSkin/SkinItem_Color")]
    public class SkinItem_Color : SkinItem_ColorBase
    {
        public Color color;

        public override Color GetColor(int index = 0)
        {
            return color;
        }

        public void SetColor(Color color)
        {
            this.color = color;
        }
    }
}
