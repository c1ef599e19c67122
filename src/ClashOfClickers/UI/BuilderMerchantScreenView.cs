/*
 * Lays out merchant offer cells in a two-column grid inside a scrolling content rect, and hands
 * its panel, popup and button widgets to a controller through read-only properties. Init must run
 * first: it saves the refresh price text's starting color, stores the click and remove callbacks
 * given to every cell, sets the refresh price and builds the cells. RefreshCells restarts the
 * layout coroutine, which reuses pooled cells or instantiates missing ones, positions them row by
 * row, grows the content height and hides surplus cells. UpdateRefreshPrice colors the price by
 * whether the merchant refresh can be paid.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using ClashOfClickers.Managers;
using TaldeNor.DesignPatterns;
using TaldeNor.UI;
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.UI;

namespace ClashOfClickers.UI
{
	public class BuilderMerchantScreenView : ScreenView 
	{
		[SerializeField]
		private ControlInput _closeButton = null;

		[Header("Merchant Panel - Cells")]
		[SerializeField]
		private CocPanel _merchantPanel = null;
		[SerializeField]
		private RectTransform _merchantContentRectTransform = null;
		[SerializeField]
		private ScrollRect _merchantScrollRect = null;
		[SerializeField]
		private MerchantCellControl _merchantCellPrefab = null;

		[SerializeField]
		private float _merchantCellsSpacing = 20;
		[SerializeField]
		private float _merchantCellsTopMargin = 40;
		[SerializeField]
		private float _merchantCellsBottomMargin = 40;

		/// <summary>
		/// Pool of cells reused across refreshes. Entries are only added or replaced, never
		/// removed, so surplus cells are deactivated instead. An entry may be null and is then
		/// refilled.
		/// </summary>
		private List<MerchantCellControl> _merchantCells = new List<MerchantCellControl>();

		/// <summary>
		/// Passed to each cell in Configure. They stay null until Init runs.
		/// </summary>
		private Action<int> _onCellClickAction;
		private Action<int> _onCellRemoveAction;

		/// <summary>
		/// Kept so that RefreshCells can stop a running layout before starting another. Otherwise
		/// two coroutines would move the same cells and share _cellsY.
		/// </summary>
		private Coroutine _instantiateMerchantCellsCoroutine;
		/// <summary>
		/// Vertical cursor that runs downward from the content top as negative values. Its negation
		/// becomes the content height.
		/// </summary>
		private float _cellsY;

		[Header("Merchant Panel - New Offers Timer & Refresh")]
		[SerializeField]
		private GameObject _merchantNewOffersObject = null;
		[SerializeField]
		private UnityEngine.UI.Text _merchantNewOffersTimerText = null;
		[SerializeField]
		private ControlInput _merchantRefreshControlInput = null;
		[SerializeField]
		private Text _merchantRefreshPriceText = null;
		/// <summary>
		/// Read from the text in Init, so UpdateRefreshPrice can switch back to it after showing
		/// the locked color.
		/// </summary>
		private Color _merchantRefreshPriceDefaultColor;
		[SerializeField]
		private Color _merchantRefreshPriceLockedColor;

		[Header("Refresh Offers Popup")]
		[SerializeField]
		private CocPopup _refreshPopup = null;
		[SerializeField]
		private Text _refreshPrice = null;
		[SerializeField]
		private ControlInput _refreshAcceptControlInput = null;
		[SerializeField]
		private ControlInput _refreshCloseControlInput = null;

		[Header("Ad Double Panel")]
		[SerializeField]
		private CocPopup _adDoublePopup = null;
		[SerializeField]
		private Text _adDoubleTitleText = null;
		[SerializeField]
		private RectTransform _adClaimIconRectTransform = null;
		[SerializeField]
		private Text _adClaimReward = null;
		[SerializeField]
		private ControlInput _adClaimControlInput = null;
		[SerializeField]
		private RectTransform _adDoubleIconRectTransform = null;
		[SerializeField]
		private Text _adDoubleReward = null;
		[SerializeField]
		private ControlInput _adDoubleControlInput = null;
		[SerializeField]
		private GameObject _adDoubleGameObject = null;

		public CocPanel MerchantPanel
		{
			get { return _merchantPanel; }
		}

		public ControlInput CloseButton
		{
			get { return _closeButton; }
		}

		public GameObject MerchantNewOffersTimerGameObject
		{
			get { return _merchantNewOffersObject; }
		}

		public Text MerchantNewOffersTimer
		{
			get { return _merchantNewOffersTimerText; }
		}

		public ControlInput MerchantRefreshControlInput
		{
			get { return _merchantRefreshControlInput; }
			set { _merchantRefreshControlInput = value; }
		}

		/// <summary>
		/// Callers cannot change the pool through this wrapper, but they do see later additions to
		/// it.
		/// </summary>
		public IList<MerchantCellControl> MerchantCells
		{
			get { return _merchantCells.AsReadOnly(); }
		}

		public CocPopup RefreshPopup
		{
			get { return _refreshPopup; }
		}

		public Text RefreshPrice
		{
			get { return _refreshPrice; }
		}

		public ControlInput RefreshAcceptControlInput
		{
			get { return _refreshAcceptControlInput; }
		}

		public ControlInput RefreshCloseControlInput
		{
			get { return _refreshCloseControlInput; }
		}

		public CocPopup AdDoublePopup
		{
			get { return _adDoublePopup; }
		}

		public Text AdDoubleTitleText
		{
			get { return _adDoubleTitleText; }
		}

		public RectTransform AdClaimIconRectTransform
		{
			get { return _adClaimIconRectTransform; }
		}

		public Text AdClaimReward
		{
			get { return _adClaimReward; }
		}

		public ControlInput AdClaimControlInput
		{
			get { return _adClaimControlInput; }
		}

		public RectTransform AdDoubleIconRectTransform
		{
			get { return _adDoubleIconRectTransform; }
		}

		public Text AdDoubleReward
		{
			get { return _adDoubleReward; }
		}

		public ControlInput AdDoubleControlInput
		{
			get { return _adDoubleControlInput; }
		}

		public GameObject AdDoubleGameObject
		{
			get { return _adDoubleGameObject; }
		}

		public void Init(Action<int> OnCellClickAction, Action<int> OnCellRemoveAction)
		{
			// This must come before UpdateRefreshPrice. Otherwise a payable price would be set to
			// an unset, fully transparent Color.
			_merchantRefreshPriceDefaultColor = _merchantRefreshPriceText.color;
			
			_onCellClickAction = OnCellClickAction;
			_onCellRemoveAction = OnCellRemoveAction;

			UpdateRefreshPrice();
			RefreshCells(true);
		}

		public void RefreshCells(bool cascade, bool animateFirstCell = false)
		{
			if (_instantiateMerchantCellsCoroutine != null)
			{
				StopCoroutine(_instantiateMerchantCellsCoroutine);
			}
			// When cascade is true, the new coroutine places one cell per frame.
			_instantiateMerchantCellsCoroutine = StartCoroutine(InstantiateMerchantCellsCoroutine(cascade, animateFirstCell));
		}

		public void UpdateRefreshPrice()
		{
			_merchantRefreshPriceText.text = OfferingManager.Instance.OfferingMerchant.GetRefreshOffersPrice().ToPrettyString(2);
			if (OfferingManager.Instance.OfferingMerchant.CanPayRefreshOffers())
			{
				_merchantRefreshPriceText.color = _merchantRefreshPriceDefaultColor;
			}
			else
			{
				_merchantRefreshPriceText.color = _merchantRefreshPriceLockedColor;
			}
		}

		private IEnumerator InstantiateMerchantCellsCoroutine(bool cascade, bool animateFirstCell = false)
		{
			// The same index i is used for both the user's pending offerings and GetPendingOffer.
			// Both sources must therefore hold at least numCells entries.
			int numCells = UserManager.Instance.PendingMerchantOfferings.Count;

			_cellsY = 0;
			_cellsY -= _merchantCellsTopMargin;

			for (int i = 0; i < numCells; i++)
			{
				MerchantCellControl merchantCell;

				// A null entry, such as a destroyed cell, is replaced in place by a new cell. Past
				// the list end, a new cell is appended.
				if (i < _merchantCells.Count && _merchantCells[i] != null)
				{
					merchantCell = _merchantCells[i];
					merchantCell.gameObject.SetActive(true);
				}
				else
				{
					merchantCell = Instantiate(_merchantCellPrefab);
					if (i < _merchantCells.Count)
					{
						_merchantCells[i] = merchantCell;
					}
					else
					{
						_merchantCells.Add(merchantCell);
					}
				}

				merchantCell.Configure(i, OfferingManager.Instance.OfferingMerchant.GetPendingOffer(i), UserManager.Instance.PendingMerchantOfferings[i], _onCellClickAction, _onCellRemoveAction, _merchantScrollRect);
				merchantCell.Transform.SetParent(_merchantContentRectTransform, false);
				
				Vector2 cellSize = merchantCell.Transform.sizeDelta;
				
				// An even index starts a new row, so the cursor drops by the cell height first,
				// and the odd cell after it shares that row. With a top margin of 40, 200-tall
				// cells and spacing of 20, cell 0 moves the cursor to -240 and is centered at
				// -140. Cell 1 is also centered at -140, and cell 2 moves the cursor to -460.
				if (i % 2 == 0)
				{
					_cellsY -= cellSize.y;
				}
				
				if (i == 0)
				{
					if (animateFirstCell)
					{
						// Only the first cell plays its animation, and only when the caller asks
						// for it.
						merchantCell.Animator.Play(null, null, true);
					}
				}
				
				// Odd cells sit right of center and even cells sit left, each offset by half the
				// width plus half the spacing. This leaves a gap of exactly the spacing between
				// columns. With width 300 and spacing 20, the offsets are ±160.
				merchantCell.Transform.anchoredPosition = new Vector2((i % 2 == 1 ? 1 : -1) * (cellSize.x / 2f + _merchantCellsSpacing / 2f), _cellsY + cellSize.y / 2f);
				
				// Spacing is added only after a finished row that is not the last one, so no gap
				// comes before the bottom margin.
				if (i % 2 == 1 && i < numCells - 1)
				{
					_cellsY -= _merchantCellsSpacing;
				}
				
				// The height is updated on every cell so that, during a cascade, the scroll range
				// grows as cells appear.
				_merchantContentRectTransform.sizeDelta = new Vector2(_merchantContentRectTransform.sizeDelta.x, -_cellsY);
				if (cascade)
				{
					// Without cascade, the whole layout finishes in one frame.
					yield return null;
				}
			}
			
			// For three cells in the example above, the cursor goes from -460 to -500, giving a
			// content height of 500.
			_cellsY -= _merchantCellsBottomMargin;
			_merchantContentRectTransform.sizeDelta = new Vector2(_merchantContentRectTransform.sizeDelta.x, -_cellsY);

			// Pooled cells past the current offer count are hidden and kept for reuse.
			for (int c = numCells; c < _merchantCells.Count; c++)
			{
				if (_merchantCells[c] != null)
				{
					_merchantCells[c].gameObject.SetActive(false);
				}
			}

			yield return null;
		}
	}
}
