/*
 * Skin item that only carries an ESnakeOrientationMode value, FollowTangent unless set otherwise.
 */
using UnityEngine;
using UniSkin;

namespace SnakeBalls
{
    [AddComponentMenu("SnakeBalls/SkinItem_ESnakeOrientationMode")]
    public class SkinItem_ESnakeOrientationMode : SkinItemBase
    {
        public ESnakeOrientationMode mode = ESnakeOrientationMode.FollowTangent;
    }
}
