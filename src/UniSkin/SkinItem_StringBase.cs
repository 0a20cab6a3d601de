/*
 * Skin item base yielding a string; index defaults to 0 and count to 1.
 */
namespace UniSkin
{
    public abstract class SkinItem_StringBase : SkinItemBase
    {
        public abstract string GetString(int index = 0, int count = 1);
    }
}
