/*
 * A console command hides or shows every canvas that has this component. The command flips one
 * shared static flag and raises a static event. Each instance then enables its canvas only while
 * that flag is false.
 */
using System;
using TPLib;
using TPLib.Debugging;
using TPLib.Debugging.Console;
using UnityEngine;

namespace Kingdom.Application.Debug
{
    public class CanvasDebugHider : MonoBehaviour
    {
        [SerializeField] private Canvas canvasToHide = null;

        /// <summary>
        /// It starts with an empty handler, so the command can raise it with no subscribers and no
        /// null check.
        /// </summary>
        public static event Action OnIsCanvasesHiddenChanged = () => { };

        public static bool DebugIsCanvasesHidden { get; private set; } = false;

        protected virtual void OnDestroy()
        {
            // Unsubscribing on destroy keeps the static event from calling RefreshCanvas on a
            // destroyed object.
            OnIsCanvasesHiddenChanged -= RefreshCanvas;
        }

        [DevConsoleCommand("UICanvasShowHide", Options = DevConsoleCommandOptions.DebugModeDependant)]
        public static void DBG_UICanvasShowHide()
        {
            DebugIsCanvasesHidden = !DebugIsCanvasesHidden;
            OnIsCanvasesHiddenChanged();
        }

        protected virtual void RefreshCanvas()
        {
            canvasToHide.enabled = !DebugIsCanvasesHidden;
        }

        protected virtual void Start()
        {
            OnIsCanvasesHiddenChanged += RefreshCanvas;
        }
    }
}
