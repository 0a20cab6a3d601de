/*
 * Runs a paid roulette over the backgrounds that are still locked. InitData collects the locked
 * entries from BackgroundController and shows either the all-unlocked state or the lock state with
 * the price. A tap on the lock is accepted when the "Ball" balance covers SkinCost and the snake
 * roulette flag is clear, and it then shows the spinnable scroller. A left or right swipe flings
 * the scroller at a random speed, and the scroller's snap callback awards the centred background.
 * An award marks the background unlocked in PlayerPrefs, applies it and raises both static events,
 * then after a delay removes it from the list and returns to the lock state. The Show methods
 * switch one shared set of objects between these visual states.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Dranolio.Plugins.PanPubSub;
using Controllers;
using Helpers.SwipeDetector;
using EnhancedUI.EnhancedScroller;
using GameSnake.DranolioComponents.LevelObjects;
using UniMoney;
using Views.PanelViews.ShopPanelView.ShopItems;
using Dranolio.Plugins.PanStats;

namespace Views.PanelViews.ShopPanelView
{
    public class BackgroundRouletteController : MonoBehaviour, IEnhancedScrollerDelegate
    {
        /// <summary>
        /// Raised once per award with the won background; BackgroundRosterController adds it to its
        /// own list.
        /// </summary>
        public static event Action<ShopBackgroundData> BackgroundClaimed;
        /// <summary>
        /// Raised with SkinCost on each award; this class never changes the balance itself.
        /// </summary>
        public static event Action<int> BackgroundRoulettePricePaid;

        /// <summary>
        /// Set when a tap on the lock is accepted and cleared in ClaimPrize.
        /// </summary>
        public static bool IsUnlocked;
        public int SkinCost = 10;

        /// <summary>
        /// Random.Range with ints excludes its upper bound, so the default speeds run from 5000 to
        /// 14999.
        /// </summary>
        public int MinVelocity = 5000;

        public int MaxVelocity = 15000;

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
        /// <summary>
        /// This is the swipe icon's starting x; the idle animation moves the icon between this
        /// value and 215.
        /// </summary>
        private float _swipeIconDefaultXPosition = 135;
        private LTDescr _swipeIconTween1;
        private LTDescr _swipeIconTween2;
        /// <summary>
        /// Holds only locked backgrounds, and an entry is removed after it is won.
        /// </summary>
        private EnhancedUI.SmallList<ShopBackgroundData> _data;
        public EnhancedScroller scroller;
        public EnhancedScrollerCellView shopBackgroundItemPrefab;

        public void Start()
        {
            _data = new EnhancedUI.SmallList<ShopBackgroundData>();
            InitData();

            PlayerStats.Changed += OnPlayerStatChanged;
        }

        private void OnDestroy()
        {
            PlayerStats.Changed -= OnPlayerStatChanged;
            // Removing a handler that was never added does nothing, which covers the case where
            // InitData found no locked backgrounds.
            SwipeDetection.BackgroundRouletteSwiped -= SwipeDetectionOnBackgroundRouletteSwiped;
        }

        private void InitData()
        {
            _data.Clear();
            foreach (var data in BackgroundController.Instance.BackgroundList)
            {
                if (!data.Value.IsUnlocked)
                {
                    _data.Add(data.Value);
                }
            }

            if (_data.Count == 0)
            {
                ShowScrollerAllSkinsUnlockedState();
            }
            else
            {
                ShowScrollerAtLockState();
                _skinPriceText.text = SkinCost.ToString();
                scroller.Delegate = this;
                scroller.ReloadData();
                scroller.scrollerSnapped = ScrollerSnapped;
                // Removed first, so repeated VIP changes leave the handler subscribed once.
                SwipeDetection.BackgroundRouletteSwiped -= SwipeDetectionOnBackgroundRouletteSwiped;
                SwipeDetection.BackgroundRouletteSwiped += SwipeDetectionOnBackgroundRouletteSwiped;
            }
        }

        private void OnPlayerStatChanged(string statKey)
        {
            switch (statKey)
            {
                case "IsVip":
                    // Unlike the roster, this panel rebuilds its list as soon as VIP changes.
                    InitData();
                    break;
            }
        }

        public void OnBeginDrag(BaseEventData data)
        {
            scroller.snapping = false;
        }

        public void OnEndDrag(BaseEventData data)
        {
            scroller.snapping = true;
        }

        private void OnEnable()
        {
            
            // On the first enable, OnEnable runs before Start, when _data is still null.
            if (_data == null)
            {
                return;
            }
            
            // Each re-enable goes back to the lock state while locked backgrounds remain.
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
            // The lock shakes when the balance is short, for example 8 with a cost of 10, or when
            // the snake roulette flag is set.
            if (MoneyManager.Instance.GetMoney("Ball") < SkinCost || SnakeRouletteController.IsUnlocked)
            {
                PlayLockShakeAnimation();
                return;
            }

            IsUnlocked = true;

            // The last remaining background is awarded without a spin. The null cell view makes
            // ScrollerSnapped use no delay.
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

        private void SwipeDetectionOnBackgroundRouletteSwiped(SwipeDetection.DraggedDirection swipeDirection)
        {
            if (swipeDirection == SwipeDetection.DraggedDirection.Left ||
                swipeDirection == SwipeDetection.DraggedDirection.Right)
            {
                var toRight = swipeDirection == SwipeDetection.DraggedDirection.Right;
                // Only ShowScrollerAtReadyToScrollState turns this raycast target back on.
                _raycastTarget.raycastTarget = false;
                PlaySwipeAnimation(toRight);
            }
        }

        private void PlayIdleAnimation()
        {
            _swipeIcon.transform.localPosition = new Vector3(_swipeIconDefaultXPosition, _swipeIcon.transform.localPosition.y);
            _swipeIcon.gameObject.SetActive(true);
            _scrollerMask.enabled = true;
            _swipeText.gameObject.SetActive(true);
            _theRouletteText.gameObject.SetActive(true);
            // The icon moves to 215 over 1.5 s and then ping-pongs back and forth without end.
            // Both tween handles are kept so that PlaySwipeAnimation can cancel them.
            _swipeIconTween1 = LeanTween.moveLocalX(_swipeIcon.gameObject, 215, 1.5f).setOnComplete(() =>
            {
                _swipeIconTween2 = LeanTween.moveLocalX(_swipeIcon.gameObject, _swipeIconDefaultXPosition, 1.5f).setRepeat(-1).setLoopPingPong();
            });
        }

        private void PlayLockShakeAnimation()
        {
            // Taps while a shake is running are ignored, so shakes never stack.
            if (LeanTween.isTweening(_lockImage.gameObject))
            {
                Debug.Log("Tween in progress. Returning...");
                return;
            }
            // The lock swings between -5 and 5 degrees at 0.1 s per leg, ping-ponging for three
            // repeats, and then returns to 0 in 0.05 s.
            LeanTween.rotateZ(_lockImage.gameObject, 5, 0.1f).setFrom(-5).setRepeat(3).setLoopPingPong().setOnComplete(()=>
            {
                LeanTween.rotateZ(_lockImage.gameObject, 0, 0.05f);
            });
        }
        
        private void ScrollerSnapped(EnhancedScroller scroller, int cellIndex, int dataIndex, EnhancedScrollerCellView cellView)
        {
            Debug.LogError("SNAPPED ITEM IS : " + _data[dataIndex].BackgroundId);
            // The prize is awarded at once; only the change to the list waits for the delay.
            ClaimPrize(_data[dataIndex]);

            // A null cell view comes only from the direct award in OnLockButtonClicked. A real
            // snap waits 2 seconds before the list changes.
            var isDirectAward = cellView == null;
            CoroutineController.DoAfterGivenTime(isDirectAward ? 0 : 2, () =>
            {
                // The removal relies on dataIndex still pointing at the won entry when the delay
                // ends.
                _data.RemoveAt(dataIndex);

                if (_data.Count == 0)
                {
                    ShowScrollerAllSkinsUnlockedState();
                }
                else
                {
                    // The reload rebuilds the cells without the won entry while the lock state
                    // hides the scroller.
                    scroller.ReloadData(.5f);
                    ShowScrollerAtLockState();
                }
            });
        }

        private void PlaySwipeAnimation(bool toRight)
        {
            // Both tweens are cancelled; the second one exists only after the first has completed.
            if (_swipeIconTween1 != null)
            {
                LeanTween.cancel(_swipeIcon.gameObject, _swipeIconTween1.id);
            }

            if (_swipeIconTween2 != null)
            {
                LeanTween.cancel(_swipeIcon.gameObject, _swipeIconTween2.id);
            }
            ShowScrollerAtScrollingState();
            // The sign of the velocity sets the direction: a left swipe with a roll of 8000 gives
            // -8000.
            AddRandomVelocity(toRight);
        }

        private void ClaimPrize(ShopBackgroundData shopBackgroundData)
        {
            // The unlock is stored under the name of the BackgroundId enum value, with the value
            // 1.
            PlayerPrefs.SetInt(shopBackgroundData.BackgroundId.ToString(), 1);
            BackgroundController.Instance.ChangeBackground(shopBackgroundData.BackgroundId);

            _youWonScreenController.gameObject.SetActive(true);

            if (BackgroundClaimed != null)
            {
                BackgroundClaimed(shopBackgroundData);
            }

            if (BackgroundRoulettePricePaid != null)
            {
                BackgroundRoulettePricePaid(SkinCost);
            }

            // Showing the back button and clearing IsUnlocked means the next spin needs another
            // accepted tap on the lock.
            BackButton.gameObject.SetActive(true);
            IsUnlocked = false;
        }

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
            // With the mask off, the spinning cells are not clipped to the scroller's area.
            _scrollerMask.enabled = false;
            _raycastTarget.raycastTarget = false;
        }

        private void OpenYouHaveUnlockedAllSkins()
        {
            _youHaveUnlockedAllSkinsText.gameObject.SetActive(true);
            _swipeIcon.gameObject.SetActive(false);
            _swipeText.gameObject.SetActive(false);
            _theRouletteText.gameObject.SetActive(false);
            _centerSelectorImage.gameObject.SetActive(false);
        }

        public void AddRandomVelocity(bool toRight)
        {
            scroller.LinearVelocity = UnityEngine.Random.Range(MinVelocity, MaxVelocity) * (toRight ? 1 : -1);
        }

        public int GetNumberOfCells(EnhancedScroller scroller)
        {
            return _data.Count;
        }

        public float GetCellViewSize(EnhancedScroller scroller, int dataIndex)
        {
            // Every cell is 150 wide.
            return 150;
        }

        public EnhancedScrollerCellView GetCellView(EnhancedScroller scroller, int dataIndex, int cellIndex)
        {
            ShopBackgroundItem cellView = scroller.GetCellView(shopBackgroundItemPrefab) as ShopBackgroundItem;
            // The prefab's cell view must be a ShopBackgroundItem, or the as-cast yields null.
            cellView.SetData(_data[dataIndex]);

            return cellView;
        }
    }
}
