/*
 * Base for a panel where a SelectIndexDisplay picks one of a subclass-defined number of items,
 * with tooltips for the current, previous and next items. In Start, the subclass supplies the item
 * count and starting index. The panel then subscribes to index changes and initializes the
 * display, so the first selection already triggers Refresh. Every later change reruns RefreshText
 * and RefreshTooltips.
 */
using Kingdom.Application.Localisation;

using TMPro;

using TPLib.Localization;
using TPLib.UI.Tooltips;
using TPLib.UI.Tooltips.TooltipClassInterface;

using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Kingdom.Application.Generic.SelectIndexPanel
{
	public abstract class SelectIndexPanel : DynamicLocalizedMonoBehaviour
	{
		[ SerializeField ] private SelectIndexDisplay choiceIndexDisplay 		    = null;
		[ SerializeField ] private TextMeshProUGUI selectedItemText 			    = null;
		[ SerializeField ] private TPGenericTooltipDisplayer leftArrowTooltipDisplayer 	= null;
		[ SerializeField ] private TPGenericTooltipDisplayer currentItemTextTooltipDisplayer = null;
		[ SerializeField ] private TPGenericTooltipDisplayer rightArrowTooltipDisplayer 	= null;
		[ SerializeField ] private TPGenericTooltipDisplayer[ ] dotsTooltipDisplayer    = null;

		public int AvailableItemsNb {get; private set;}					= 0;
		public int CurrentItemIndex
		{
			get { return choiceIndexDisplay.CurrentIndex; }
		}

		public TextMeshProUGUI SelectedItemText
		{
			get { return selectedItemText; }
		}

		public int StartingItemIndex {get; private set;}					= 0;

		public void ChangeSelectedItemIndex( int newIndex )
		{
			// Indices at or above AvailableItemsNb are ignored; the display's ChangeCurrentIndex
			// does no range check of its own.
			if( newIndex < AvailableItemsNb )
			{
				choiceIndexDisplay.ChangeCurrentIndex( newIndex );
			}
		}

		protected abstract ITooltipClient GetItemTooltipClient( int itemIndex );

		protected void Init()
		{
			AvailableItemsNb = InitAvailableItemsNb();
			StartingItemIndex = InitStartingItemIndex();
		}

		protected virtual void Refresh()
		{
			RefreshText();
			RefreshTooltips();
		}

		protected virtual void RefreshTooltips()
		{
			int currentIndex = choiceIndexDisplay.CurrentIndex;
			// The current-item tooltip is skipped while nothing is selected (-1) or the index is
			// past the item count.
			if( currentItemTextTooltipDisplayer != null && currentIndex != -1 && choiceIndexDisplay.CurrentIndex < AvailableItemsNb )
			{
				currentItemTextTooltipDisplayer.SetTooltipClient( GetItemTooltipClient( currentIndex ), false );
			}

			if( leftArrowTooltipDisplayer != null )
			{
				if( currentIndex - 1 >= 0 )
				{
					// The left arrow's tooltip describes the item it would move to; the second
					// argument is whether that arrow is hovered now, which
					// SelectIndexPanelArrowHover reports only for an interactable arrow.
					leftArrowTooltipDisplayer.SetTooltipClient( GetItemTooltipClient( currentIndex - 1 ), choiceIndexDisplay.PreviousArrowButtonHover.IsHovered );
				}
				else
				{
					leftArrowTooltipDisplayer.SetTooltipClient( null, choiceIndexDisplay.PreviousArrowButtonHover.IsHovered );
				}
			}

			if( rightArrowTooltipDisplayer != null )
			{
				if( currentIndex + 1 < AvailableItemsNb)
				{
					rightArrowTooltipDisplayer.SetTooltipClient( GetItemTooltipClient( currentIndex + 1 ), choiceIndexDisplay.NextArrowButtonHover.IsHovered );
				}
				else
				{
					rightArrowTooltipDisplayer.SetTooltipClient( null, choiceIndexDisplay.NextArrowButtonHover.IsHovered );
				}
			}
		}

		protected abstract int InitAvailableItemsNb();
		protected abstract int InitStartingItemIndex();

		protected override void RefreshText()
		{}

		protected virtual void CheckChoiceIndexChanged( int newIndex )
		{
			Refresh();
		}

		protected override void OnDestroy()
		{
			base.OnDestroy();
			choiceIndexDisplay.OnSelectedIndexChanged -= CheckChoiceIndexChanged;
		}

		protected virtual void Start()
		{
			Init();
			// Subscribing before choiceIndexDisplay.Init lets the first index change from -1 reach
			// CheckChoiceIndexChanged and run Refresh.
			choiceIndexDisplay.OnSelectedIndexChanged += CheckChoiceIndexChanged;
			// The display's MaxIndex is inclusive, hence the count minus one: 4 items give
			// MaxIndex 3, and 0 items give -1, which hides every dot.
			choiceIndexDisplay.Init( AvailableItemsNb - 1, StartingItemIndex );

			if( AvailableItemsNb > 0 && dotsTooltipDisplayer != null && dotsTooltipDisplayer.Length > 0 )
			{
				for( int i = 0; i < dotsTooltipDisplayer.Length; ++i )
				{
					// Dot tooltips are set only once, here; dots beyond the item count get none.
					if( i < AvailableItemsNb )
					{
						dotsTooltipDisplayer[ i ].SetTooltipClient( GetItemTooltipClient( i ), true);
					}
				}
			}
		}
	}
}
