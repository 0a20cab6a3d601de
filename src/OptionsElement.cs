/*
 * Drives an options menu whose language, vibration and restore-purchases buttons slide out from
 * the options button. Each toggle animates all three buttons to open or closed local Y positions
 * with LeanTween, keeping every button non-interactable until the tween ends. The restore button
 * exists only in subscription mode, and the other open positions shift to close the gap it leaves.
 * Two outside events reset the menu to closed at once. At startup one language button is built per
 * sprite in Resources/UI/Languages, and picking one sets the localization language and raises
 * OnLanguageChanged.
 */
using System;
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;

public class OptionsElement: MonoBehaviour
{
   [SerializeField] private Button _restoreButton;
   [SerializeField] private Button _languageButton;
   [SerializeField] private Button _optionsButton;
   [SerializeField] private Button _vibrationButton;
   [SerializeField] private Button _languageButtonPrefab;
   [SerializeField] private Image _overlay;
   [SerializeField] private Image _vibImage;
   [SerializeField] private Sprite _vibOnSprite;
   [SerializeField] private Sprite _vibOffSprite;
   [SerializeField] private RectTransform _languagesParent;
   [SerializeField] private RectTransform _languagesContent;
   [SerializeField] private RectTransform _optionsStack;

   private bool _open;
   /// <summary>
   /// Local Y targets; each button has one open position with the restore button and one without,
   /// while all share _closePos when closed.
   /// </summary>
   private float _languageOpenPos = -205;
   private float _languageOpenPosWithoutRestore = -116;
   private float _restoreOpenPos = -115;
   private float _vibrationOpenPos = -296;
   private float _vibrationOpenPosWithoutRestore = -207;
   private float _closePos = -24;

   public static event Action<string> OnLanguageChanged;

   private void Awake()
   {
      Views.PanelViews.StartScreenPanelView.ResetOptionButtons += OnResetOptionButtons;
      SnakeBalls.LeaveChallengesButton.ResetOptionButtons += OnResetOptionButtons;
      PopulateLanguages();
   }

   private void OnDestroy()
   {
      Views.PanelViews.StartScreenPanelView.ResetOptionButtons -= OnResetOptionButtons;
      SnakeBalls.LeaveChallengesButton.ResetOptionButtons -= OnResetOptionButtons;
   }

   private void Start()
   {
      _restoreButton.gameObject.SetActive(Dranolio.Models.PanGameConfig.IsSubscriptionModeActive);
      // The menu starts closed, so the sub-buttons start non-interactable.
      _vibrationButton.interactable = _open;
      _restoreButton.interactable = _open;
      _languageButton.interactable = _open;
      _vibImage.sprite = Game.Scripts.Models.PlayerData.Instance.Vibration ? _vibOnSprite : _vibOffSprite;
   }

   public void OnOptionsButtonClicked()
   {
      // Every button is locked until the restore tween finishes, so a second click cannot start a
      // toggle mid-animation.
      _optionsButton.interactable = false;
      _restoreButton.interactable = false;
      _languageButton.interactable = false;
      _vibrationButton.interactable = false;
      
      _open = !_open;

      if (_open)
      {
         _languageButton.gameObject.SetActive(_open);
         _restoreButton.gameObject.SetActive(_open && Dranolio.Models.PanGameConfig.IsSubscriptionModeActive);
         _vibrationButton.gameObject.SetActive(_open);
      }
      else
      {
         // On close the buttons are hidden only after 0.3 s, the tween length, so they stay
         // visible while sliding back.
         Controllers.CoroutineController.DoAfterGivenTime(.3f, ()=>
         {
            _languageButton.gameObject.SetActive(_open);
            _restoreButton.gameObject.SetActive(_open && Dranolio.Models.PanGameConfig.IsSubscriptionModeActive);
            _vibrationButton.gameObject.SetActive(_open);
         });
      }
      
      // With subscription mode on, opening targets -205; without it, -116; closing always targets
      // -24. The vibration button follows the same rule with -296 and -207.
      var languageLt = LeanTween.moveLocalY(_languageButton.gameObject, _open && Dranolio.Models.PanGameConfig.IsSubscriptionModeActive
         ? _languageOpenPos : _open && !Dranolio.Models.PanGameConfig.IsSubscriptionModeActive ? _languageOpenPosWithoutRestore : _closePos, .3f);
      var vibLt = LeanTween.moveLocalY(_vibrationButton.gameObject, _open && Dranolio.Models.PanGameConfig.IsSubscriptionModeActive
         ? _vibrationOpenPos : _open && !Dranolio.Models.PanGameConfig.IsSubscriptionModeActive ? 
         _vibrationOpenPosWithoutRestore : _closePos, .3f);
      // Only this tween re-enables the buttons; that works because all three tweens last the same
      // 0.3 s.
      var restoreLt = LeanTween.moveLocalY(_restoreButton.gameObject, _open && Dranolio.Models.PanGameConfig.IsSubscriptionModeActive
         ? _restoreOpenPos : _closePos, .3f).setOnComplete(()=>
      {
         _optionsButton.interactable = true;
         _restoreButton.interactable = true;
         _languageButton.interactable = true;
         _vibrationButton.interactable = true;
      });

      // Opening overshoots with an ease-out-back, closing settles with an ease-out-expo.
      if (_open)
      {
         languageLt.setEaseOutBack();
         restoreLt.setEaseOutBack();
         vibLt.setEaseOutBack();
      }
      else
      {
         languageLt.setEaseOutExpo();
         restoreLt.setEaseOutExpo();
         vibLt.setEaseOutExpo();
      }
   }

   public void OnVibrationClicked()
   {
      Game.Scripts.Models.PlayerData.Instance.Vibration = !Game.Scripts.Models.PlayerData.Instance.Vibration;
      _vibImage.sprite = Game.Scripts.Models.PlayerData.Instance.Vibration ? _vibOnSprite : _vibOffSprite;
   }

   /// <summary>
   /// Closes the menu instantly with zero-length tweens, without the close animation.
   /// </summary>
   private void OnResetOptionButtons()
   {
      _open = false;
      _languageButton.gameObject.SetActive(_open);
      _restoreButton.gameObject.SetActive(_open && Dranolio.Models.PanGameConfig.IsSubscriptionModeActive);
      _vibrationButton.gameObject.SetActive(_open);
      
      LeanTween.moveLocalY(_languageButton.gameObject, _closePos, 0);
      LeanTween.moveLocalY(_vibrationButton.gameObject, _closePos, 0);
      // After a reset only the options button becomes interactable again, since _open is false.
      LeanTween.moveLocalY(_restoreButton.gameObject, _closePos, 0).setOnComplete(()=>
      {
         _optionsButton.interactable = true;
         _restoreButton.interactable = _open;
         _languageButton.interactable = _open;
         _vibrationButton.interactable = _open;
      });
   }

   public void OnRestoreButtonClicked()
   {
      GameMonetization.Controllers.IapController.Instance.RestorePurchases();
   }

   public void OnLanguageButtonClicked()
   {
      // The overlay and the language list are toggled together; the language button is then moved
      // under the overlay while the list shows, keeping its world position.
      _overlay.gameObject.SetActive(!_overlay.gameObject.activeSelf);
      _languagesParent.gameObject.SetActive(!_languagesParent.gameObject.activeSelf);
      
      if (_languagesParent.gameObject.activeSelf)
      {
         _languageButton.transform.SetParent(_overlay.transform, true);
      }
      else
      {
         _languageButton.transform.SetParent(_optionsStack);
      }
   }

   public void OnLanguageBackgroundClicked()
   {
      // Closes the list whatever its current state and returns the language button to the options
      // stack.
      _overlay.gameObject.SetActive(false);
      _languagesParent.gameObject.SetActive(false);
      _languageButton.transform.SetParent(_optionsStack);
   }

   private void PopulateLanguages()
   {
      // One button per sprite is made, and each sprite's name is used as the language code.
      var languages = Resources.LoadAll<Sprite>("UI/Languages");
      foreach (Sprite sprite in languages)
      {
         Button button = Instantiate(_languageButtonPrefab);
         button.transform.SetParent(_languagesContent);
         button.GetComponent<Image>().sprite = sprite;
         button.gameObject.SetActive(true);

         button.onClick.AddListener(() => 
         {
            LocalizationManager.CurrentLanguageCode = sprite.name;
            OnLanguageChanged?.Invoke(LocalizationManager.CurrentLanguageCode);
            OnLanguageButtonClicked();
            // After a choice the list is closed and the options menu toggled, which closes it when
            // it was open.
            OnOptionsButtonClicked();
         });
      }
   }
}
