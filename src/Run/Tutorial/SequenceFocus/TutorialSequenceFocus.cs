/*
 * Tracks whether a tutorial's focus target is currently focused. Init resets the extra condition
 * to true, asks the subclass for the IFocusable, resubscribes to its focus changes and computes
 * the starting state without raising events. After that, each notification recomputes "target
 * focused and extra condition met" and raises both events only when the value flips.
 */
using Framework.Display;
using System;

namespace Kingdom.Run.Tutorial.SequenceFocus
{
	public abstract class TutorialSequenceFocus
	{
		public event Action<bool> OnDetailedFocusChanged = delegate { };
		public event Action OnFocusChanged = delegate { };

		public abstract string FocusInfoText { get; }

		public bool AdditionalConditionFulfilled { get; protected set; }

		public bool CurrentlyFocused { get; protected set; }

		public IFocusable Focusable { get; protected set; }

		protected abstract void InitFocusable();

		public virtual void Init()
		{
			// This is set before InitFocusable, so a subclass can set it to false there, as the
			// villager popup focus does.
			this.AdditionalConditionFulfilled = true;

			if (this.OnDetailedFocusChanged == null)
			{
				this.OnDetailedFocusChanged = delegate { };
			}
			if (this.OnFocusChanged == null)
			{
				this.OnFocusChanged = delegate { };
			}

			// Cleared first, so when the subclass finds no target nothing is subscribed and
			// CurrentlyFocused keeps its previous value.
			this.Focusable = null;
			this.InitFocusable();

			if (this.Focusable != null)
			{
				// Unsubscribing before subscribing keeps a single handler on the same target
				// across repeated Init calls.
				this.UnSubscribeEvents();
				this.SubscribeEvents();
				this.CurrentlyFocused = this.ComputeIsFocused();
			}
		}

		public virtual void SubscribeEvents()
		{
			if (this.Focusable != null)
			{
				this.Focusable.OnFocusChanged += this.CheckFocusChanged;
			}
		}
		public virtual void UnSubscribeEvents()
		{
			if (this.Focusable != null)
			{
				this.Focusable.OnFocusChanged -= this.CheckFocusChanged;
			}
		}

		protected virtual void CheckFocusChanged()
		{
			bool isFocused = this.ComputeIsFocused();
			// Example: focused is true and the extra condition turns false, so the result becomes
			// false and both events fire once; a second identical check fires nothing.
			if (this.CurrentlyFocused != isFocused)
			{
				this.CurrentlyFocused = isFocused;
				this.OnDetailedFocusChanged(this.CurrentlyFocused);
				this.OnFocusChanged();
			}
		}

		/// <summary>
		/// Callers reach this only after a non-null Focusable has been subscribed, since Focusable
		/// is read without a null check.
		/// </summary>
		protected virtual bool ComputeIsFocused()
		{
			return this.Focusable.IsFocused && this.AdditionalConditionFulfilled;
		}

		/// <summary>
		/// Raises both events with the given value without changing CurrentlyFocused.
		/// </summary>
		protected void TriggerFocusChanged(bool isFocused)
		{
			this.OnDetailedFocusChanged(isFocused);
			this.OnFocusChanged();
		}
	}
}
