/*
 * Opens the building popup for the building whose id is the link parameter. If a redirection is
 * configured for that building, the redirection's own link handles the click instead. When the
 * building popup is not already open, every popup is closed first. An already open building popup
 * is switched to the new building, refreshed and shown again.
 */
namespace Kingdom.Run.Town.TownJournal.TextLink
{
    using Application.Generic;
    
    using UnityEngine;
    using Run.Building;

    [CreateAssetMenu(fileName = "Building Popup Text Link", menuName = "Kingdom/Town Journal/Text Link/Building Popup", order = 0)]
    public class TownJournaBuildingPopupTextLink : TownJournalTextLink
    {
        /// <summary>
        /// Checked in array order; the first entry whose building id matches handles the click.
        /// </summary>
        [SerializeField] private BuildingLinkRedirection[] buildingsRedirection;

        public override void TriggerAction(string actionParameter)
        {
            if (!string.IsNullOrEmpty(actionParameter))
            {
                //if there are already existing redirection for this building trigger this redirection instead
                if (buildingsRedirection.Length > 0)
                {
                    for (int i = 0;i < buildingsRedirection.Length;i++)
                    {
                        if (actionParameter == buildingsRedirection[i].BuildingId)
                        {
                            // The target link receives the same building id as its parameter.
                            buildingsRedirection[i].LinkRedirection.TriggerAction(actionParameter);

                            return;
                        }
                    }
                }

                Building building = TPLib.TPSingleton<TownManager>.Instance.BuildingOwner.GetBuildingById(actionParameter);
                if (building != null)
                {
                    // Leaves other popups untouched when the building popup is already the one
                    // open.
                    if (!TPLib.TPSingleton<UILinker>.Instance.BuildingPopup.CurrentOpened)
                    {
                        Kingdom.Application.Generic.Popup.Popup.CloseAll();
                    }

                    // The building is changed before Refresh so that the refresh shows the new
                    // building.
                    TPLib.TPSingleton<UILinker>.Instance.BuildingPopup.ChangeBuilding(building);
                    TPLib.TPSingleton<UILinker>.Instance.BuildingPopup.Refresh();
                    TPLib.TPSingleton<UILinker>.Instance.BuildingPopup.Open();
                }
                else
                {
                    Debug.LogWarning($"Trying to open a building with id: {actionParameter}, but building not found !");
                }
            }
        }
    }

    /// <summary>
    /// Pairs a building with the link that handles clicks on it; BuildingId reads the building's Id
    /// on each access.
    /// </summary>
    public class BuildingLinkRedirection
    {
        [SerializeField] private Building building;
        [SerializeField] private TownJournalTextLink linkRedirection;

        public string BuildingId => building.Id;
        public TownJournalTextLink LinkRedirection => linkRedirection;
    }
}
