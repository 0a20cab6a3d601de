/*
 * Pooled particle effect for a ball. Awake makes the particle system play once and records the
 * renderer's sorting layer and object layer. SetAsPopUpFx moves the effect onto the "PopUpFx"
 * sorting layer and the "UI" layer, and OnDestroy_Pool writes the recorded values back, so a
 * reused instance starts again from its prefab settings. InitializeColor sets the start color, and
 * LateUpdate returns the instance to the pool once none of its particles are alive.
 */
using UnityEngine;
using UniPool;
using UniSkin;

namespace SnakeBalls
{
    [SelectionBase]
    [AddComponentMenu("SnakeBalls/BallFx")]
    public class BallFx : PoolInstance
    {
        [Header("Animation")]
        public ParticleSystem particleSystemComponent;

        [Header("Skin")]
        public string skinColorName = "BallFx";

        private ParticleSystemRenderer particleSystemRenderer;
        private string sortingLayerName_save;
        private int layer_save;

        public void SetAsPopUpFx()
        {
            particleSystemRenderer.sortingLayerName = "PopUpFx";
            particleSystemRenderer.gameObject.layer = LayerMask.NameToLayer("UI");
        }

        /// <summary>
        /// In color mode the color comes from ColorModeManager by ball value, with -1 selecting its
        /// last ball color. Otherwise it is color index 0 of the skin item named skinColorName,
        /// looked up on skinOverride, or on SkinManager.Instance when no override is passed.
        /// </summary>
        public void InitializeColor(int ballValue, SkinUserBase skinOverride = null)
        {
            Color color;
            if (ColorModeManager.ModeEnabled)
            {
                if (ballValue == -1)
                {
                    color = ColorModeManager.Instance.lastBallColor;
                }
                else
                {
                    color = ColorModeManager.Instance.colors[ballValue];
                }
            }
            else
            {
                if (skinOverride == null)
                    skinOverride = SkinManager.Instance;
                color = skinOverride.GetSkinItem<SkinItem_ColorBase>(skinColorName).GetColor(0);
            }

            // main is a module accessor struct, and assigning startColor through it changes the
            // particle system itself.
            var main = particleSystemComponent.main;
            main.startColor = new ParticleSystem.MinMaxGradient(color);
        }

        /// <summary>
        /// Undoes SetAsPopUpFx on the way back to the pool; without this, a later effect taken from
        /// the pool would still draw on the pop-up layer.
        /// </summary>
        public override void OnDestroy_Pool()
        {
            // PopUpFx
            if (particleSystemRenderer != null)
            {
                particleSystemRenderer.sortingLayerName = sortingLayerName_save;
                particleSystemRenderer.gameObject.layer = layer_save;
            }

        }

        /// <summary>
        /// The saved layers are read here, before any SetAsPopUpFx call, so they hold the prefab's
        /// own values.
        /// </summary>
        private void Awake()
        {
            var main = particleSystemComponent.main;
            main.loop = false;

            // PopUpFx
            particleSystemRenderer = GetComponent<ParticleSystemRenderer>();
            sortingLayerName_save = particleSystemRenderer.sortingLayerName;
            layer_save = particleSystemRenderer.gameObject.layer;
        }

        /// <summary>
        /// Because Awake turned looping off, IsAlive eventually goes false once emission ends and
        /// the last particle dies, and the effect then releases itself to the pool.
        /// </summary>
        private void LateUpdate()
        {
            if (!particleSystemComponent.IsAlive())
                DestroyPoolInstance();
        }
    }
}
