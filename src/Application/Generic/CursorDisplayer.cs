/*
 * Registers a developer console command that flips the system cursor's visibility each time it
 * runs.
 */
using TPLib.Debugging.Console;
using TPLib;
using UnityEngine;

namespace Kingdom.Application.Generic
{
	public class CursorDisplayer
    {
		#region Methods.

		[DevConsoleCommand("CursorShowHide", Options = DevConsoleCommandOptions.DontRepeat)]
		public static void DBG_HUDShowHide()
		{
			Cursor.visible = !Cursor.visible;
		}
		#endregion
	}
}
