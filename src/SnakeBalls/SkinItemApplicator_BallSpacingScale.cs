/*
 * Pushes a skin's float value into the spacingScale of the BallSnake on the same object, looking
 * that component up on the first change and caching it.
 */
using UnityEngine;
using UniSkin;

namespace SnakeBalls
{
    [AddComponentMenu("SnakeBalls/SkinItemApplicator_BallSpacingScale")]
    public class SkinItemApplicator_BallSpacingScale : SkinItemApplicator_FloatBase
    {
        BallSnake ballSnake = null;

        protected override void OnFloatChange(float value)
        {
            if (ballSnake == null)
            {
                ballSnake = GetComponent<BallSnake>();
            }

            ballSnake.spacingScale = value;

        }
    }
}
