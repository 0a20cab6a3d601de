/*
 * Shows a list of challenge entries, filled in through the Inspector, as fixed-height rows in an
 * EnhancedScroller. Start copies the list into a SmallList, makes this object the scroller's
 * delegate and reloads. OnEnable reloads again, so the rows are rebuilt each time the panel comes
 * back. The scroller then calls back for the row count, each row's height and a recycled
 * ChallengeItem view, which is filled with the entry and its index.
 */
using System;
using System.Collections.Generic;
using EnhancedUI.EnhancedScroller;
using Dranolio.Plugins.PanLog;
using UnityEngine;
using Views.PanelViews.ChallengePanelView.ChallengeItems;

namespace Views.PanelViews.ChallengePanelView
{
    public class ChallengeScreenController : MonoBehaviour, IEnhancedScrollerDelegate
    {
        private PanLog _log = new PanLog(typeof(ChallengeScreenController).Name, DebugLevels.Error);

        /// <summary>
        /// This is a copy taken once in Start, so later edits to ChallengeDataList do not reach the
        /// scroller.
        /// </summary>
        private EnhancedUI.SmallList<ChallengeData> _data;

        public EnhancedScroller Scroller;

        public EnhancedScrollerCellView ChallengeItemPrefab;

        public List<ChallengeData> ChallengeDataList = new List<ChallengeData>();
        
        private void Start()
        {
            _data = new EnhancedUI.SmallList<ChallengeData>();
            
            foreach (var data in ChallengeDataList)
            {
                _data.Add(data);
            }
            
            Scroller.Delegate = this;
            Scroller.ReloadData();
        }

        private void OnEnable()
        {
            Scroller.ReloadData();
        }

        public int GetNumberOfCells(EnhancedScroller scroller)
        {
            return _data.Count;
        }

        public float GetCellViewSize(EnhancedScroller scroller, int dataIndex)
        {
            // Every row gets the same height whatever the entry holds.
            return 217.3f;
        }

        public EnhancedScrollerCellView GetCellView(EnhancedScroller scroller, int dataIndex, int cellIndex)
        {
            // The prefab's cell view must be a ChallengeItem, or the as-cast yields null.
            var cellView = scroller.GetCellView(ChallengeItemPrefab) as ChallengeItem;

            cellView.SetData(_data[dataIndex], dataIndex);

            return cellView;
        }
    }
}
