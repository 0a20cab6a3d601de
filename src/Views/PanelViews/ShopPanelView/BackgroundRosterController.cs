/*
 * Shows the unlocked backgrounds in a horizontal snapping scroller and makes the cell that snaps
 * to the centre the active background. InitData rebuilds the list from BackgroundController,
 * centres the current background and picks the movement type. Start runs it once and then
 * subscribes to roulette claims, cell clicks, stat changes and the shop-opened event, and
 * OnDestroy removes those subscriptions. A VIP stat change only sets _needsUpdate, and the rebuild
 * waits until the shop is opened while the game is in the main menu. The drag handlers turn
 * snapping off during a drag, and LateUpdate turns it back on once the scroll has slowed below the
 * snap threshold.
 */
using System;
using System.Collections.Generic;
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
    public class BackgroundRosterController : MonoBehaviour ,IEnhancedScrollerDelegate
    {
        private List<ShopBackgroundData> _data;
        public EnhancedScroller scroller;

        public EnhancedScrollerCellView shopBackgroundItemPrefab;
        /// <summary>
        /// This holds the index in _data of the current background, or -1 when no entry matched it.
        /// </summary>
        private int _skinIndex;
        /// <summary>
        /// Set when a drag ends; LateUpdate clears it once the velocity is low enough to snap.
        /// </summary>
        private bool _snapcheck;
        /// <summary>
        /// A VIP change sets this flag, and OnMenuOpened consumes it.
        /// </summary>
        private bool _needsUpdate;

        public void Start()
        {
            _data = new List<ShopBackgroundData>();
            InitData();
            BackgroundRouletteController.BackgroundClaimed += BackgroundRouletteControllerOnBackgroundClaimed;
            ShopBackgroundItem.BackgroundSkinClicked += ShopBackgroundItemOnBackgroundSkinClicked;
            PlayerStats.Changed += OnPlayerStatChanged;
            StartScreenPanelView.BackgroundShopOpened += OnMenuOpened;
        }

        private void OnDestroy()
        {
            BackgroundRouletteController.BackgroundClaimed -= BackgroundRouletteControllerOnBackgroundClaimed;
            ShopBackgroundItem.BackgroundSkinClicked -= ShopBackgroundItemOnBackgroundSkinClicked;
            PlayerStats.Changed -= OnPlayerStatChanged;
            StartScreenPanelView.BackgroundShopOpened -= OnMenuOpened;
        }

        private void InitData()
        {
            _data.Clear();
            _skinIndex = -1;
            
            // Each side is padded by half the viewport minus 68, so the first and last cells can
            // reach the centre. For example, a ScrollRectSize of 800 gives 400 - 68 = 332. The int
            // cast runs before the division.
            scroller.padding.left = (int)scroller.ScrollRectSize / 2 - 68;
            scroller.padding.right = (int)scroller.ScrollRectSize / 2 - 68;

            foreach (var data in BackgroundController.Instance.BackgroundList)
            {
                if (data.Value.IsUnlocked)
                {
                    _data.Add(data.Value);
                }

                // This check runs after the add, so Count - 1 is the index of the matching entry
                // in _data.
                if (data.Value.BackgroundId == BackgroundController.Instance.CurrentBackgroundId)
                {
                    _skinIndex = _data.Count - 1;
                }
            }
            
            scroller.Delegate = this;
            scroller.ReloadData(.5f);
            
            scroller.scrollerSnapped = ScrollerSnapped;
            
            if (_skinIndex != -1)
            {
                // Offsets of 0.5 and 0.5 line up the middle of the cell with the middle of the
                // viewport.
                scroller.JumpToDataIndex(_skinIndex,0.5f,0.5f, true);

                // The snap waits for the next fixed update, so it measures the position after the
                // jump has been applied.
                CoroutineController.DoAfterFixedUpdate(() =>
                {
                    scroller.Snap();

                });

            }
            else
            {
                // When the current background was not found, the scroller snaps to the nearest
                // cell. In the main menu, ScrollerSnapped then applies that cell's background.
                scroller.Snap();
            }
            // With a single cell, clamped movement stops elastic drag from bouncing off centre.
            // More cells, or claiming a background, set it back to Elastic.
            if (_data.Count == 1)
            {
                scroller.ScrollRect.movementType = ScrollRect.MovementType.Clamped;
            }
            else
            {
                scroller.ScrollRect.movementType = ScrollRect.MovementType.Elastic;
            }
            
        }

        private void OnPlayerStatChanged(string statKey)
        {
            switch (statKey)
            {
                // Only the "IsVip" key matters here; every other stat key is ignored.
                case "IsVip":
                    _needsUpdate = true;
                    break;
            }
        }

        private void OnMenuOpened()
        {
            // When the game is not in MainMenu, the flag stays set and the rebuild waits for the
            // next time the shop opens.
            if (_needsUpdate && GameFramework.Game.Instance.State == GameFramework.GameState.MainMenu)
            {
                
                InitData();
                _needsUpdate = false;
            }
        }

        public void OnBeginDrag(BaseEventData data)
        {
            // With a single cell, snapping stays on throughout the drag.
            if (_data.Count != 1)
            {
                scroller.snapping = false;
            }
            
        }
        
        public void OnEndDrag(BaseEventData data)
        {
            if (_data.Count != 1)
            {
                _snapcheck = true;
            }
        }

        private void LateUpdate()
        {
            // The check runs every frame after a drag ends and waits until the speed drops below
            // the scroller's own snap threshold.
            if (_snapcheck && Mathf.Abs(scroller.LinearVelocity) < scroller.snapVelocityThreshold)
            {
                _snapcheck = false;

                // A positive x means the content sits to the right of its origin, past the first
                // cell. In that case the snap waits half a second instead of running at once.
                if (scroller.ScrollRect.content.GetComponent<RectTransform>().anchoredPosition.x > 0)
                {
                    CoroutineController.DoAfterGivenTime(.5f, ()=>
                    {
                        scroller.snapping = true;
                        scroller.Snap();
                    });
                }
                else
                {                
                    scroller.snapping = true;
                    scroller.Snap();
                }
            }
        }

        private void BackgroundRouletteControllerOnBackgroundClaimed(ShopBackgroundData shopBackgroundData)
        {
            scroller.ScrollRect.movementType = ScrollRect.MovementType.Elastic;
            
            // The claimed entry is added at the end, not in BackgroundList order; the next
            // InitData puts it back in that order.
            _data.Add(shopBackgroundData);
            scroller.ReloadData(.5f);
            JumpToSkinBySkinId(shopBackgroundData.BackgroundId);

        }
        
        private void ShopBackgroundItemOnBackgroundSkinClicked(BackgroundId backgroundId)
        {
            JumpToSkinBySkinId(backgroundId);
        }

        private void JumpToSkinBySkinId(BackgroundId backgroundId)
        {
            // This is a linear search by id; when nothing matches, the scroller and the background
            // stay as they are.
            for (int i = 0; i < _data.Count; i++)
            {
                if (_data[i].BackgroundId == backgroundId)
                {
                    scroller.JumpToDataIndex(i,0.5f,0.5f, true, EnhancedScroller.TweenType.spring, 0.25f);
                    // The background is applied at once rather than on the snap; a later snap can
                    // apply the same id again.
                    BackgroundController.Instance.ChangeBackground(_data[i].BackgroundId);
                    return;
                }
            }
        }

        private void ScrollerSnapped(EnhancedScroller scroller, int cellIndex, int dataIndex, EnhancedScrollerCellView cellView)
        {
            // Snaps outside the main menu leave the active background unchanged.
            if (GameFramework.Game.Instance.State == GameFramework.GameState.MainMenu)
            {
                BackgroundController.Instance.ChangeBackground(_data[dataIndex].BackgroundId);
                
            }
        }
        
        public int GetNumberOfCells(EnhancedScroller scroller)
        {
            return _data.Count;
        }

        public float GetCellViewSize(EnhancedScroller scroller, int dataIndex)
        {
            // Every cell is 135 wide.
            return 135;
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
