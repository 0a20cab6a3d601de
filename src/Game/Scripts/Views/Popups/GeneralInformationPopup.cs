/*
 * Fills a reusable information popup from GeneralInformationPopupParams each time it opens. The
 * params set the title, an optional icon, whether the close button shows, and the buttons. Open
 * copies the params into the view, adds click listeners and queues layout rebuilds for after a
 * fixed update. OnClosed undoes those per-open changes, so the next open starts with every button
 * slot active, the title visible and no leftover listeners.
 */
using Game.Scripts.Models.NavParams;
using Game.Scripts.Views.Elements;
using Nav = Dranolio.Plugins.PanNavigation.Nav;
using Dranolio.Plugins.PanCoroutine;
using Dranolio.Plugins.PanNavigation.Models;
using UnityEngine;
using UnityEngine.UI;

namespace Game.Scripts.Views.Popups
{
    public class GeneralInformationPopup : PopupView
    {
        #region InspectorFields

        [SerializeField] Text _title;
        [SerializeField] Image _icon;
        [SerializeField] RectTransform _wrapperRectTransform;
        [SerializeField] RectTransform _layoutRectTransform;

        /// <summary>
        /// Slots that param buttons map onto by index. The params must carry no more buttons than
        /// this list holds, or the indexer in the second loop of Open throws.
        /// </summary>
        [SerializeField] private System.Collections.Generic.List<CustomizableButtonElement> _buttons =
            new System.Collections.Generic.List<CustomizableButtonElement>(3);

        /// <summary>
        /// Holds the inspector's close button from the first open on, so it can be put back after
        /// an open that cleared CloseButton.
        /// </summary>
        private Button _closeButton;

        #endregion

        #region PopupOverrides

        protected override void Open(PopupParams popupParams)
        {
            var param = (GeneralInformationPopupParams)popupParams;

            // Every open starts from the inspector's close button, even after a non-closable open.
            if (_closeButton == null) _closeButton = CloseButton;
            CloseButton = _closeButton;

            if (!param.IsClosable)
            {
                CloseButton.gameObject.SetActive(false);
                // Cleared for this open only, so the back key and the open animation leave the
                // popup without a close button.
                CloseButton = null;
            }

            if (param.Icon != null)
            {
                _icon.sprite = param.Icon;
                _icon.gameObject.SetActive(true);
            }
            else
            {
                _icon.gameObject.SetActive(false);
            }

            _title.text = param.Title;

            // Hides the unused slots. With 3 slots and 1 param button, slots 1 and 2 go inactive.
            for (int i = param.Buttons.Count; i < _buttons.Count; i++)
            {
                _buttons[i].gameObject.SetActive(false);
            }

            for (int i = 0; i < param.Buttons.Count; i++)
            {
                _buttons[i].Text = param.Buttons[i].Text;
                _buttons[i].Color = param.Buttons[i].Color;

                // The listener is added rather than replacing the old ones, so OnClosed has to
                // remove them. Otherwise a later open would fire this action as well as the new
                // one.
                _buttons[i].Button.onClick.AddListener(param.Buttons[i].Action);
            }

            // This is checked after assigning, so a null or empty Title hides the title object.
            // OnClosed shows it again.
            if (string.IsNullOrEmpty(_title.text))
            {
                _title.gameObject.SetActive(false);
            }

            base.Open(popupParams);

            // The inner layout rebuild is queued before the wrapper's, so the wrapper is rebuilt
            // around the already-resized content.
            CoroutineController.DoAfterFixedUpdate(() => LayoutRebuilder.ForceRebuildLayoutImmediate(_layoutRectTransform));
            CoroutineController.DoAfterFixedUpdate(() => LayoutRebuilder.ForceRebuildLayoutImmediate(_wrapperRectTransform));
        }

        protected override void OnClosed()
        {
            base.OnClosed();
            foreach (var button in _buttons)
            {
                button.gameObject.SetActive(true);
                button.Button.onClick.RemoveAllListeners();
            }
            _title.gameObject.SetActive(true);

        }

        #endregion

        #region Callbacks

        public void Test()
        {
            Nav.Popup.Close();
        }

        #endregion
    }
}
