using UniPool;
using UnityEngine;
using UnityEngine.UI;

namespace SnakeBalls
{
    /// <summary>
    /// A "+value" popup that rises with its movement and goes back to the pool after duration
    /// seconds.
    /// </summary>
    [AddComponentMenu("SnakeBalls/PointFx")]
    public class PointFx : PoolInstance
    {
        public PointFx_Movement movement;
        public Text valueText;
        public int value;
        public float duration = 1;

        float elapsedTime;

        void OnEnable()
        {
            elapsedTime = 0;
        }

        void Update()
        {
            // value is set after the popup is taken from the pool, so the text follows it here.
            valueText.text = "+" + value;

            elapsedTime += Time.deltaTime;
            if (elapsedTime >= duration)
                DestroyPoolInstance();
        }
    }
}
