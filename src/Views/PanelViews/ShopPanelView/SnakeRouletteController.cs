/*
 * Runs a paid roulette that hands out one of the player's still-locked snake skins. It moves
 * through four view states: locked with a price, ready to swipe, spinning, and all skins unlocked.
 * Clicking the lock checks the "Ball" money against SkinCost and shows the ready state. A left or
 * right swipe then spins the scroller at a random speed. The snap callback claims the centred
 * skin, raises SnakeSkinClaimed and SnakeRoulettePricePaid, and after a delay drops the skin and
 * returns to the locked state. The static IsUnlocked stays true from the lock click until a prize
 * is claimed.
 */
using System;
using Helpers.SwipeDetector;
using Game.Scripts.Controllers;
using Controllers;
using GameFramework;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using EnhancedUI;
using EnhancedUI.EnhancedScroller;
using Dranolio.Plugins.PanStats;
using UniMoney;
using UniSkin;
using UnityEngine;
using Views.PanelViews.ShopPanelView.ShopItems;

namespace Views.PanelViews.ShopPanelView
{
    public class SnakeRouletteController : MonoBehaviour, IEnhancedScrollerDelegate
    {
        #region Events

        /// <summary>
        /// Raised once per claim with the won skin. SnakeRosterController appends it to the owned
        /// list.
        /// </summary>
        public static event Action<ShopSkinData> SnakeSkinClaimed;
        /// <summary>
        /// Raised with SkinCost on each claim. This class never takes the money itself.
        /// </summary>
        public static event Action<int> SnakeRoulettePricePaid;

        #endregion

        #region Properties

        /// <summary>
        /// True between a successful lock click and the claim, and shared statically so other code
        /// can read it.
        /// </summary>
        public static bool IsUnlocked;

        #endregion

        #region InspectorFields

        [SerializeField] private Image _swipeIcon;
        [SerializeField] private Image _centerSelectorImage;
        [SerializeField] private Text _swipeText;
        [SerializeField] private Text _theRouletteText;
        [SerializeField] private Text _youHaveUnlockedAllSkinsText;

        [SerializeField] private RectMask2D _scrollerMask;

        [SerializeField] private Image _raycastTarget;

        [SerializeField] private Transform _lockObject;
        [SerializeField] private Transform _lockImage;
        [SerializeField] private Text _skinPriceText;

        [SerializeField] private YouWonScreenController _youWonScreenController;

        [SerializeField] private Image _backgroundBottomLineLeft;
        [SerializeField] private Image _backgroundBottomLineRight;

        public Image BackButton;
        #endregion

        #region Fields

        public int SkinCost = 10;
        /// <summary>
        /// Start x of the swipe hint. PlayIdleAnimation resets the icon here and ping-pongs it back
        /// to this value.
        /// </summary>
        private float _swipeIconDefaultXPosition = 135;

        /// <summary>
        /// Bounds of the random spin speed. UnityEngine.Random.Range with ints excludes the max, so
        /// a spin runs from 5000 to 14999 in the swipe's direction.
        /// </summary>
        public int MinVelocity = 5000;
        public int MaxVelocity = 15000;

        private SmallList<ShopSkinData> _data;

        public EnhancedScroller scroller;
        public EnhancedScrollerCellView shopSkinItemPrefab;

        /// <summary>
        /// Handles kept so that a swipe can cancel the idle hint tweens.
        /// </summary>
        private LTDescr _swipeIconTween1;
        private LTDescr _swipeIconTween2;

        #endregion

        #region Unity Callbacks

        public void Start()
        {
            _data = new SmallList<ShopSkinData>();
            InitData();

            PlayerStats.Changed += OnPlayerStatChanged;
        }

        private void OnDestroy()
        {
            PlayerStats.Changed -= OnPlayerStatChanged;
            SwipeDetection.SkinRouletteSwiped -= SwipeDetectionOnSkinRouletteSwiped;
        }


        #endregion

        private void InitData()
        {
            _data.Clear();

            // Only locked skins can be won. An empty result switches to the all-unlocked state and
            // skips scroller setup.
            foreach (var pair in SkinManager.Instance.SnakeSkinDictionary)
            {
                if (!pair.Value.IsUnlocked)
                    _data.Add(pair.Value);
            }

            if (_data.Count == 0)
            {
                ShowScrollerAllSkinsUnlockedState();
                return;
            }

            ShowScrollerAtLockState();


            _skinPriceText.text = SkinCost.ToString();


            scroller.Delegate = this;
            scroller.ReloadData();
            scroller.scrollerSnapped = ScrollerSnapped;

            // Removed first, so rebuilds on VIP changes leave one subscription and a swipe runs it once.
            SwipeDetection.SkinRouletteSwiped -= SwipeDetectionOnSkinRouletteSwiped;
            SwipeDetection.SkinRouletteSwiped += SwipeDetectionOnSkinRouletteSwiped;
        }


        private void OnPlayerStatChanged(string statKey)
        {
            switch (statKey)
            {
                case "IsVip":
                    InitData();
                    break;
            }
        }


        #region Callbacks

        public void OnBeginDrag(BaseEventData data)
        {
            scroller.snapping = false;
        }

        public void OnEndDrag(BaseEventData data)
        {
            scroller.snapping = true;
        }

        /// <summary>
        /// _data is null until Start runs, so the first enable does nothing. Later enables fall
        /// back to the locked or all-unlocked view.
        /// </summary>
        private void OnEnable()
        {
            if (_data == null)
                return;

            if (_data.Count != 0)
            {
                ShowScrollerAtLockState();
            }
            else
            {
                ShowScrollerAllSkinsUnlockedState();
            }
        }


        public void OnLockButtonClicked()
        {
            // A refusal shakes the lock. For example, 7 Balls against a cost of 10 fails, and so
            // does a click while BackgroundRouletteController.IsUnlocked is true.
            if (MoneyManager.Instance.GetMoney("Ball") < SkinCost || BackgroundRouletteController.IsUnlocked)
            {
                PlayLockShakeAnimation();
                return;
            }

            IsUnlocked = true;

            // With one skin left there is nothing to spin. It is claimed at once, and the null
            // cellView makes the removal delay 0.
            if (_data.Count == 1)
            {
                ScrollerSnapped(scroller, 0, 0, null);
            }
            else
            {
                // The back button stays hidden until ClaimPrize shows it again.
                BackButton.gameObject.SetActive(false);
                ShowScrollerAtReadyToScrollState();
            }
        }

        private void SwipeDetectionOnSkinRouletteSwiped(SwipeDetection.DraggedDirection swipeDirection)
        {
            // Up and down swipes are ignored. Left or right turns off the raycast target before
            // the spin, which stops further input on it.
            if (swipeDirection == SwipeDetection.DraggedDirection.Left ||
                swipeDirection == SwipeDetection.DraggedDirection.Right)
            {
                var toRight = swipeDirection == SwipeDetection.DraggedDirection.Right;
                _raycastTarget.raycastTarget = false;
                PlaySwipeAnimation(toRight);
            }
        }

        private void PlayIdleAnimation()
        {
            _swipeIcon.transform.localPosition = new Vector3(_swipeIconDefaultXPosition,
                                                             _swipeIcon.transform.localPosition.y);
            _swipeIcon.gameObject.SetActive(true);
            _scrollerMask.enabled = true;
            _swipeText.gameObject.SetActive(true);
            _theRouletteText.gameObject.SetActive(true);
            // The icon moves from 135 to 215 over 1.5 s, then ping-pongs between 215 and 135 with
            // no repeat limit until a swipe cancels it.
            _swipeIconTween1 = LeanTween.moveLocalX(_swipeIcon.gameObject, 215, 1.5f).setOnComplete(() =>
            {
                _swipeIconTween2 = LeanTween.moveLocalX(_swipeIcon.gameObject, _swipeIconDefaultXPosition, 1.5f)
                                            .setRepeat(-1).setLoopPingPong();
            });
        }

        private void PlayLockShakeAnimation()
        {
            // An earlier shake still running makes a tap do nothing, so rapid taps don't stack
            // rotations.
            if (LeanTween.isTweening(_lockImage.gameObject))
            {
                Debug.Log("Tween in progress. Returning...");
                return;
            }
            // The lock swings between -5 and 5 degrees for 3 ping-pong repeats, then eases back to
            // 0 in 0.05 s.
            LeanTween.rotateZ(_lockImage.gameObject, 5, 0.1f)
                     .setFrom(-5)
                     .setRepeat(3)
                     .setLoopPingPong()
                     .setOnComplete(() =>
                     {
                         LeanTween.rotateZ(_lockImage.gameObject, 0, 0.05f);
                     });
        }

        private void ScrollerSnapped(EnhancedScroller scroller, int cellIndex, int dataIndex,
                                     EnhancedScrollerCellView cellView)
        {
            Debug.LogError("SNAPPED ITEM IS : " + _data[dataIndex].SkinId);
            // The prize is claimed at once. Removing it from _data waits 2 s after a real snap so
            // the centred cell stays on screen, or 0 s for the direct claim from
            // OnLockButtonClicked.
            ClaimPrize(_data[dataIndex]);

            var timeAmount = cellView == null ? 0f : 2f;
            CoroutineController.DoAfterGivenTime(timeAmount, () =>
            {
                // Uses the dataIndex captured at snap time. If that removal empties the list, the
                // roulette ends in the all-unlocked state.
                _data.RemoveAt(dataIndex);
                if (_data.Count == 0)
                {
                    ShowScrollerAllSkinsUnlockedState();
                    return;
                }

                scroller.ReloadData(0.5f);
                ShowScrollerAtLockState();
            });
        }

        private void ClaimPrize(ShopSkinData shopSkinData)
        {
            // Stores 1 under the skin id's string key in PlayerPrefs, then equips the skin and
            // shows the win screen.
            PlayerPrefs.SetInt(shopSkinData.SkinId.ToString(), 1);
            SkinManager.Instance.EquipSnakeSkin(shopSkinData);
            _youWonScreenController.gameObject.SetActive(true);
            SnakeSkinClaimed?.Invoke(shopSkinData);
            SnakeRoulettePricePaid?.Invoke(SkinCost);
            BackButton.gameObject.SetActive(true);
            IsUnlocked = false;
            AnalyticsController.Instance.ReportSnakeSkinUnlocked(shopSkinData.SkinId.ToString());
        }

        private void PlaySwipeAnimation(bool toRight)
        {
            if (_swipeIconTween1 != null)
            {
                LeanTween.cancel(_swipeIcon.gameObject, _swipeIconTween1.id);
            }

            if (_swipeIconTween2 != null)
            {
                LeanTween.cancel(_swipeIcon.gameObject, _swipeIconTween2.id);
            }

            // The idle tweens are cancelled before the velocity is added, so the hint stops as the
            // spin starts.
            ShowScrollerAtScrollingState();
            AddRandomVelocity(toRight);
        }

        #endregion

        #region ScrollerStates

        /// <summary>
        /// The only state that also hides the two bottom background lines. No state method here
        /// shows them again.
        /// </summary>
        private void ShowScrollerAllSkinsUnlockedState()
        {
            _lockObject.gameObject.SetActive(false);
            scroller.gameObject.SetActive(false);
            _youHaveUnlockedAllSkinsText.gameObject.SetActive(true);
            _swipeIcon.gameObject.SetActive(false);
            _swipeText.gameObject.SetActive(false);
            _theRouletteText.gameObject.SetActive(false);
            _centerSelectorImage.gameObject.SetActive(false);
            _backgroundBottomLineLeft.gameObject.SetActive(false);
            _backgroundBottomLineRight.gameObject.SetActive(false);
            _raycastTarget.raycastTarget = false;
        }

        private void ShowScrollerAtLockState()
        {
            _lockObject.gameObject.SetActive(true);
            scroller.gameObject.SetActive(false);
            _youHaveUnlockedAllSkinsText.gameObject.SetActive(false);
            _swipeIcon.gameObject.SetActive(false);
            _swipeText.gameObject.SetActive(false);
            _theRouletteText.gameObject.SetActive(false);
            _centerSelectorImage.gameObject.SetActive(true);
            _raycastTarget.raycastTarget = false;
        }

        /// <summary>
        /// The mask and the raycast target are turned on so that swipes can reach the scroller. The
        /// data is reloaded so the cells show the current locked list.
        /// </summary>
        private void ShowScrollerAtReadyToScrollState()
        {
            _lockObject.gameObject.SetActive(false);
            scroller.gameObject.SetActive(true);
            _youHaveUnlockedAllSkinsText.gameObject.SetActive(false);
            _swipeIcon.gameObject.SetActive(true);
            _swipeText.gameObject.SetActive(true);
            _theRouletteText.gameObject.SetActive(true);
            _centerSelectorImage.gameObject.SetActive(true);
            PlayIdleAnimation();
            scroller.ReloadData();
            _scrollerMask.enabled = true;
            _raycastTarget.raycastTarget = true;
        }

        private void ShowScrollerAtScrollingState()
        {
            _lockObject.gameObject.SetActive(false);
            scroller.gameObject.SetActive(true);
            _youHaveUnlockedAllSkinsText.gameObject.SetActive(false);
            _swipeIcon.gameObject.SetActive(false);
            _swipeText.gameObject.SetActive(false);
            _theRouletteText.gameObject.SetActive(false);
            _centerSelectorImage.gameObject.SetActive(true);
            // Unlike the ready state, the mask is disabled while spinning.
            _scrollerMask.enabled = false;
            _raycastTarget.raycastTarget = false;
        }

        #endregion

        #region IEnhancedScrollerDelegate

        public void AddRandomVelocity(bool toRight)
        {
            // The sign picks the direction: a right swipe is positive and a left swipe negative.
            scroller.LinearVelocity = UnityEngine.Random.Range(MinVelocity, MaxVelocity) * (toRight ? 1 : -1);
        }

        public int GetNumberOfCells(EnhancedScroller scroller)
        {
            return _data.Count;
        }

        // This returns the size of the cell that will be used by the scroller when it lays out the cells
        public float GetCellViewSize(EnhancedScroller scroller, int dataIndex)
        {
            // Fixed cell width for every locked skin, independent of the roster's 135.
            return 150;
        }

        // This returns the GameObject containing the cell that the scroller will use.
        public EnhancedScrollerCellView GetCellView(EnhancedScroller scroller, int dataIndex, int cellIndex)
        {
            var cellView = scroller.GetCellView(shopSkinItemPrefab) as ShopSkinItem;
            cellView.SetData(_data[dataIndex]);
            return cellView;
        }

        #endregion
    }
}
