namespace Kingdom.Run.Villager.FilterBar
{
  using System;
  using Framework;
  using Kingdom.Application.Generic;
  using TMPro;
  using TPLib;
  using UnityEngine;

  public class PortraitPlaceholder : MonoBehaviour
  {
    //  ███████╗██╗███████╗██╗     ██████╗ ███████╗
    //  ██╔════╝██║██╔════╝██║     ██╔══██╗██╔════╝
    //  █████╗  ██║█████╗  ██║     ██║  ██║███████╗
    //  ██╔══╝  ██║██╔══╝  ██║     ██║  ██║╚════██║
    //  ██║     ██║███████╗███████╗██████╔╝███████║
    //  ╚═╝     ╚═╝╚══════╝╚══════╝╚═════╝ ╚══════╝

    #region SERIALIZED

#pragma warning disable IDE0044
    [SerializeField]
    private TextMeshProUGUI text;
#pragma warning restore IDE0044

    #endregion

    //  ███╗   ███╗███████╗████████╗██╗  ██╗ ██████╗ ██████╗ ███████╗
    //  ████╗ ████║██╔════╝╚══██╔══╝██║  ██║██╔═══██╗██╔══██╗██╔════╝
    //  ██╔████╔██║█████╗     ██║   ███████║██║   ██║██║  ██║███████╗
    //  ██║╚██╔╝██║██╔══╝     ██║   ██╔══██║██║   ██║██║  ██║╚════██║
    //  ██║ ╚═╝ ██║███████╗   ██║   ██║  ██║╚██████╔╝██████╔╝███████║
    //  ╚═╝     ╚═╝╚══════╝   ╚═╝   ╚═╝  ╚═╝ ╚═════╝ ╚═════╝ ╚══════╝

    #region METHODS

    public void ChangeVillager(Villager villager, VillagerGroupDisplay villagerGroupDisplay)
    {
      // Both must be set before CheckVisibility or Refresh, which read the group's transforms and
      // the villager's name.
      Villager = villager;
      VillagerGroupDisplay = villagerGroupDisplay;
    }

    public void CheckVisibility()
    {
      bool isVisible = GetVisibility();

      // Comparing against the stored flag before overwriting it is what limits the events to real
      // transitions; a second CheckVisibility with nothing moved raises nothing.
      bool hasVisibilityChanged = Displayed != isVisible;

      Displayed = isVisible;

      if(hasVisibilityChanged)
      {
        if (Displayed) { OnPortraitShow?.Invoke(this); }
        else { OnPortraitHide?.Invoke(this); }
      }
    }

    public void Refresh()
    {
      Vector2 placeholderRelativePosition = Vector2.one * (VillagerGroupDisplay.RectTransform.anchoredPosition.x + RectTransform.anchoredPosition.x + (VillagerGroupDisplay.RectTransform.transform.parent as RectTransform).anchoredPosition.x);

      // Vector2.one times the sum gives (sum, sum); adding the width to y turns it into a left and
      // right edge, e.g. sum 100 and width 50 give (100, 150).
      placeholderRelativePosition = new Vector2(placeholderRelativePosition.x, placeholderRelativePosition.y + RectTransform.sizeDelta.x);

      Vector2 visibleRange = TPSingleton<UILinker>.Instance.VillagerFilterBar.GetVisibleRange();

      // This is an overlap test: with span (100, 150) and range (120, 400) the left edge lies
      // outside, but the right edge is past 120 and the left edge is below 400, so the placeholder
      // counts as visible.
      bool isVisible = (placeholderRelativePosition.x >= visibleRange.x && placeholderRelativePosition.x <= visibleRange.y) ||
                       (placeholderRelativePosition.y >= visibleRange.x && placeholderRelativePosition.x <= visibleRange.y);

      // Displayed changes here without any event, so a CheckVisibility that follows sees no change
      // and stays silent.
      Displayed = isVisible;

      if(text != null) { text.text = Villager.Identity.FullName + "\r\n" + (isVisible? "Displayed" : "Hidden"); }
    }

    private bool GetVisibility()
    {
      RectTransform placeholderTransform = this.VillagerGroupDisplay.RectTransform.parent as RectTransform;

      Vector2 placeholderRelativePosition = Vector2.one * (this.VillagerGroupDisplay.RectTransform.anchoredPosition.x + RectTransform.anchoredPosition.x + placeholderTransform.anchoredPosition.x);

      placeholderRelativePosition = new Vector2(placeholderRelativePosition.x, placeholderRelativePosition.y + RectTransform.sizeDelta.x);

      Vector2 visibleRange = TPSingleton<UILinker>.Instance.VillagerFilterBar.GetVisibleRange();

      return (placeholderRelativePosition.x >= visibleRange.x && placeholderRelativePosition.x <= visibleRange.y) ||
             (placeholderRelativePosition.y >= visibleRange.x && placeholderRelativePosition.x <= visibleRange.y);
    }

    #endregion

    //  ██████╗ ██████╗  ██████╗ ██████╗ ███████╗██████╗ ████████╗██╗███████╗███████╗
    //  ██╔══██╗██╔══██╗██╔═══██╗██╔══██╗██╔════╝██╔══██╗╚══██╔══╝██║██╔════╝██╔════╝
    //  ██████╔╝██████╔╝██║   ██║██████╔╝█████╗  ██████╔╝   ██║   ██║█████╗  ███████╗
    //  ██╔═══╝ ██╔══██╗██║   ██║██╔═══╝ ██╔══╝  ██╔══██╗   ██║   ██║██╔══╝  ╚════██║
    //  ██║     ██║  ██║╚██████╔╝██║     ███████╗██║  ██║   ██║   ██║███████╗███████║
    //  ╚═╝     ╚═╝  ╚═╝ ╚═════╝ ╚═╝     ╚══════╝╚═╝  ╚═╝   ╚═╝   ╚═╝╚══════╝╚══════╝

    #region PROPERTIES

    public Villager Villager { get; set; }

    public VillagerGroupDisplay VillagerGroupDisplay { get; set; }
    public RectTransform        RectTransform => this.transform as RectTransform;

    public bool Displayed { get; set; }

    #endregion

    public event Action<PortraitPlaceholder> OnPortraitHide = delegate { };

    public event Action<PortraitPlaceholder> OnPortraitShow = delegate { };
  }
}
