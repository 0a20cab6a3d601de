using UnityEngine;

namespace UniSkin
{
    /// <summary>
    /// Applies the skin item named skinItemName of the SkinManager's skin to its GameObject:
    /// OnSkinChange runs at Awake (through OnAwake) and on every skin change until destroyed.
    /// </summary>
    public class SkinItemApplicatorBase : MonoBehaviour
    {
        public string skinItemName;

        SkinManager skinManager;

        void Awake()
        {
            skinManager = SkinManager.Instance;
            skinManager.onSkinChange += OnSkinChange;
            OnAwake();
        }

        void OnDestroy()
        {
            OnAwakeEnd();
            skinManager.onSkinChange -= OnSkinChange;
        }

        public T GetSkinItem<T>(string skinItemName) where T : SkinItemBase
        {
            return skinManager.GetSkinItem<T>(skinItemName);
        }

        protected virtual void OnAwake()
        {
            OnSkinChange();
        }

        protected virtual void OnAwakeEnd()
        {
        }

        protected virtual void OnSkinChange()
        {
        }
    }
}
