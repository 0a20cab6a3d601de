/*
 * Skin item that only carries an EBallSpeedMode value set per skin.
 */
using UnityEngine;
using UniSkin;

namespace SnakeBalls
{
    [AddComponentMenu("SnakeBalls/SkinItem_EBallSpeedMode")]
    public class SkinItem_EBallSpeedMode : SkinItemBase
    {
        public EBallSpeedMode mode;
    }
}
