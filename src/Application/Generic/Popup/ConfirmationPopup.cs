/*
 * Shows a localized confirm-or-cancel dialog whose layout and wording are set from outside before
 * it is displayed. Callers store localization keys with ChangeLocaKeys, optional format arguments
 * with ChangeDescriptionParams and a ConfirmationPopupSettings with ChangeSettings. Refresh then
 * turns the settings into visible parts and the keys into text. A button click first reports the
 * toggle state, then closes the popup, then raises OnConfirm or OnCancel. Text is also rebuilt
 * whenever the Localizer raises onLocalize, from Awake until OnDestroy.
 */
using System;
using System.Collections.Generic;

using Sirenix.OdinInspector;
using Sirenix.Utilities;

using TMPro;

using TPLib.Localization;
using TPLib.Localization.Fonts;
using TPLib.UI.Tooltips;

using UnityEngine;
using UnityEngine.UI;

namespace Kingdom.Application.Generic.Popup
{
	public class ConfirmationPopup : global::Kingdom.Application.Generic.Popup.Popup
	{
		public static class Constants
		{
			/// <summary>
			/// A TitleIconId value; the icon only shows if dicoTitleIcons holds this key.
			/// </summary>
			public const string TitleIconTutorial 			= "Tutorial";
		}
		
		[ SerializeField] private TextMeshProUGUI titleText						= null;
		[ SerializeField] private TextMeshProUGUI descriptionText				= null;
		[ SerializeField] private TextMeshProUGUI confirmText					= null;		
		[ SerializeField] private TextMeshProUGUI cancelText					= null;
		[ SerializeField] private TextMeshProUGUI toggleText					= null;
		[ SerializeField] private Toggle toggle									= null;
		
		[ Space( 7 ), SerializeField] 		 		    private Image titleIconImg  = null;
		/// <summary>
		/// Maps a TitleIconId to its sprite; an id with no entry hides the title icon.
		/// </summary>
		[ SerializeField] private Dictionary< string, Sprite > dicoTitleIcons = null;
		
		[ Space( 7 ), SerializeField] private GameObject warningSpacePart		= null;
		[ SerializeField] private GameObject warningTitlePart					= null;
		[ SerializeField] private GameObject togglePart							= null;
		[ SerializeField] private GameObject cancelButtonPart					= null;
					 
		[ SerializeField] private SimpleFontLocalizedParent simpleFontLocalizedParent = null;
		
		/// <summary>
		/// Events start with empty handlers so they can be invoked without null checks; ResetPopup
		/// puts these empty handlers back.
		/// </summary>
		public event Action OnCancel											= () => {};
		public event Action OnConfirm											= () => {};
		public event Action OnToggleNotSelected									= () => {};
		public event Action OnToggleSelected 									= () => {};

		/// <summary>
		/// Defaults until ChangeSettings is called: cancel button shown, no toggle, no icon and no
		/// warning.
		/// </summary>
		private ConfirmationPopupSettings settings								= new ConfirmationPopupSettings();

		/// <summary>
		/// Format arguments for the description; when null or empty, the description key is looked
		/// up without formatting.
		/// </summary>
		private object[] descriptionParams										= null;
		private string cancelKey												= null;
		private string confirmKey												= null;
		private string descriptionKey											= null;
		private string titleKey													= null;
		private string toggleKey												= null;
		
		public void ChangeDescriptionParams( params object[] newDescriptionParams )
		{
			descriptionParams = newDescriptionParams;
		}

		/// <summary>
		/// Only stores the keys; nothing changes on screen until RefreshText runs through Refresh
		/// or a localization change. A null confirm or cancel key falls back to a default text.
		/// </summary>
		public void ChangeLocaKeys( string newTitleKey, string newDescriptionKey, string newConfirmKey = null, string newCancelKey = null, string newToggleKey = null )
		{
			descriptionKey = newDescriptionKey;
			titleKey = newTitleKey;
			cancelKey = newCancelKey;
			confirmKey = newConfirmKey;
			toggleKey = newToggleKey;
		}

		/// <summary>
		/// The toggle's starting value is applied right away, but the shown and hidden parts only
		/// follow the new settings on the next Refresh.
		/// </summary>
		public void ChangeSettings( ConfirmationPopupSettings newSettings )
		{
			settings = newSettings;
			InitDisplayedParts();
		}
		
		public void OnCancelClick()
		{
			// When TriggerToggleOnCancel is false, cancelling reports no toggle state, so neither
			// toggle event fires.
			if( settings.HasToggle && settings.TriggerToggleOnCancel )
			{
				TriggerToggle();
			}
			
			Close();
			OnCancel();
		}
		
		public void OnConfirmClick()
		{
			// Confirming reports the toggle state whenever a toggle is used, before closing and
			// before OnConfirm, so toggle listeners run first.
			if( settings.HasToggle )
			{
				TriggerToggle();
			}
			
			Close();
			OnConfirm();
		}
		
		public override void Open()
		{
			base.Open();
			
			simpleFontLocalizedParent?.RefreshChildren();
		}

		public override void Refresh()
		{
			// Parts are set before text; RefreshText reads the same HasCancelButton and HasToggle
			// flags and writes those labels only when the parts are shown.
			RefreshDisplayedParts();
			RefreshText();
		}

		/// <summary>
		/// Clears the confirm, title and description keys and the format arguments, and drops every
		/// event subscriber; the cancel and toggle keys and the settings stay as they were.
		/// </summary>
		public void ResetPopup()
		{
			confirmKey = null;
			descriptionKey = null;
			titleKey = null;
			descriptionParams = null;
			OnConfirm = () => {};
			OnCancel = () => {};
			OnToggleNotSelected = () => {};
			OnToggleSelected = () => {};
		}
		
		/// <summary>
		/// These empty overrides replace the base implementations, so nothing is added or removed
		/// here.
		/// </summary>
		public override void AddCloseEvent() { }
		
		public override void RemoveCloseEvent() { }
		
		protected override void OnDestroy()
		{
			base.OnDestroy();
			// Pairs with the subscription in Awake so a destroyed popup is taken off the Localizer
			// event.
			Localizer.onLocalize -= RefreshText;
		}

		/// <summary>
		/// Reads the toggle's isOn at click time and raises one of the two toggle events; with no
		/// toggle assigned, neither fires.
		/// </summary>
		protected void TriggerToggle()
		{
			if( toggle != null )
			{
				if( toggle.isOn )
				{
					OnToggleSelected();
				}
				else
				{
					OnToggleNotSelected();
				}
			}
		}
		
		private void Awake()
		{
			Localizer.onLocalize += RefreshText;
		}

		private void InitDisplayedParts()
		{
			if( settings.HasToggle )
			{
				// SetIsOnWithoutNotify sets the starting value without firing the toggle's
				// onValueChanged listeners.
				toggle.SetIsOnWithoutNotify( settings.ToggleStartingValue );
			}
		}

		private void RefreshDisplayedParts()
		{
			bool hasWarning			= settings.HasWarning;
			warningSpacePart.SetActive( hasWarning );
			warningTitlePart.SetActive( hasWarning );

			titleIconImg.enabled	= settings.HasTitleIcon;
			if( settings.HasTitleIcon )
			{
				// Example: HasTitleIcon is true and TitleIconId is "Tutorial", but dicoTitleIcons
				// has no such key, so the image is left disabled.
				if( dicoTitleIcons.TryGetValue( settings.TitleIconId, out var icon ) )
				{
					titleIconImg.sprite = icon;
				} 
				else
				{
					titleIconImg.enabled = false;
				}
			}
			
			togglePart.SetActive( settings.HasToggle );
			cancelButtonPart.SetActive( settings.HasCancelButton );
		}

		private void RefreshText()
		{
			titleText.text = Localizer.Get( titleKey );
			if( descriptionParams.IsNullOrEmpty() )
			{
				descriptionText.text = Localizer.Get( descriptionKey );
			}
			else
			{
				descriptionText.text = Localizer.Format( descriptionKey, descriptionParams );
			}
			// A null confirmKey falls back to the default confirm text key; the cancel label below
			// does the same.
			confirmText.text = confirmKey != null ? Localizer.Get( confirmKey ) : Localizer.Get( "ConfirmationPopup_DefaultConfirm" );

			if( settings.HasCancelButton )
			{
				cancelText.text = cancelKey != null ? Localizer.Get( cancelKey ) : Localizer.Get( "ConfirmationPopup_Cancel" );
			}
			
			if( settings.HasToggle )
			{
				toggleText.text = Localizer.Get( toggleKey );
			}
		}
	}
}
