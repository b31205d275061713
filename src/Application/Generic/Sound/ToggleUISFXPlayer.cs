using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Kingdom.Application.Generic.Sound
{
	[RequireComponent(typeof(Toggle))]
	public class ToggleUISFXPlayer : SelectableUISFXPlayer
	{
		[SerializeField] private UnityEvent onToggleOn = new UnityEvent();

		#region Private
		private Toggle Toggle { get { return this.LinkedSelectable as Toggle; } }
		#endregion

		#region Events
		/// <summary>
		/// Override the default OnPointerClick to only call the OnPointerClickUnityEvent if the toggle is switching on.
		/// </summary>
		/// <param name="eventData"></param>
		public override void OnPointerClick(PointerEventData eventData)
		{
			if (LinkedSelectable.IsInteractable())
			{
				// IsOn is in its final state, allow switching off if it's applicable or if it's being switched on.
				if (Toggle.isOn || Toggle.group == null || Toggle.group.allowSwitchOff)
				{
					this.OnPointerClickUnityEvent?.Invoke();
				}
			}
		}

		protected override void Start()
		{
			base.Start();
			// The bool argument is ignored; ToggleValueChanged reads isOn itself.
			this.Toggle.onValueChanged.AddListener((bool val) =>
			{
				this.ToggleValueChanged();
			});
		}
		#endregion

		#region Method

		/// <summary>
		/// Runs on every value change, including changes from code, under the same group rule as a
		/// click.
		/// </summary>
		protected virtual void ToggleValueChanged()
		{
			if (LinkedSelectable.IsInteractable())
			{
				// IsOn is in its final state, allow switching off if it's applicable or if it's being switched on.
				if (Toggle.isOn || Toggle.group == null || Toggle.group.allowSwitchOff)
				{
					this.onToggleOn?.Invoke();
				}
			}
		}
		#endregion
	}
}
