/*
 * Shows what a building can produce in the construction popup. BuildingProducibleThings groups
 * resources, traits and services, and ChangeResources writes them into a fixed pool of display
 * widgets in the order resources, services, traits. Widgets left over are hidden, and a "no
 * production" object is shown when there is nothing to list. Refresh then updates only the widgets
 * that are active.
 */
using System;
using System.Collections.Generic;
using Kingdom.Run.Resource;
using Kingdom.Run.Service;
using Kingdom.Run.Villager.Trait;
using TPLib;
using UnityEngine;
using UnityEngine.Serialization;

namespace Kingdom.Run.Building.Construction.ConstructionPopup
{
    public class ConstructionResourcesProductionDisplay : MonoBehaviour
    {
        /// <summary>
        /// Holds the three lists that ChangeResources lays out; Length is their total count.
        /// </summary>
        public class BuildingProducibleThings
        {
            public List<Resource.Resource> Resources { get; set; } = new List<Resource.Resource>();
            public List<Trait> Traits { get; set; } = new List<Trait>();
            public List<Service.Service> Services { get; set; } = new List<Service.Service>();
            public int Length => Resources.Count + Services.Count + Traits.Count;

            /// <summary>
            /// The array is sized from the chosen lists, then filled resources, traits, services.
            /// With 2 resources, 1 trait and 3 services and traitsIds false, it has 5 entries:
            /// resource ids at 0–1 and service ids at 2–4.
            /// </summary>
            public string[] GetIds(bool resourcesIds = true, bool traitsIds = true, bool servicesIds = true)
            {
                var ids = new string[0];
                if (resourcesIds)
                {
                    Array.Resize(ref ids, Resources.Count);
                }
                if (traitsIds)
                {
                    Array.Resize(ref ids, ids.Length + Traits.Count);
                }
                if (servicesIds)
                {
                    Array.Resize(ref ids, ids.Length + Services.Count);
                }
                var index = 0;
                if (Resources != null && resourcesIds)
                {
                    for (var i = 0; i < Resources.Count; i++)
                    {
                        ids[index] = Resources[i].Id;
                        index++;
                    }
                }
                if (Traits != null && traitsIds)
                {
                    for (var i = 0; i < Traits.Count; i++)
                    {
                        ids[index] = Traits[i].Id;
                        index++;
                    }
                }
                if (Services != null && servicesIds)
                {
                    for (var i = 0; i < Services.Count; i++)
                    {
                        ids[index] = Services[i].Id;
                        index++;
                    }
                }
                return ids;
            }
        }

        /// <summary>
        /// Keeps the values stored under the field's former name when the asset is loaded.
        /// </summary>
        [FormerlySerializedAs("resourceDisplays")]
        [SerializeField] private BuildingProducibleThingDisplay[] thingsDisplays = null;

        [SerializeField] private DataSpriteDictionary iconsDictionary = null;

        [SerializeField] private GameObject noProdGameObject = null;

        public void ChangeResources(BuildingProducibleThings things)
        {
            // A null argument only shows the empty-state object and leaves the widgets as they
            // were.
            noProdGameObject.SetActive(things is null || things.Length == 0);
            if (things != null)
            {
                var index = 0;
                if (things.Resources.Count > 0)
                {
                    for (var i = 0; i < things.Resources.Count; i++)
                    {
                        // Only the resource loop stops at the end of the widget pool.
                        if (index >= thingsDisplays.Length)
                        {
                            break;
                        }
                        if (!thingsDisplays[index].gameObject.activeSelf)
                        {
                            thingsDisplays[index].gameObject.SetActive(true);
                        }
                        thingsDisplays[index].ToggleSingleWordTooltipDisplay(true);
                        thingsDisplays[index].ToggleTraitTooltipDisplay(false);
                        thingsDisplays[index].SetSingleWordLocaKey(things.Resources[i].NameLocaKey);
                        thingsDisplays[index].SetId(things.Resources[i].Id);
                        index++;
                    }
                }
                if (things.Services.Count > 0)
                {
                    // Exactly four services collapse into one "AllServices" widget, with the key
                    // also used as its id.
                    if (things.Services.Count == 4)
                    {
                        var localizationKey = "AllServices";
                        {
                            if (!thingsDisplays[index].gameObject.activeSelf)
                            {
                                thingsDisplays[index].gameObject.SetActive(true);
                            }
                            thingsDisplays[index].ToggleSingleWordTooltipDisplay(true);
                            thingsDisplays[index].ToggleTraitTooltipDisplay(false);
                            thingsDisplays[index].SetSingleWordLocaKey(localizationKey);
                            thingsDisplays[index].SetId(localizationKey);
                            index++;
                        }
                    }
                    else
                    {
                        for (var i = 0; i < things.Services.Count; i++)
                        {
                            if (!thingsDisplays[index].gameObject.activeSelf)
                            {
                                thingsDisplays[index].gameObject.SetActive(true);
                            }
                            thingsDisplays[index].ToggleSingleWordTooltipDisplay(true);
                            thingsDisplays[index].ToggleTraitTooltipDisplay(false);
                            thingsDisplays[index].SetSingleWordLocaKey(things.Services[i].NameLocaKey);
                            thingsDisplays[index].SetId(things.Services[i].Id);
                            index++;
                        }
                    }
                }
                if (things.Traits.Count > 0)
                {
                    for (var i = 0; i < things.Traits.Count; i++)
                    {
                        if (!thingsDisplays[index].gameObject.activeSelf)
                        {
                            thingsDisplays[index].gameObject.SetActive(true);
                        }
                        // Traits use the trait tooltip instead of the single-word tooltip used by
                        // resources and services.
                        thingsDisplays[index].ToggleSingleWordTooltipDisplay(false);
                        thingsDisplays[index].ToggleTraitTooltipDisplay(true);
                        thingsDisplays[index].SetTrait(things.Traits[i]);
                        thingsDisplays[index].SetId(things.Traits[i].Id);
                        index++;
                    }
                }
                // Widgets past the last filled one are hidden so earlier contents do not linger.
                for (; index < thingsDisplays.Length; index++)
                {
                    thingsDisplays[index].gameObject.SetActive(false);
                }
            }
        }

        public void Refresh()
        {
            // Checks activeSelf only, so this also runs when a parent is inactive.
            if (!gameObject.activeSelf)
            {
                return;
            }
            for (var i = 0; i < thingsDisplays.Length; i++)
            {
                if (thingsDisplays[i].gameObject.activeSelf)
                {
                    thingsDisplays[i].Refresh();
                }
            }
        }
    }
}
