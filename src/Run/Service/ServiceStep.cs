/*
 * Holds one step of a service: the effect templates authored for it, and the runtime copies that
 * Init makes, which are then enabled, cancelled and saved. Init binds the owning service and
 * clones each template through CreateInstance, Copy and the effect's own Init. EnableEffects and
 * CancelEffects then forward to every copy. The tooltip methods read the authored templates,
 * listing the traits and descriptions of random trait effects, and build a title from the step's
 * value range on the service.
 */
using System;
using System.Collections.Generic;
using Framework.Save;
using Kingdom.Application.Generic.Tooltip.GenericTooltipSystem;
using Kingdom.Application.Generic.Tooltip.GenericTooltipSystem.TooltipClientInterfaces;
using Kingdom.Run.Misc;
using Kingdom.Run.Service.ServiceEffect;
using Kingdom.Run.Villager.Trait;
using Newtonsoft.Json;
using TPLib;
using TPLib.Localization;
using TPLib.UI;
using TPLib.UI.Tooltips;
using TPLib.UI.Tooltips.TooltipClassInterface;
using UnityEngine;

namespace Kingdom.Run.Service
{
    [Serializable]
    public class ServiceStep : ISerializable, ITooltipTitleClient, ITooltipEffectsClient, ITooltipTraitsClient
    {
        #region Fields

        /// <summary>
        /// Authored templates; they are never enabled directly and are only cloned into
        /// ServiceEffects.
        /// </summary>
        [SerializeField] private ServiceEffect.ServiceEffect[] serviceEffects;

        #endregion

        #region Properties

        /// <summary>
        /// Null until Init finds at least one template; the enable, cancel and save methods check
        /// for that.
        /// </summary>
        public ServiceEffect.ServiceEffect[] ServiceEffects { get; private set; }
        public ServiceEffect.ServiceEffect[] BaseServiceEffects => serviceEffects;
        public Service Service { get; private set; }

        #endregion

        #region Events

        public event Action OnRefreshTooltip = () => { };

        #endregion

        public void CancelEffects()
        {
            if (ServiceEffects == null) return;

            for (int index = 0; index < ServiceEffects.Length; index++)
                ServiceEffects[index].CancelEffect();
        }

        public void EnableEffects()
        {
            if (ServiceEffects == null) return;

            for (int index = 0; index < ServiceEffects.Length; index++)
                ServiceEffects[index].EnableEffect();
        }

        public void Copy(ServiceStep stepToCopy)
        {
            // Shares the template array by reference; Init still has to run to build the runtime
            // copies.
            serviceEffects = stepToCopy.serviceEffects;
        }

        public void Init(Service service)
        {
            Service = service;

            // With no templates, ServiceEffects stays null and the step has nothing to enable or
            // save.
            if (serviceEffects == null || serviceEffects.Length == 0) return;

            ServiceEffects = new ServiceEffect.ServiceEffect[serviceEffects.Length];
            for (int index = 0; index < ServiceEffects.Length; index++)
            {
                // Each copy is a fresh instance of the template's type filled from that template,
                // so copies do not share countdowns with each other or with the template.
                ServiceEffects[index] = serviceEffects[index].CreateInstance();
                ServiceEffects[index].Copy(serviceEffects[index]);
                ServiceEffects[index].Init();
            }
        }

        #region Save

        public void Deserialize(ISerializedData serializedData)
        {
            ServiceStepSerialized serviceStepSerialized = serializedData as ServiceStepSerialized;

            // Entries are matched to ServiceEffects by index, so the save must come from a step
            // with the same effects in the same order, and Init must have run first.
            if (serviceStepSerialized.ServiceEffectsSerialized != null)
                for (int i = 0; i < ServiceEffects.Length; i++)
                    ServiceEffects[i].Deserialize(serviceStepSerialized.ServiceEffectsSerialized[i]);
        }

        public ISerializedData Serialize()
        {
            ServiceEffect.ServiceEffect.ServiceEffectSerialized[] serializedServiceEffects =
                ServiceEffects != null ? new ServiceEffect.ServiceEffect.ServiceEffectSerialized[ServiceEffects.Length] : null;
            
            if (serializedServiceEffects != null)
                for (int i = 0; i < ServiceEffects.Length; i++)
                    serializedServiceEffects[i] = ServiceEffects[i].Serialize() as ServiceEffect.ServiceEffect.ServiceEffectSerialized;

            return new ServiceStepSerialized()
            {
                ServiceEffectsSerialized = serializedServiceEffects
            };
        }

        public class ServiceStepSerialized : ISerializedData
        {
            #region Properties

            public ServiceEffect.ServiceEffect.ServiceEffectSerialized[] ServiceEffectsSerialized { get; set; }

            #endregion
        }

        #endregion

        #region ITooltipTraitClient

        /// <summary>
        /// Steps that belong to a ServiceGroup show no tooltip.
        /// </summary>
        public bool CanDisplayTooltip() => !(Service is ServiceGroup);

        public Trait[] GetTraitsForTooltip()
        {
            List<Trait> traitForTooltip = new List<Trait>();

            if (BaseServiceEffects != null)
                foreach (ServiceEffect.ServiceEffect serviceEffect in BaseServiceEffects)
                {
                    if (serviceEffect == null) continue;

                    // Only random trait effects contribute traits; every other effect type is
                    // ignored.
                    if (serviceEffect is RandomAddTraitServiceEffect randomAddTraitEffect) traitForTooltip.Add(randomAddTraitEffect.TraitToAdd);
                }

            return traitForTooltip.ToArray();
        }

        #endregion

        #region ITooltipEffectsClient

        public EffectsTooltipData[] GetEffectsTooltipTexts()
        {
            List<EffectsTooltipData> tooltip = new List<EffectsTooltipData>();

            if (BaseServiceEffects != null)
                foreach (ServiceEffect.ServiceEffect serviceEffect in BaseServiceEffects)
                {
                    if (serviceEffect == null) continue;

                    if (serviceEffect is RandomAddTraitServiceEffect randomAddTraitEffect)
                    {
                        // Uses the same key and arguments as that effect's DescriptionLoca, except
                        // that the chance is passed as an unrounded percentage, so 0.125 gives
                        // 12.5.
                        EffectsTooltipData refServiceEffectTooltipData = new EffectsTooltipData(Localizer.Format("Service_Effect_Description_" +
                            nameof(RandomAddTraitServiceEffect), randomAddTraitEffect.ChancesToAdd * 100,
                            randomAddTraitEffect.TraitToAdd != null ? Localizer.Get(randomAddTraitEffect.TraitToAdd.NameLocaKey) : string.Empty, randomAddTraitEffect.DaysPeriod))
                        {
                            // Without a trait, the entry still shows its text but carries no trait
                            // reference.
                            ShouldDisplayTrait = randomAddTraitEffect.TraitToAdd != null,
                            Traits = randomAddTraitEffect.TraitToAdd != null ? new[] {randomAddTraitEffect.TraitToAdd.ToRefTrait(Direction.Right)} : null
                        };

                        tooltip.Add(refServiceEffectTooltipData);
                    }
                }

            return tooltip.ToArray();
        }

        #endregion

        public string GetTitleTooltipText()
        {
            Vector2 range = Service.GetServiceStepRange(this);

            // A step that starts above zero gets the "between" title, such as 20% and 40%. A step
            // that starts at zero gets the "under" title with only its upper bound, passed without
            // a % sign.
            return range.x != 0
                ? Localizer.Format("Service_StepTooltip_Title_Between", $"<style=\"Number\">{string.Empty}{range.x}</style>" + "%", $"<style=\"Number\">{string.Empty}{range.y}</style>" + "%")
                : Localizer.Format("Service_StepTooltip_Title_Under", $"<style=\"Number\">{string.Empty}{range.y}</style>");
        }
    }
}
