/*
 * Moves this object's Canvas above whichever watched popup or event popup should sit beneath it,
 * and restores its own sorting otherwise. Awake records the canvas's default override flag and
 * order. It also subscribes RefreshPosition to each target popup's open and finished-closing
 * events and to EventOwner's force-populate change, and OnDestroy removes those handlers.
 * RefreshPosition recomputes the order from the current popup state on every call.
 */
using System;
using System.Collections.Generic;
using Kingdom.Application.Generic;
using Kingdom.Application.Generic.Popup;
using Kingdom.Run.Town;
using TPLib;
using TPLib.Log;
using UnityEngine;

namespace Kingdom.Run.TownEvent.EventPopup
{
  [RequireComponent(typeof(Canvas))]
  public class PopupCanvasSortingChanger : MonoBehaviour
  {
    /// <summary>
    /// Offset added to the order of the canvas this one is placed above; a popup at 10 with an
    /// offset of 2 gives 12.
    /// </summary>
    [SerializeField]
    private int relativeOverrideOrder;
    [SerializeField]
    private Popup[] targetPopups;
    private Canvas canvas;
    private int eventPopupOrder;
    private int canvasDefaultOrder;
    private bool canvasDefaultOverride;
    private Dictionary<Popup, Canvas> canvases;
    private Canvas eventCanvas;

    private void Awake()
    {
      this.eventCanvas = TPSingleton<UILinker>.Instance.EventPopup.GetComponent<Canvas>();
      this.canvases = new Dictionary<Popup, Canvas>();
      foreach (Popup popup in this.targetPopups)
      {
        this.canvases.Add(popup, popup.GetComponent<Canvas>());
        popup.OnPopupOpened += new Action(this.RefreshPosition);
        popup.OnPopupFinishClosing += new Action(this.RefreshPosition);
      }
      this.canvas = this.GetComponent<Canvas>();
      this.canvasDefaultOverride = this.canvas.overrideSorting;
      // The default order is read only when override sorting starts on, and it is written back
      // only in that case.
      if (this.canvasDefaultOverride)
        this.canvasDefaultOrder = this.canvas.sortingOrder;
      EventOwner.OnCanForcePopulateChanged += new Action<bool>(this.CheckOnCanForceChanged);
    }

    private void RefreshPosition()
    {
      // Unity's null check also catches a destroyed Canvas.
      if (this.canvas == null)
        return;
      // An open event popup that cannot force populate takes precedence, and the canvas returns to
      // its defaults.
      if (TPSingleton<UILinker>.Instance.EventPopup.IsOpened && !EventOwner.CanForcePopulate)
      {
        this.canvas.overrideSorting = this.canvasDefaultOverride;
        if (!this.canvasDefaultOverride)
          return;
        this.canvas.sortingOrder = this.canvasDefaultOrder;
      }
      else
      {
        // The first open target popup found wins, but only while the event popup is closed.
        foreach (KeyValuePair<Popup, Canvas> canva in this.canvases)
        {
          if (canva.Key.CurrentOpened && !TPSingleton<UILinker>.Instance.EventPopup.IsOpened)
          {
            this.canvas.overrideSorting = true;
            this.canvas.sortingOrder = canva.Value.sortingOrder + this.relativeOverrideOrder;
            return;
          }
        }
        // With the event popup open and force populate allowed, the canvas goes above the event
        // popup's canvas.
        if (TPSingleton<UILinker>.Instance.EventPopup.IsOpened && EventOwner.CanForcePopulate)
        {
          this.canvas.overrideSorting = true;
          this.canvas.sortingOrder = this.eventCanvas.sortingOrder + this.relativeOverrideOrder;
        }
        else
        {
          this.canvas.overrideSorting = this.canvasDefaultOverride;
          if (!this.canvasDefaultOverride)
            return;
          this.canvas.sortingOrder = this.canvasDefaultOrder;
        }
      }
    }

    private void SetForeground() => this.ChangeOrder(true);

    private void SetBackground() => this.ChangeOrder(false);

    /// <summary>
    /// Foreground places the canvas above the top entry of Popup.OpenedPopup; background restores
    /// the defaults.
    /// </summary>
    private void ChangeOrder(bool isNotDefault)
    {
      if (this.canvas == null)
        return;
      this.canvas.overrideSorting = isNotDefault || this.canvasDefaultOverride;
      if (!isNotDefault && !this.canvasDefaultOverride)
        return;
      this.canvas.sortingOrder = isNotDefault ? Popup.OpenedPopup.Peek().GetComponent<Canvas>().sortingOrder + this.relativeOverrideOrder : this.canvasDefaultOrder;
    }

    private void CheckBackground()
    {
      if (!EventOwner.CanForcePopulate)
        return;
      this.ChangeOrder(false);
    }

    private void CheckForefront()
    {
      if (!EventOwner.CanForcePopulate)
        return;
      this.ChangeOrder(true);
    }

    private void CheckOnCanForceChanged(bool canForce) => this.RefreshPosition();

    private void OnDestroy()
    {
      // The handlers are removed using new delegate instances, which match the added ones because
      // delegates compare equal by target and method.
      EventOwner.OnCanForcePopulateChanged -= new Action<bool>(this.CheckOnCanForceChanged);
      foreach (Popup popup in this.targetPopups)
      {
        popup.OnPopupOpened -= new Action(this.RefreshPosition);
        popup.OnPopupFinishClosing -= new Action(this.RefreshPosition);
      }
    }
  }
}
