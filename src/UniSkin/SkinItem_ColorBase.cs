/*
 * Skin item base that yields a Color by index, 0 by default.
 */
using UnityEngine;

namespace UniSkin
{
    public abstract class SkinItem_ColorBase : SkinItemBase
    {
        public abstract Color GetColor(int index = 0);
    }
}
