/*
 * Copies a skin's color into the begin color of the BlockColorManager on the same object, fetching
 * that component on the first change and caching it.
 */
using UnityEngine;
using UniSkin;

namespace SnakeBalls
{
    [AddComponentMenu("SnakeBalls/SkinItemApplicator_BlockBegin")]
    public class SkinItemApplicator_BlockBegin : SkinItemApplicator_ColorBase
    {
        BlockColorManager blockColorManager = null;

        protected override void OnColorChange(Color color)
        {
            if (blockColorManager == null)
            {
                blockColorManager = GetComponent<BlockColorManager>();
            }

            blockColorManager.begin = color;

        }
    }
}
