/*
 * Shows a long grid list with a fixed pool of item objects that is recycled as the ScrollRect
 * moves. Init builds the pool, either one item per frame or all at once, and sizes the content for
 * every item. The scroll handler then moves pooled rows that enter the window and reconfigures
 * them. Each item is filled through the caller's ItemConfigurer with its logical index and a
 * first-time flag kept per index. The pool's row/column counts, the first visible row and the
 * shown flags are shared by all methods. Every other public method assumes Init has already run.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.Events;

using TaldeNor.DesignPatterns;
using UnityEngine.UI;



namespace ClashOfClickers.UI
{
    public class CocInfiniteScroll : MonoBehaviour
    {
        public event Action OnItemsInstantiationFinished;

        [SerializeField]
        private ScrollRect _scrollRect;
        private RectTransform _scrollRectTransform;
        private Vector2 _scrollSize;

        [SerializeField]
        private RectTransform _contentRectTransform;
        [SerializeField]
        private Vector2 _itemsAnchor = new Vector2(0, 1);
        [SerializeField]
        private GameObject _itemPrefab;
        [SerializeField]
        private Vector2 _cellSize;
        [SerializeField]
        private bool _centerItems = true;
        [SerializeField]
        private bool _useItemSizeForCell;
        [SerializeField]
        private Vector2 _cellSpacing;
        [SerializeField]
        private float _topMargin;
        [SerializeField]
        private float _botMargin;

        /// <summary>
        /// Receives the pooled object, its logical index and whether that index is being shown for
        /// the first time since the flags were last reset.
        /// </summary>
        private ItemConfigurer _itemConfigurer;

        private Coroutine _instantiateItemsCoroutine;
        private List<RectTransform> _itemsList;
        private RectTransform _itemRectTransform;
        /// <summary>
        /// Pool rows: viewport height over cell height, rounded up, plus one spare. With a 500 px
        /// viewport and 120 px cells that is ceil(4.17)+1 = 6 rows.
        /// </summary>
        private int _numRows;
        private int _numCols;
        /// <summary>
        /// Total logical rows for the item count. 10 items in 3 columns give ceil(3.33) = 4.
        /// </summary>
        private int _maxRows;
        /// <summary>
        /// Logical row at the top of the window. Logical row i lives in pool row i % _numRows.
        /// </summary>
        private int _currentFirstVisibleRow;
        private List<bool> _itemShownAlready = new List<bool>();

        private Coroutine _focusOnRowCoroutine;



        public delegate void ItemConfigurer(GameObject g, int index, bool firstTimeShowing);

        
        #region Public Methods

        public ScrollRect ScrollRect
        {
            get { return _scrollRect; }
        }

        /// <summary>
        /// Read-only view over the pool, not over the logical items. It is only valid after Init.
        /// </summary>
        public IList<RectTransform> Items
        {
            get { return _itemsList.AsReadOnly(); }
        }

        public void Init(int numItems, ItemConfigurer itemConfigure, bool cascade = true)
        {
            DoInit(numItems, itemConfigure, cascade);
        }

        public void RefreshItems()
        {
            ConfigureVisibleItems();
        }

        /// <summary>
        /// Recomputes rows, clears every first-time flag and resizes the content for the new count.
        /// The pool size stays the same.
        /// </summary>
        public void RefreshItems(int newNumItems)
        {
            CalculateMaxRows(newNumItems);
            InitItemsShownAlready(newNumItems);
            ConfigureContentSize();
            RefreshItems();
        }

        /// <summary>
        /// GetPosYFromRow(0) includes the top margin and pivot offset. The scroll handler is called
        /// directly so the pool is repositioned at once.
        /// </summary>
        public void MoveToTop()
        {
            _contentRectTransform.anchoredPosition = new Vector2(_contentRectTransform.anchoredPosition.x, GetPosYFromRow(0));
            OnScrollRectValueChanged(_scrollRect.normalizedPosition);
            RefreshItems();
        }

        /// <summary>
        /// The row is the item index divided by the column count: item 7 with 3 columns is row 2. A
        /// pending focus is stopped so two moves never fight.
        /// </summary>
        public void FocusOnItem(int item, bool animate)
        {
            int focusRow = item / _numCols;
            if (_focusOnRowCoroutine != null) StopCoroutine(_focusOnRowCoroutine);

            if (animate)
            {
                _focusOnRowCoroutine = StartCoroutine(FocusOnRowCoroutine(focusRow, animate));
            } else
            {
                // Run by a single MoveNext, the coroutine skips its wait, has zero duration and
                // snaps straight to the row.
                FocusOnRowCoroutine(focusRow, animate).MoveNext();
            }
        }

        public void EnableScroll(bool enable, bool resetContent = false)
        {
            _scrollRect.enabled = enable;
            if (resetContent)
            {
                // Only the content position changes here; pooled items are not recycled.
                _contentRectTransform.anchoredPosition = Vector2.zero;
            }
        }

        public void ResetItemsShownAlready()
        {
            for (int i = 0; i < _itemShownAlready.Count; ++i)
            {
                _itemShownAlready[i] = false;
            }
        }
    
        #endregion

        #region Initialization

        /// <summary>
        /// Calling Init again destroys the previous pool and builds a new one from the current
        /// viewport and cell sizes.
        /// </summary>
        private void DoInit(int numItems, ItemConfigurer itemConfigurer, bool cascade)
        {
            _itemConfigurer = itemConfigurer;
            
            if (_instantiateItemsCoroutine != null) 
                StopCoroutine(_instantiateItemsCoroutine);

            _scrollRect.onValueChanged.AddListener(OnScrollRectValueChanged);

            if (_itemsList != null)
            {
                foreach (var item in _itemsList)
                {
                    Destroy(item.gameObject);
                }
                _itemsList.Clear();
            } else
            {
                _itemsList = new List<RectTransform>();
            }

            _itemRectTransform = _itemPrefab.GetComponent<RectTransform>();

            _scrollRectTransform = _scrollRect.transform as RectTransform;
            // The viewport size is read once here. Later changes to it are not picked up until the
            // next Init.
            _scrollSize = _scrollRectTransform.rect.size;

            if (_useItemSizeForCell)
            {
                _cellSize = _itemRectTransform.rect.size;
            }

            _numRows = Mathf.CeilToInt(_scrollSize.y / _cellSize.y) + 1;
            // Columns are truncated: a 400 px width with 120 px cells gives 3. Cell spacing is
            // ignored in both counts.
            _numCols = (int)(_scrollSize.x / _cellSize.x);
            
            CalculateMaxRows(numItems);
            InitItemsShownAlready(numItems);

            if (cascade)
            {
                _instantiateItemsCoroutine = StartCoroutine(InstantiateItemsCoroutine(cascade));
            } else
            {
                // With cascade off there is no yield inside the loop, so one MoveNext builds the
                // whole pool and raises the finished event.
                InstantiateItemsCoroutine(cascade).MoveNext();
            }            
        }

        private void CalculateMaxRows(int numItems)
        {
            _maxRows = Mathf.CeilToInt(numItems / (float)_numCols);
        }

        /// <summary>
        /// Builds _numRows × _numCols objects even when there are fewer items. The configurer must
        /// therefore handle indices at or past the item count.
        /// </summary>
        private IEnumerator InstantiateItemsCoroutine(bool cascade)
        {
            for (int row = 0; row < _numRows; row++)
            {
                // Content height grows row by row while items appear. It is replaced by the full
                // height once the loop ends.
                _contentRectTransform.sizeDelta = new Vector2(_contentRectTransform.sizeDelta.x, _topMargin + (row + 1) * _cellSize.y + row * _cellSpacing.y);
                for (int col = 0; col < _numCols; col++)
                {
                    GameObject item = Instantiate(_itemPrefab, _contentRectTransform);
                    RectTransform itemRT = item.transform as RectTransform;
                    itemRT.anchorMin = _itemsAnchor;
                    itemRT.anchorMax = _itemsAnchor;
                    // Y is negated because positions are measured downward from a top anchor
                    // (default anchor 0,1).
                    itemRT.anchoredPosition = new Vector2(GetPosXFromCol(col), -GetPosYFromRow(row));
                    itemRT.sizeDelta = _cellSize;
                    ConfigureItem(itemRT.gameObject, (row * _numCols + col));                    
                    _itemsList.Add(itemRT);
                     
                    if (cascade)
                        yield return null;
                }
            }
            ConfigureContentSize();
            if (OnItemsInstantiationFinished != null)
                OnItemsInstantiationFinished();
            if (cascade)
                yield return null;
            else
                yield break;
        }

        private void ConfigureContentSize()
        {
            _contentRectTransform.sizeDelta = new Vector2(_contentRectTransform.sizeDelta.x, GetContentMaxHeight());
        }

        #endregion


        #region Event Handling

        /// <summary>
        /// Handles only rows that entered the window. outOfBounds is true when row i was already in
        /// the previous window, so those rows keep their content. Rows at or past _maxRows are
        /// skipped. Example: with 6 pool rows, moving from first row 0 to 2 refills logical rows 6
        /// and 7 into pool rows 0 and 1.
        /// </summary>
        private void OnScrollRectValueChanged(Vector2 position)
        {
            int current = GetRowFromPosY(_contentRectTransform.anchoredPosition.y);

            if (current != _currentFirstVisibleRow)
            {
                for (int i = current; i < current + _numRows; i++)
                {
                    for (int j = 0; j < _numCols; j++)
                    {
                        bool outOfBounds = i >= _currentFirstVisibleRow && i < _currentFirstVisibleRow + _numRows;
                        if (i < _maxRows && !outOfBounds && i % _numRows * _numCols + j < _itemsList.Count)
                        { 
                            RectTransform itemRT = _itemsList[i % _numRows * _numCols + j];
                            itemRT.anchoredPosition = new Vector2(itemRT.anchoredPosition.x, -GetPosYFromRow(i));
                            ConfigureItem(itemRT.gameObject, (i * _numCols + j));
                        } 
                    }                    
                }
                _currentFirstVisibleRow = current;
            }
        }

        /// <summary>
        /// Re-runs the configurer for every pooled item at its current logical index without moving
        /// anything.
        /// </summary>
        private void ConfigureVisibleItems()
        {
            for (int i = _currentFirstVisibleRow; i < _currentFirstVisibleRow + _numRows; ++i)
            {
                for (int j = 0; j < _numCols; ++j)
                {
                    int index = (i % _numRows) * _numCols + j;
                    if (index < _itemsList.Count)
                    {
                        RectTransform item = _itemsList[index];
                        int visibleIndex = i * _numCols + j;
                        ConfigureItem(item.gameObject, visibleIndex);
                    }
                }
            }
        }

        /// <summary>
        /// The first-time flag is read before the index is marked, so the configurer sees true
        /// exactly once per index until the flags are reset. Indices past the flag list are
        /// configured but never reported as first-time.
        /// </summary>
        private void ConfigureItem(GameObject item, int index)
        {
            if (_itemConfigurer != null)
            {
                _itemConfigurer(item, index, IsFirstTimeShowingItem(index));

                if (index < _itemShownAlready.Count)
                {
                    _itemShownAlready[index] = true;
                }
            }
        }

        private bool IsFirstTimeShowingItem(int index)
        {
            return index < _itemShownAlready.Count && !_itemShownAlready[index];
        }

        #endregion


        #region Cálculos

        /// <summary>
        /// Inverse of GetPosYFromRow without pivot. With a top margin of 10, cell height 100 and
        /// spacing 20, posY 250 becomes 240. It is more than 100, so the result is (140/120)+1 = 2.
        /// Anything up to the first cell's height maps to row 0.
        /// </summary>
        private int GetRowFromPosY(float posY)
        {
            posY -= _topMargin;

            float cellHeightTotal = _cellSize.y + _cellSpacing.y;
            if (posY <= _cellSize.y)
            {
                return 0;
            } else
            {
                posY -= _cellSize.y;
                return (int)(posY / cellHeightTotal) + 1;
            }
        }

        private float GetPosXFromCol(int col, bool considerPivot = true)
        {
            float leftMargin = 0;
            if (_centerItems)
            {
                Vector2 scrollSize = _scrollRectTransform.rect.size;
                // Centers the grid: half the viewport width minus half the grid width. A 400 px
                // width with 3 columns of 120 px and 10 px spacing (grid 380) gives 10.
                leftMargin = scrollSize.x / 2f - (_numCols * _cellSize.x + (_numCols - 1) * _cellSpacing.x) / 2f;
            }
            // Anchored positions refer to the item's pivot, so its offset is added. A 0.5 pivot on
            // a 120 px cell adds 60, and column 1 then lands at 10+60+120+10 = 200.
            float pivotCorrection = considerPivot ? _cellSize.x * _itemRectTransform.pivot.x : 0;
            return leftMargin + pivotCorrection + col * _cellSize.x + col * _cellSpacing.x;
        }

        private float GetPosYFromRow(int row, bool considerPivot = true)
        {
            // Uses 1 - pivot.y because rows are measured downward from the top.
            float pivotCorrection = considerPivot ? _cellSize.y * (1 - _itemRectTransform.pivot.y) : 0;
            return _topMargin + row * _cellSize.y + row * _cellSpacing.y + pivotCorrection;
        }

        private float GetContentMaxHeight()
        {
            // Spans every logical row plus the gaps and both margins. Four rows of 100 px with 20
            // px spacing and margins of 10 give 10+400+60+10 = 480.
            return _topMargin + _maxRows * _cellSize.y + (_maxRows - 1) * _cellSpacing.y + _botMargin;
        }

        /// <summary>
        /// When animated it waits one second, then lerps over one second using frame deltaTime and
        /// finishes exactly on the target. The target is the row's top edge without pivot
        /// correction.
        /// </summary>
        private IEnumerator FocusOnRowCoroutine(int row, bool animate)
        {
            if (animate)
                yield return new WaitForSeconds(1);

            float timer = 0;
            float duration = animate ? 1 : 0;

            Vector2 vIni = _contentRectTransform.anchoredPosition;
            Vector2 vEnd = new Vector2(_contentRectTransform.anchoredPosition.x, GetPosYFromRow(row, false));
            
            while (timer < duration)
            {
                float t = timer / duration;
                _contentRectTransform.anchoredPosition = Vector2.Lerp(vIni, vEnd, t);
                timer += Time.deltaTime;
                yield return null;
            }

            _contentRectTransform.anchoredPosition = vEnd;
        }

        private void InitItemsShownAlready(int numItems)
        {
            _itemShownAlready.Clear();
            while (_itemShownAlready.Count < numItems)
            {
                _itemShownAlready.Add(false);
            }
        }

        #endregion
    }
}
