/*
 * Switches the PlayerInput component between named action maps and builds bracketed, localized
 * labels for an action's bindings. On Awake it selects the Menu or Game map, depending on whether
 * the main menu is active. It then follows the developer console: opening the console selects
 * Debug, and closing it returns to Menu or Game. Maps are matched by the enum value's text, so
 * each Maps member used here must match an action map name.
 */
using System.Text;
using TPLib;
using TPLib.Debugging;
using TPLib.Localization;
using Kingdom.Application.Generic.Tooltip.GenericTooltipSystem.Extensions;
using UnityEngine;
using UnityEngine.InputSystem;

namespace Kingdom.Application.Input
{
    public class InputMapManager : Framework.Manager<InputMapManager>
    {
		#region Constants.

		public static class Constants
		{
			public const string InputNamePrefix = "Input_Name_";
		}

		#endregion



		#region Fields.

		[SerializeField]
		private PlayerInput playerInput;

		#endregion

		#region Methods.

		/// <summary>
		/// Returns the localized string of the key associated to the given key.
		/// </summary>
		/// <param name="inputActionReference">The key to check.</param>
		/// <returns><see cref="string"/> - The associated string.</returns>
		public static string GetLocalizedDisplayString(InputActionReference inputActionReference)
		{
			StringBuilder builder = new StringBuilder();
			foreach (InputBinding binding in inputActionReference.action.bindings)
			{
				// A separator is added only once the builder holds text, so a leading binding with
				// an empty display string gets no comma.
				if (!string.IsNullOrEmpty(builder.ToString()))
				{
					builder.Append(",");
					builder.Append(' ');
				}

				// A localization entry named with the input prefix plus the display string takes
				// precedence over the raw display text.
				if (Localizer.Exists("Input_Name_" + binding.ToDisplayString()))
				{
					builder.AppendLocalised(Constants.InputNamePrefix + binding.ToDisplayString());
				}
				else
				{
					// Otherwise the display string is formatted against the first keyboard
					// control, or against none if no keyboard is found, and the control list is
					// disposed afterwards.
					var controls = InputSystem.FindControls($"<Keyboard>");
					builder.Append(binding.ToDisplayString(control: controls.Count > 0 ? controls[0] : null));
					controls.Dispose();
				}
			}
			// Example: bindings shown as W and Up Arrow give "[W, Up Arrow]", and an action with
			// no bindings gives "[]".
			return builder.Insert(0, '[').Append(']').ToString();
		}

        public enum Maps
        {
			None = -1,
            Game,
			Menu,
			Debug,
			Splash,
			Gallery,
			Credits
		}

		public void ChangeActionMap(Maps newMap)
		{
			// None and the map that is already current are ignored, so repeated calls neither log
			// nor switch.
			if (newMap == Maps.None || TPSingleton<InputMapManager>.Instance.playerInput.currentActionMap.name == newMap.ToString())
				return;

			Log($"Change the input map from " +
			$"{TPSingleton<InputMapManager>.Instance.playerInput.currentActionMap.name} to " +
			$"{newMap}.", level: TPLib.Log.CLogLevel.Critical);
			TPSingleton<InputMapManager>.Instance.playerInput.SwitchCurrentActionMap(newMap.ToString());
		}

		protected override void Awake()
		{
			base.Awake();
			if (!_IsValid)
			{
				return;
			}

			Log($"Input map on Awake: " +
				$"{TPSingleton<InputMapManager>.Instance.playerInput.currentActionMap.name}.", level: TPLib.Log.CLogLevel.Critical); ;
			ChangeActionMap(TPSingleton<Generic.SceneLoader>.Instance.IsMainMenuActive() ? Maps.Menu : Maps.Game);
			DebugManager.DevConsoleDisplayed += EnableDebugMap;
		}

		public void EnableDebugMap(bool isConsoleOpened)
		{
			TPSingleton<InputMapManager>.Instance.ChangeActionMap(isConsoleOpened ? Maps.Debug : TPSingleton<Generic.SceneLoader>.Instance.IsMainMenuActive() ? Maps.Menu : Maps.Game);
		}
        #endregion
    }
}
