/*
 * Shows a long vertical list with only enough cell objects to cover the viewport. Setting nCell
 * sizes the content to nCell cell heights plus the top and bottom offsets. Every frame the visible
 * index range is worked out from the content's scroll position and the viewport height. Cells
 * whose index has left the range are deactivated and returned to the pool. Missing indices take an
 * inactive pooled cell, or a new instance from the prefab, which is positioned and passed to the
 * update listener for filling. The last range is cached so that unchanged frames do no work.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

namespace TorraRia.UI
{
    [RequireComponent(typeof(RectTransform))]
    public class EndLessScrollCell : MonoBehaviour
    {
        [SerializeField]
        private RectTransform _rectTransform;
        public RectTransform mRectTransform
        {
            get
            {
                if (_rectTransform == null)
                {
                    _rectTransform = GetComponent<RectTransform>();
                }
                return _rectTransform;

            }
        }

        /// <summary>
        /// Index of the list item this cell currently shows; the scroller uses it to tell which
        /// cells can stay.
        /// </summary>
        public int visibleIndex;

        public virtual void SetupVisibleIndex(int index)
        {
            visibleIndex = index;
        }
    }

    public class EndLessScroller : MonoBehaviour
    {
        public int nCell
        {
            get { return _nCell; }
            // Resizing happens at once, but the visible cells change only on the next Update.
            set
            {
                _nCell = value;
                UpdateScrollSize();
            }
        }

        [SerializeField]
        float cellHeight = 300f;
        [SerializeField]
        float thresholdCellOut = 0.25f;
        [SerializeField]
        private RectTransform cellRoot;
        [SerializeField]
        private EndLessScrollCell cellPrefab;
        [SerializeField]
        private RectTransform contentRoot;
        [SerializeField]
        private ScrollRect scrollRect;
        [SerializeField]
        private float offsetTop;
        [SerializeField]
        private float offsetBot;
        [SerializeField]
        private int _nCell = 10;

        private Action<EndLessScrollCell> OnUpdateCellListener;

        [SerializeField]
        private int lastMinIdex = 0;
        [SerializeField]
        private int lastMaxIdex = 0;
        [Header("Show data")]
        [SerializeField]
        private List<EndLessScrollCell> poolCell = new List<EndLessScrollCell>();

        void Update()
        {
            UpdateReuseList();
        }

        /// <summary>
        /// The cached range is set to -1 so that the next Update treats any range as new and
        /// rebuilds every cell at the top of the list.
        /// </summary>
        public virtual void ResetScroll()
        {
            lastMinIdex = -1;
            lastMaxIdex = -1;

            Vector2 pos = contentRoot.anchoredPosition;
            pos.y = 0f;
            contentRoot.anchoredPosition = pos;

            foreach (EndLessScrollCell cell in poolCell)
            {
                cell.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Removing first keeps the same delegate from being subscribed twice.
        /// </summary>
        public virtual void AddUpdateCellListener(Action<EndLessScrollCell> pListener)
        {
            OnUpdateCellListener -= pListener;
            OnUpdateCellListener += pListener;
        }

        public virtual void RemoveUpdateCellListener(Action<EndLessScrollCell> pListener)
        {
            OnUpdateCellListener -= pListener;
        }

        [ContextMenu("Update Scroll Size")]
        protected virtual void UpdateScrollSize()
        {
            float contentHeight = _nCell * cellHeight + offsetTop + offsetBot;
            SetRectTransformHeight(contentRoot, contentHeight);
        }

        protected virtual void UpdateReuseList()
        {
            float scrollTopPos = contentRoot.anchoredPosition.y - offsetTop;
            // Example: cellHeight 300, offsetTop 0, threshold 0.25, content y 650, viewport 800
            // gives (int)(2.17 - 0.25) = 1 here and (int)(4.83 + 0.25) = 5 below, so cells 1 to 5.
            int minIndex = (int)(scrollTopPos / cellHeight - thresholdCellOut);
            // The int cast truncates toward zero, and this clamp keeps rows above the first one
            // out of range.
            minIndex = Mathf.Max(0, minIndex);

            float scrollBotPos = scrollTopPos + scrollRect.viewport.rect.height;
            int maxIndex = (int)(scrollBotPos / cellHeight + thresholdCellOut);
            // With nCell 0, maxIndex is -1 and the check below skips the update, leaving any
            // active cells as they are.
            maxIndex = Mathf.Min(maxIndex, _nCell - 1);

            if (minIndex <= maxIndex)
            {
                UpdateVisibleCells(minIndex, maxIndex);
            }
        }

        protected virtual void UpdateVisibleCells(int minIndex, int maxIndex)
        {
            if (lastMinIdex == minIndex && lastMaxIdex == maxIndex)
            {
                return;
            }

            List<int> visibleIndices = new List<int>();
            for (int iCell = minIndex; iCell <= maxIndex; iCell++)
            {
                visibleIndices.Add(iCell);
            }

            // activeInHierarchy also turns false when cellRoot or a parent is inactive, so such
            // cells count as free.
            foreach (EndLessScrollCell cell in poolCell)
            {
                if (!cell.gameObject.activeInHierarchy)
                {
                    continue;
                }
                // A cell already showing a needed index keeps it and its content; only the
                // remaining indices get new cells.
                int iVisible = visibleIndices.IndexOf(cell.visibleIndex);
                if (iVisible >= 0)
                {
                    visibleIndices.RemoveAt(iVisible);
                }
                else
                {
                    cell.gameObject.SetActive(false);
                }
            }

            // Reuse of hidden cells happens after the deactivation pass, so cells released above
            // are available here.
            foreach (int iVisible in visibleIndices)
            {
                SetupCell(GetUnuseCell(), iVisible);
            }

            lastMinIdex = minIndex;
            lastMaxIdex = maxIndex;
        }

        protected virtual void SetupCell(EndLessScrollCell cell, int index)
        {
            cell.SetupVisibleIndex(index);
            SetupCellPosition(cell.mRectTransform, index);

            if (OnUpdateCellListener != null)
            {
                OnUpdateCellListener(cell);
            }
        }

        protected virtual void SetupCellPosition(RectTransform cellTransform, int index)
        {
            Vector2 pos = cellTransform.anchoredPosition;
            // Places the cell's middle below the top, e.g. index 2, height 300, offsetTop 20 gives
            // y = -770.
            pos.y = -(index + 0.5f) * cellHeight - offsetTop;
            cellTransform.anchoredPosition = pos;
        }

        /// <summary>
        /// Reactivates the first inactive pooled cell; the pool only grows when all are in use.
        /// </summary>
        protected virtual EndLessScrollCell GetUnuseCell()
        {
            foreach (EndLessScrollCell cell in poolCell)
            {
                if (!cell.gameObject.activeInHierarchy)
                {
                    cell.gameObject.SetActive(true);
                    return cell;
                }
            }
            return GenFreshCell();
        }

        protected virtual EndLessScrollCell GenFreshCell()
        {
            EndLessScrollCell cell = Instantiate(cellPrefab);
            // SetParent keeps world values, so rotation, scale and position are reset in local
            // space after it.
            cell.mRectTransform.SetParent(cellRoot);
            cell.mRectTransform.localRotation = Quaternion.identity;
            cell.mRectTransform.localScale = Vector3.one;
            cell.mRectTransform.anchoredPosition = Vector2.zero;

            poolCell.Add(cell);
            return cell;
        }

        protected virtual void SetRectTransformHeight(RectTransform pRect, float pHeight)
        {
            Vector2 size = pRect.sizeDelta;
            size.y = pHeight;
            pRect.sizeDelta = size;
        }
    }
}
