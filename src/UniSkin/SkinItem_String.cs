using UnityEngine;

namespace UniSkin
{
    /// <summary>
    /// One string for every index (e.g. the challenge name).
    /// </summary>
    [AddComponentMenu("UniSkin/SkinItem_String")]
    public class SkinItem_String : SkinItem_StringBase
    {
        public string text;

        public override string GetString(int index = 0, int count = 1)
        {
            return text;
        }
    }
}
