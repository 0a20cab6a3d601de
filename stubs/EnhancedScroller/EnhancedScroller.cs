// Stand-in for EnhancedScroller (echo17, EnhancedUI.EnhancedScroller): a list laid out along one axis from a delegate.
// Every cell is built (there is no off-screen culling); cells are recycled on reload. A drag moves the content with the
// finger and leaves it the finger's velocity, as its ScrollRect does; LinearVelocity decays like a ScrollRect's inertia,
// and a slow enough scroll snaps when snapping is on.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace EnhancedUI.EnhancedScroller
{
    public class EnhancedScroller : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        public enum ScrollDirectionEnum
        {
            Vertical,
            Horizontal
        }

        public enum TweenType
        {
            immediate,
            linear,
            spring
        }

        // ScrollRect's default inertia: the velocity keeps this fraction of itself per second.
        private const float DecelerationRate = 0.135f;

        public ScrollDirectionEnum scrollDirection;
        public float spacing;
        public RectOffset padding = new RectOffset();
        /// <summary>Cells repeat endlessly: the scroll position wraps instead of stopping at the ends.</summary>
        public bool Loop;

        public bool snapping;
        public float snapVelocityThreshold = 100f;
        public CellViewSnappedDelegate scrollerSnapped;

        private IEnhancedScrollerDelegate _delegate;
        private bool _reloadData;
        private ScrollRect _scrollRect;
        private float _scrollPosition;
        private readonly List<float> _cellSizes = new List<float>();
        private readonly List<EnhancedScrollerCellView> _activeCellViews = new List<EnhancedScrollerCellView>();
        private readonly List<EnhancedScrollerCellView> _recycledCellViews = new List<EnhancedScrollerCellView>();

        private bool _tweening;
        private TweenType _tweenType;
        private float _tweenStart;
        private float _tweenEnd;
        private float _tweenTime;
        private float _tweenElapsed;
        private Action _tweenComplete;
        private float _dragVelocity;

        /// <summary>Setting the delegate reloads the data on the next Update.</summary>
        public IEnhancedScrollerDelegate Delegate
        {
            get => _delegate;
            set
            {
                _delegate = value;
                _reloadData = true;
            }
        }

        public ScrollRect ScrollRect => _scrollRect != null ? _scrollRect : _scrollRect = GetComponent<ScrollRect>();

        public float LinearVelocity { get; set; }

        public int NumberOfCells => _cellSizes.Count;

        /// <summary>The viewport's length along the scroll axis.</summary>
        public float ScrollRectSize
        {
            get
            {
                var rect = ((RectTransform)transform).rect;
                return scrollDirection == ScrollDirectionEnum.Vertical ? rect.height : rect.width;
            }
        }

        private float PaddingBefore => scrollDirection == ScrollDirectionEnum.Vertical ? padding.top : padding.left;
        private float PaddingAfter => scrollDirection == ScrollDirectionEnum.Vertical ? padding.bottom : padding.right;

        // One run of cells with the spacing after each; the period of a looping scroller.
        private float LoopSize => _cellSizes.Sum() + spacing * _cellSizes.Count;

        /// <summary>How far the content can scroll: its length (padding, cells, spacing) minus the viewport.</summary>
        public float ScrollSize => Mathf.Max(0f, PaddingBefore + PaddingAfter + LoopSize - (_cellSizes.Count > 0 ? spacing : 0f) - ScrollRectSize);

        /// <summary>
        /// Distance of the viewport's leading edge from the content's start. Kept in [0, ScrollSize],
        /// or wrapped into one run of cells when looping; the content's anchoredPosition follows.
        /// </summary>
        public float ScrollPosition
        {
            get => _scrollPosition;
            set
            {
                _scrollPosition = Loop && LoopSize > 0 ? Mathf.Repeat(value, LoopSize) : Mathf.Clamp(value, 0f, ScrollSize);
                var content = ScrollRect != null ? ScrollRect.content : null;
                if (content == null)
                    return;
                var position = content.anchoredPosition;
                content.anchoredPosition = scrollDirection == ScrollDirectionEnum.Vertical
                    ? new Vector2(position.x, _scrollPosition)
                    : new Vector2(-_scrollPosition, position.y);
            }
        }

        /// <summary>
        /// Recycles the current cells, asks the delegate for the count, sizes and cell views, and
        /// scrolls to scrollPositionFactor of the scroll size. Without a delegate it only clears.
        /// </summary>
        public void ReloadData(float scrollPositionFactor = 0)
        {
            _reloadData = false;
            foreach (var cellView in _activeCellViews)
            {
                cellView.active = false;
                cellView.gameObject.SetActive(false);
                _recycledCellViews.Add(cellView);
            }
            _activeCellViews.Clear();
            _cellSizes.Clear();
            if (_delegate == null)
                return;

            var count = _delegate.GetNumberOfCells(this);
            for (var i = 0; i < count; i++)
                _cellSizes.Add(_delegate.GetCellViewSize(this, i));

            var container = ScrollRect != null && ScrollRect.content != null ? (Transform)ScrollRect.content : transform;
            for (var i = 0; i < count; i++)
            {
                var cellView = _delegate.GetCellView(this, i, i);
                cellView.cellIndex = i;
                cellView.dataIndex = i;
                cellView.active = true;
                cellView.transform.SetParent(container, false);
                cellView.gameObject.SetActive(true);
                _activeCellViews.Add(cellView);
            }
            ScrollPosition = scrollPositionFactor * ScrollSize;
        }

        /// <summary>A recycled view made from the same prefab (same cellIdentifier), or a new instance of it.</summary>
        public EnhancedScrollerCellView GetCellView(EnhancedScrollerCellView cellPrefab)
        {
            var cellView = _recycledCellViews.FirstOrDefault(view => view != null && view.cellIdentifier == cellPrefab.cellIdentifier);
            if (cellView != null)
            {
                _recycledCellViews.Remove(cellView);
                return cellView;
            }
            return Instantiate(cellPrefab.gameObject).GetComponent<EnhancedScrollerCellView>();
        }

        public EnhancedScrollerCellView GetCellViewAtDataIndex(int dataIndex) => _activeCellViews.FirstOrDefault(view => view.dataIndex == dataIndex);

        /// <summary>
        /// Scrolls so the point cellOffset along the cell sits scrollerOffset along the viewport
        /// (0.5, 0.5 centres it), at once or tweened over tweenTime, then calls jumpComplete.
        /// </summary>
        public void JumpToDataIndex(int dataIndex, float scrollerOffset = 0, float cellOffset = 0, bool useSpacing = true,
            TweenType tweenType = TweenType.immediate, float tweenTime = 0, Action jumpComplete = null)
        {
            var cellSize = _cellSizes[dataIndex] + (useSpacing ? spacing : 0f);
            var target = CellStart(dataIndex) - (useSpacing ? spacing / 2f : 0f) + cellSize * cellOffset - ScrollRectSize * scrollerOffset;
            if (Loop && LoopSize > 0)
                target = ScrollPosition + Mathf.Repeat(target - ScrollPosition + LoopSize / 2f, LoopSize) - LoopSize / 2f; // the short way round
            else
                target = Mathf.Clamp(target, 0f, ScrollSize);

            LinearVelocity = 0f;
            if (tweenType == TweenType.immediate || tweenTime <= 0f || Mathf.Approximately(target, ScrollPosition))
            {
                ScrollPosition = target;
                jumpComplete?.Invoke();
                return;
            }
            _tweening = true;
            _tweenType = tweenType;
            _tweenStart = ScrollPosition;
            _tweenEnd = target;
            _tweenTime = tweenTime;
            _tweenElapsed = 0f;
            _tweenComplete = jumpComplete;
        }

        /// <summary>
        /// Stops the scroll and centres the cell under the viewport's centre at once (the snap settings'
        /// inspector defaults), then raises scrollerSnapped.
        /// </summary>
        public void Snap()
        {
            if (NumberOfCells == 0)
                return;
            var index = GetCellViewIndexAtPosition(ScrollPosition + ScrollRectSize * 0.5f);
            JumpToDataIndex(index, 0.5f, 0.5f, false);
            scrollerSnapped?.Invoke(this, index, index, GetCellViewAtDataIndex(index));
        }

        public void OnBeginDrag(PointerEventData eventData)
        {
            _tweening = false;
            LinearVelocity = _dragVelocity = 0f;
        }

        // The content follows the finger.
        public void OnDrag(PointerEventData eventData)
        {
            var delta = scrollDirection == ScrollDirectionEnum.Vertical ? eventData.delta.y : eventData.delta.x;
            MoveContent(delta);
            _dragVelocity = delta / Time.unscaledDeltaTime;
        }

        public void OnEndDrag(PointerEventData eventData)
        {
            LinearVelocity = _dragVelocity;
        }

        // A positive delta (or velocity) moves the content right (horizontal) or up (vertical), like ScrollRect.velocity.
        private void MoveContent(float delta)
        {
            ScrollPosition += scrollDirection == ScrollDirectionEnum.Vertical ? delta : -delta;
        }

        private float CellStart(int cellIndex)
        {
            var position = PaddingBefore;
            for (var i = 0; i < cellIndex; i++)
                position += _cellSizes[i] + spacing;
            return position;
        }

        private int GetCellViewIndexAtPosition(float position)
        {
            if (Loop && LoopSize > 0)
                position = PaddingBefore + Mathf.Repeat(position - PaddingBefore, LoopSize);
            for (var i = 0; i < _cellSizes.Count - 1; i++)
            {
                if (position < CellStart(i + 1))
                    return i;
            }
            return _cellSizes.Count - 1;
        }

        private void Update()
        {
            if (_reloadData)
                ReloadData();

            if (_tweening)
            {
                _tweenElapsed += Time.unscaledDeltaTime;
                var t = Mathf.Clamp01(_tweenElapsed / _tweenTime);
                ScrollPosition = _tweenStart + (_tweenEnd - _tweenStart) * (_tweenType == TweenType.spring ? Spring(t) : t);
                if (t < 1f)
                    return;
                _tweening = false;
                _tweenComplete?.Invoke();
                return;
            }

            if (LinearVelocity == 0f)
                return;
            MoveContent(LinearVelocity * Time.unscaledDeltaTime);
            LinearVelocity *= Mathf.Pow(DecelerationRate, Time.unscaledDeltaTime);
            if (Mathf.Abs(LinearVelocity) < 1f)
                LinearVelocity = 0f;
            if (snapping && Mathf.Abs(LinearVelocity) <= snapVelocityThreshold)
                Snap();
        }

        // The "spring" ease (overshoots, then settles at 1).
        private static float Spring(float t)
        {
            return (Mathf.Sin(t * Mathf.PI * (0.2f + 2.5f * t * t * t)) * Mathf.Pow(1f - t, 2.2f) + t) * (1f + 1.2f * (1f - t));
        }
    }
}
