/*
 * Holds one preset filter layout for the villager filter bar and pushes it to, or pulls it back
 * from, the bar reached through the UILinker singleton. ApplyLayout hands the stored layout over,
 * and RevertLayout asks the bar to restore the layout it had before.
 */
namespace Kingdom.Run.Villager.FilterBar
{
	using System;
	using Filter;
	using Kingdom.Application.Generic;
	using TPLib;
  using UnityEngine;

  [Serializable]
  public class FilterListLayout
  {
    //  ███████╗██╗███████╗██╗     ██████╗ ███████╗
    //  ██╔════╝██║██╔════╝██║     ██╔══██╗██╔════╝
    //  █████╗  ██║█████╗  ██║     ██║  ██║███████╗
    //  ██╔══╝  ██║██╔══╝  ██║     ██║  ██║╚════██║
    //  ██║     ██║███████╗███████╗██████╔╝███████║
    //  ╚═╝     ╚═╝╚══════╝╚══════╝╚═════╝ ╚══════╝

    #region SERIALIZED

    [SerializeField, SerializeReference]
    #pragma warning disable IDE0044
    private FiltersList filtersLayout;

    /// <summary>
    /// When set, RevertLayout returns without touching the bar, so the layout applied last stays in
    /// place.
    /// </summary>
    [SerializeField, Tooltip("If checked this layout will be kept when trying to reset to the previous one.")]
    private bool disableRevertLayout;
    #pragma warning restore IDE0044

    #endregion


    //	███╗   ███╗███████╗████████╗██╗  ██╗ ██████╗ ██████╗ ███████╗
    //	████╗ ████║██╔════╝╚══██╔══╝██║  ██║██╔═══██╗██╔══██╗██╔════╝
    //	██╔████╔██║█████╗     ██║   ███████║██║   ██║██║  ██║███████╗
    //	██║╚██╔╝██║██╔══╝     ██║   ██╔══██║██║   ██║██║  ██║╚════██║
    //	██║ ╚═╝ ██║███████╗   ██║   ██║  ██║╚██████╔╝██████╔╝███████║
    //	╚═╝     ╚═╝╚══════╝   ╚═╝   ╚═╝  ╚═╝ ╚═════╝ ╚═════╝ ╚══════╝

    #region METHODS

    public void ApplyLayout(bool saveCurrentFilters = true)
    {
      // With no filter list assigned, both methods do nothing.
      if (filtersLayout == null)
      {
        return;
      }

      // saveCurrentFilters is passed on unchanged to the bar's CopyFiltersLayout.
      TPSingleton<UILinker>.Instance.VillagerFilterBar.CopyFiltersLayout(filtersLayout, saveCurrentFilters);
    }

    public void RevertLayout()
    {
      if(filtersLayout == null || disableRevertLayout)
      {
        return;
      }

      TPSingleton<UILinker>.Instance.VillagerFilterBar.ResetToPreviousLayout();
    }
    #endregion
  }
}
