/*
 * Skin item base yielding an int; index and count have no defaults.
 */
namespace UniSkin
{
    public abstract class SkinItem_IntBase : SkinItemBase
    {
        public abstract int GetInt(int index, int count);
    }
}
