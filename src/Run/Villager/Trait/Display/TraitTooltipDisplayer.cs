using System;
using Kingdom.Run.Villager.Trait;
using TPLib;
using TPLib.UI;
using UnityEngine;

namespace Kingdom.Run.Villager.Trait.Display
{
	/// <summary>
	/// Displayer for Trait tooltip
	/// </summary>
	public class TraitTooltipDisplayer : TooltipBaseDisplayer
	{
		#region Fields
        
		/// <summary>
		/// Direction display
		/// </summary>
		[SerializeField]
		private Direction displayDirection;
		
		/// <summary>
		/// Reference to TraitTooltip
		/// </summary>
		private TraitTooltip traitTooltip;
		
		#endregion

		#region Properties
        
		/// <summary>
		/// Accesor to Trait
		/// </summary>
		public Trait Trait
		{
			get;
			private set;
		}
        
		/// <summary>
		/// Accesor to type
		/// </summary>
		protected override Type TooltipType => typeof(TraitTooltip);
		
		#endregion
		#region Methods

		/// <summary>
		/// Content setter
		/// </summary>
		/// <param name="newTrait"></param>
		public void ChangeTrait(Trait newTrait)
		{
			if (Trait == newTrait) return;

			// Detects whether the open tooltip is currently showing the old trait, matched by Id,
			// before Trait is replaced.
			var wasDisplayed =   traitTooltip != null    && 
			                     traitTooltip.Displayed  &&
			                     Trait            != null            && 
			                     traitTooltip.LinkedTrait != null    && 
			                     traitTooltip.LinkedTrait.Id == Trait.Id;

			Trait = newTrait;
			if (wasDisplayed)
			{
				// Pushes the new trait into the already-open tooltip so it updates in place
				// instead of closing.
				SetTooltipContent(traitTooltip);
				traitTooltip.Display();
			}
		}
        
		/// <summary>
		/// Determine if the tooltip can be displayed
		/// </summary>
		/// <returns></returns>
		protected override bool CanDisplayTooltip() => Trait != null;
        
		/// <summary>
		/// Setter of TooltipContent
		/// </summary>
		/// <param name="tooltip"></param>
		protected override void SetTooltipContent(TooltipBase tooltip)
		{
			base.SetTooltipContent(tooltip);

			// Assumes the tooltip is a TraitTooltip, which TooltipType ensures; the as-cast would
			// otherwise give null.
			traitTooltip = tooltip as TraitTooltip;
			traitTooltip.DirectedFollowElement?.ChangeDirection(displayDirection);
			
			// The direction is set before the content so the refresh triggered by SetContent
			// places the tooltip correctly.
			traitTooltip.SetContent(Trait);
		}
		
		#endregion
	}

}
