/*
 * Runs a horizontal snapping scroller of the player's unlocked snake skins, where a snap in the
 * main menu equips the centred skin. InitData builds the list from SkinManager, sets padding so
 * the end cells can be centred, and centres the current skin. Static events feed it after Start: a
 * claimed roulette skin is appended and centred, a clicked shop item is centred, and a VIP change
 * marks the list stale. The stale list is rebuilt only when the background shop opens during the
 * main menu. Drag callbacks turn snapping off, and LateUpdate turns it back on once the scroll has
 * slowed.
 */
using System.Collections.Generic;
using Controllers;
using EnhancedUI.EnhancedScroller;
using GameFramework;
using Dranolio.Plugins.PanStats;
using UniSkin;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Views.PanelViews.ShopPanelView.ShopItems;
using ScrollRect = UnityEngine.UI.ScrollRect;

namespace Views.PanelViews.ShopPanelView
{
    public class SnakeRosterController : MonoBehaviour, IEnhancedScrollerDelegate
    {
        #region Fields

        /// <summary>
        /// Unlocked skins in dictionary order. The scroller's data indices point into this list.
        /// </summary>
        private List<ShopSkinData> _data;

        public EnhancedScroller scroller;
        public EnhancedScrollerCellView shopSkinItemPrefab;

        /// <summary>
        /// Position in _data recorded when an entry's id equals CurrentSkinId, or -1 if no entry
        /// matches.
        /// </summary>
        private int _skinIndex;

        /// <summary>
        /// Set when a drag ends, and cleared by LateUpdate once the scroll is slow enough to snap.
        /// </summary>
        private bool _snapcheck;

        /// <summary>
        /// Set by a VIP stat change and cleared by OnMenuOpened, which defers the rebuild until the
        /// shop is opened from the main menu.
        /// </summary>
        private bool _needsUpdate;

        #endregion

        #region Unity Callbacks

        public void Start()
        {
            _data = new List<ShopSkinData>();
            InitData();

            PlayerStats.Changed += OnPlayerStatChanged;
            SnakeRouletteController.SnakeSkinClaimed += SnakeRouletteControllerOnSnakeSkinClaimed;
            ShopSkinItem.SnakeSkinClicked += ShopSkinItemOnSnakeSkinClicked;
            StartScreenPanelView.BackgroundShopOpened += OnMenuOpened;
        }

        private void OnDestroy()
        {
            PlayerStats.Changed -= OnPlayerStatChanged;
            StartScreenPanelView.BackgroundShopOpened -= OnMenuOpened;
            SnakeRouletteController.SnakeSkinClaimed -= SnakeRouletteControllerOnSnakeSkinClaimed;
            ShopSkinItem.SnakeSkinClicked -= ShopSkinItemOnSnakeSkinClicked;
        }

        #endregion

        private void InitData()
        {
            _data.Clear();
            _skinIndex = -1;
            // Half the view minus 68, which is about half of a 135 cell, lets the first and last
            // cells reach the centre. With a size of 721, the cast gives 721, then 721 / 2 = 360,
            // and 360 - 68 = 292.
            scroller.padding.left = (int)scroller.ScrollRectSize / 2 - 68;
            scroller.padding.right = (int)scroller.ScrollRectSize / 2 - 68;

            foreach (var pair in SkinManager.Instance.SnakeSkinDictionary)
            {
                if (pair.Value.IsUnlocked)
                    _data.Add(pair.Value);

                if (pair.Value.SkinId == SkinManager.Instance.CurrentSkinId)
                {
                    _skinIndex = _data.Count - 1;
                }
            }

            scroller.Delegate = this;
            scroller.ReloadData(0.5f);
            // The snap callback is assigned on every rebuild, so repeated InitData calls keep a
            // single handler.
            scroller.scrollerSnapped = ScrollerSnapped;
            if (_skinIndex != -1)
            {
                // Centres the current skin at once. Snap is queued for after the next fixed update
                // rather than called immediately.
                scroller.JumpToDataIndex(_skinIndex, 0.5f, 0.5f, true, EnhancedScroller.TweenType.immediate);
                CoroutineController.DoAfterFixedUpdate(() =>
                {
                    scroller.Snap();
                });
            }
            else
            {
                scroller.Snap();
            }

            // With one skin there is nothing to scroll to, so clamping stops it from being dragged
            // off-centre; with more, it drags elastic again.
            if (_data.Count == 1)
            {
                scroller.ScrollRect.movementType = ScrollRect.MovementType.Clamped;
            }
            else
            {
                scroller.ScrollRect.movementType = ScrollRect.MovementType.Elastic;
            }
        }

        #region WithBackgroundRoster

        private void OnPlayerStatChanged(string statKey)
        {
            switch (statKey)
            {
                case "IsVip":
                    _needsUpdate = true;
                    break;
            }
        }

        private void OnMenuOpened()
        {
            // Both conditions must hold. Otherwise the flag stays set and the check runs again on
            // the next open.
            if (_needsUpdate && GameFramework.Game.Instance.State == GameState.MainMenu)
            {
                InitData();
                _needsUpdate = false;
            }
        }

        #endregion

        #region Callbacks


        public void OnBeginDrag(BaseEventData data)
        {
            // A single skin is clamped and never gets snapping turned off, so its drags are
            // ignored here.
            if (_data.Count == 1)
                return;
            scroller.snapping = false;
        }

        public void OnEndDrag(BaseEventData data)
        {
            if (_data.Count == 1)
                return;

            _snapcheck = true;
        }

        private void LateUpdate()
        {
            // Waits until the absolute speed drops below the scroller's snap threshold, then
            // clears the flag so that snapping is restored only once.
            if (_snapcheck && Mathf.Abs(scroller.LinearVelocity) < scroller.snapVelocityThreshold)
            {
                _snapcheck = false;
                // When the content's x is above 0, that is, pulled past its start, snapping
                // resumes after 0.5 s instead of at once.
                if (scroller.ScrollRect.content.GetComponent<RectTransform>().anchoredPosition.x > 0)
                {
                    CoroutineController.DoAfterGivenTime(0.5f, () =>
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

        private void ScrollerSnapped(EnhancedScroller scroller, int cellIndex, int dataIndex, EnhancedScrollerCellView cellView)
        {
            // Snaps outside the main menu leave the equipped skin unchanged.
            if (GameFramework.Game.Instance.State == GameState.MainMenu)
            {
                SkinManager.Instance.EquipSnakeSkin(_data[dataIndex]);
            }
        }


        private void SnakeRouletteControllerOnSnakeSkinClaimed(ShopSkinData shopSkinData)
        {
            scroller.ScrollRect.movementType = ScrollRect.MovementType.Elastic;
            // Inserting at Count appends the skin. The list is then reloaded and the new skin is
            // centred and equipped.
            _data.Insert(_data.Count, shopSkinData);
            scroller.ReloadData(0.5f);
            JumpToSkinBySkinId(shopSkinData.SkinId);
        }

        private void ShopSkinItemOnSnakeSkinClicked(SkinId skinId)
        {
            JumpToSkinBySkinId(skinId);
        }

        private void JumpToSkinBySkinId(SkinId skinId)
        {
            // The first matching skin is centred with a 0.25 s spring tween and equipped. An id
            // that isn't in _data does nothing.
            for (var i = 0; i < _data.Count; i++)
            {
                if (_data[i].SkinId == skinId)
                {
                    scroller.JumpToDataIndex(i, 0.5f, 0.5f, true, EnhancedScroller.TweenType.spring, 0.25f);
                    SkinManager.Instance.EquipSnakeSkin(_data[i]);
                    return;
                }
            }
        }

        #endregion

        #region IEnhancedScrollerDelegate

        public int GetNumberOfCells(EnhancedScroller scroller)
        {
            return _data.Count;
        }

        // This returns the size of the cell that will be used by the scroller when it lays out the cells
        public float GetCellViewSize(EnhancedScroller scroller, int dataIndex)
        {
            // 135 pairs with the 68 subtracted from the padding in InitData. Changing one without
            // the other moves the centred position off.
            return 135;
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
