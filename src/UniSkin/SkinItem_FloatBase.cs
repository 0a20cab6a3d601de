/*
 * Skin item base yielding a float by index, 0 by default.
 */
namespace UniSkin
{
    public abstract class SkinItem_FloatBase : SkinItemBase
    {
        public abstract float GetFloat(int index = 0);
    }
}
