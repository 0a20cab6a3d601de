using UnityEngine;

namespace UniSkin
{
    /// <summary>
    /// One int for every index (e.g. a number shown in a challenge mission text).
    /// </summary>
    [AddComponentMenu("UniSkin/SkinItem_Int")]
    public class SkinItem_Int : SkinItem_IntBase
    {
        public int value;

        public override int GetInt(int index, int count)
        {
            return value;
        }
    }
}
