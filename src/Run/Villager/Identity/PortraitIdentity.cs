/*
 * Holds a villager's portrait data per age step: a serialized template array of PortraitAgeStep
 * entries, plus a runtime dictionary of per-villager copies built by Init. Body part and color
 * palette lookups try the requested step, then fall back to the base step. Init and Reset handle
 * the base step first and the others in template order. Serialize and Deserialize rely on the
 * dictionary keeping that order to match save entries by position. Init also subscribes to the
 * aging component, so physical traits move from one step to the next as the villager ages.
 */
using Framework.Save;
using Kingdom.Application.Generic;
using Kingdom.Run.Town;
using Kingdom.Run.Villager.Legacy;
using System;
using System.Collections.Generic;
using TPLib;
using TPLib.Debugging;
using TPLib.Debugging.Console;
using UnityEngine;

namespace Kingdom.Run.Villager.Identity
{
    public class PortraitIdentity : ISerializable
    {
        #region Members
        /// <summary>
        /// Fallback step for any body part or palette that another step does not define.
        /// </summary>
        [SerializeField] AgeStepId baseAgeStep = AgeStepId.Adult;
        /// <summary>
        /// Template steps; Init creates a new PortraitAgeStep for each entry and copies the
        /// template into it.
        /// </summary>
        [SerializeField] PortraitAgeStep[] ageSteps = null;
        [SerializeField] string clothId = null;
        [SerializeField] PhysicalLegacySettings physicalLegacySettings = null;
        [SerializeField] private PortraitBuildOrder portraitBuildOrder = null;

        /// <summary>
        /// Step the villager was last at; CheckOnAgeStepChanged uses it to strip that step's
        /// traits.
        /// </summary>
        private AgeStepId oldStepId = AgeStepId.None;
        #endregion

        #region Properties
        public Dictionary<AgeStepId, PortraitAgeStep> AgeSteps { get; private set; }
        public AgeStepId BaseAgeStep { get { return this.baseAgeStep; } }
        /// <summary>
        /// Requires Init to have run, and throws KeyNotFoundException if the aging component
        /// reports a step that is absent from AgeSteps.
        /// </summary>
        public PortraitAgeStep CurrentAgeStep { get { return this.AgeSteps[this.PhysicalIdentity.PhysicalAging.CurrentStepId]; } }
        public string ClothId { get { return this.clothId; } }
        public PhysicalIdentity PhysicalIdentity { get; set; }
        public PhysicalLegacySettings PhysicalLegacySettings { get { return this.physicalLegacySettings; } }
        public PortraitBuildOrder PortraitBuildOrder { get { return this.portraitBuildOrder; } }
        public int UnemployedClothIndex { get; private set; }
        #endregion

        #region Public
        /// <summary>
        /// Copies template settings only. The ageSteps array reference is shared with the source
        /// and AgeSteps is not rebuilt, so Init must follow before any lookup works.
        /// </summary>
        public void Copy(PortraitIdentity portraitIdentity)
        {
            this.baseAgeStep = portraitIdentity.baseAgeStep;
            this.ageSteps = portraitIdentity.ageSteps;
            this.physicalLegacySettings = portraitIdentity.physicalLegacySettings;
            this.clothId = portraitIdentity.clothId;
            this.portraitBuildOrder = portraitIdentity.portraitBuildOrder;
        }

        public PortraitAgeStep GetBaseAgeStep()
        {
            return AgeSteps[this.BaseAgeStep];
        }

        /// <summary>
        /// Resolution order is the requested step's own entry, then the base step's entry. If the
        /// base step lacks the key, the error is logged and the final lookup then throws
        /// KeyNotFoundException. Example: a non-base step without bodyPartId returns the base
        /// step's part.
        /// </summary>
        public BodyPart GetBodyPart(AgeStepId ageStepId, string bodyPartId)
        {
            PortraitAgeStep ageStep = AgeSteps[ageStepId];

            // A key that is present with a null value still wins over the base step; the null is
            // logged and returned.
            if (ageStep.BodyParts != null && ageStep.BodyParts.ContainsKey(bodyPartId))
            {
                if(ageStep.BodyParts[bodyPartId] == null)
                {
                    TownManager.Instance.VillagerOwner.LogError($"The targeted age step {ageStepId} does contain a body part {bodyPartId} but it's null.");
                }

                return ageStep.BodyParts[bodyPartId];
            }

            if(!this.AgeSteps[this.BaseAgeStep].BodyParts.ContainsKey(bodyPartId) || this.AgeSteps[this.BaseAgeStep].BodyParts[bodyPartId] == null)
            {
                TownManager.Instance.VillagerOwner.LogError($"The base age step {BaseAgeStep} does not contain a body part {bodyPartId} or it's null.");
            }

            return this.AgeSteps[BaseAgeStep].BodyParts[bodyPartId];
        }

        /// <summary>
        /// Same fallback as GetBodyPart but without logging; a key missing from the base step
        /// throws.
        /// </summary>
        public ColorPalette GetColorPalette(AgeStepId ageStepId, string colorPaletteId)
        {
            PortraitAgeStep ageStep = this.AgeSteps[ageStepId];

            if (ageStep.ColorPalettes == null || !ageStep.ColorPalettes.ContainsKey(colorPaletteId))
            {
                return this.AgeSteps[BaseAgeStep].ColorPalettes[colorPaletteId];
            }

            return ageStep.ColorPalettes[colorPaletteId];
        }

        /// <summary>
        /// PhysicalIdentity must be set beforehand, because the last two lines read its aging
        /// component. The base step must be listed in ageSteps; otherwise FindIndex returns -1 and
        /// CopyAndInit's array access throws. Every step is copied and initialised before any
        /// InitUsedPortraitElements call, so all steps exist in AgeSteps when used elements are
        /// chosen.
        /// </summary>
        public void Init(PortraitIdentitySerialized save = null)
        {
            this.AgeSteps = new Dictionary<AgeStepId, PortraitAgeStep>();

            int saveIndex = Array.FindIndex(this.ageSteps, ageStep => ageStep.Id == this.BaseAgeStep);
            this.CopyAndInit(this.BaseAgeStep, saveIndex);

            for (int ageStepIndex = 0; ageStepIndex < this.ageSteps.Length; ageStepIndex++)
            {
                AgeStepId ageStepId = this.ageSteps[ageStepIndex].Id;

                if (ageStepId != this.BaseAgeStep)
                {
                    this.CopyAndInit(ageStepId, ageStepIndex);
                }
            }

            // Save entries are read in the dictionary insertion order that Serialize writes:
            // base stage first, then the other stages in template order.
            this.AgeSteps[this.BaseAgeStep].InitUsedPortraitElements(save?.PortraitStepsSerialized[0], false);
            int saveEntryIndex = 1;

            for (int ageStepIndex = 0; ageStepIndex < this.ageSteps.Length; ageStepIndex++)
            {
                AgeStepId ageStepId = this.ageSteps[ageStepIndex].Id;
                
                if (ageStepId != this.baseAgeStep)
                {
                    this.AgeSteps[ageStepId].InitUsedPortraitElements(save?.PortraitStepsSerialized[saveEntryIndex++], false);
                }
            }

            // Seeding with the current step means the first change removes that step's traits.
            this.oldStepId = this.PhysicalIdentity.PhysicalAging.CurrentStepId;
            this.PhysicalIdentity.PhysicalAging.OnAgeStepChanged += this.CheckOnAgeStepChanged;
        }

        #region Debug
        /// <summary>
        /// Cycles the chosen body part to the next entry of its reference list for the villager's
        /// sex and redraws the portrait. With no villager id it acts on the villager whose popup is
        /// open. With stepId None it uses the current age step, and it falls back to the base step
        /// when that step has no such part.
        /// </summary>
        [DevConsoleCommand("PortraitChangeBodyPart", Options = DevConsoleCommandOptions.Hidden)]
        public static void DBG_ChangeBodyPart([StringConverter(typeof(StringToBodyPartIdConverter))] string bodyPart, AgeStepId stepId = AgeStepId.None, 
            [StringConverter(typeof(Identity.StringToVillagerIdConverter))] string villagerId = null)
        {
            Villager villager = 
                villagerId == null ? 
                    UILinker.Instance.VillagerPopup.Villager :
                    Identity.GetVillagerById(villagerId);

            if (villager == null)
            {
                DebugManager.Instance.LogDevConsoleError("You need to select a villager by opening its character sheet.");
                return;
            }

            if (stepId == AgeStepId.None)
            {
                stepId = villager.Identity.PhysicalIdentity.PhysicalAging.CurrentStepId;
            }

            if(!villager.Identity.PhysicalIdentity.PortraitIdentity.AgeSteps.ContainsKey(stepId))
            {
                DebugManager.Instance.LogDevConsoleError($"The villager {villager.Id} does not have a age step with this id {stepId}.");
                return;
            }

            if(villager.Identity.PhysicalIdentity.PortraitIdentity.AgeSteps[stepId].BodyParts == null || !villager.Identity.PhysicalIdentity.PortraitIdentity.AgeSteps[stepId].BodyParts.ContainsKey(bodyPart))
            {
                DebugManager.Instance.LogDevConsoleWarning($"The villager {villager.Id} at age {stepId} does not have a body part called {bodyPart} => Try on base age step.");

                stepId = villager.Identity.PhysicalIdentity.PortraitIdentity.GetBaseAgeStep().Id;
                if (villager.Identity.PhysicalIdentity.PortraitIdentity.AgeSteps[stepId].BodyParts == null || !villager.Identity.PhysicalIdentity.PortraitIdentity.AgeSteps[stepId].BodyParts.ContainsKey(bodyPart))
                {
                    DebugManager.Instance.LogDevConsoleError($"The villager {villager.Id} does not have a body part called {bodyPart} at age {stepId} or base age.");
                    return;
                }
            }

            // The current index comes from GetBodyPart, which may itself resolve to the base step.
            // RefBodyParts is keyed by part id, then by the Female flag.
            int currentBodyPartIndex = villager.Identity.PhysicalIdentity.PortraitIdentity.AgeSteps[stepId].
                RefBodyParts[bodyPart][villager.Identity.PhysicalIdentity.Female].
                GetBodyPartIndex(villager.Identity.PhysicalIdentity.PortraitIdentity.GetBodyPart(stepId, bodyPart));
            villager.Identity.PhysicalIdentity.PortraitIdentity.AgeSteps[stepId].ChangeBodyPart(bodyPart,
                villager.Identity.PhysicalIdentity.PortraitIdentity.AgeSteps[stepId].RefBodyParts[bodyPart][villager.Identity.PhysicalIdentity.Female].
                GetNextBodyPart(currentBodyPartIndex));
            villager.Identity.Portrait.Refresh(villager.Identity, false);
        }

        /// <summary>
        /// Same flow as DBG_ChangeBodyPart for a color palette, without the split by sex in the
        /// reference list.
        /// </summary>
        [DevConsoleCommand("PortraitChangeColor", Options = DevConsoleCommandOptions.Hidden)]
        public static void DBG_ChangeColor([StringConverter(typeof(StringToColorPaletteIdConverter))] string colorPalette, AgeStepId stepId = AgeStepId.None,
            [StringConverter(typeof(Identity.StringToVillagerIdConverter))] string villagerId = null)
        {
            Villager villager =
                villagerId == null ?
                    UILinker.Instance.VillagerPopup.Villager :
                    Identity.GetVillagerById(villagerId);


            if (villager == null)
            {
                DebugManager.Instance.LogDevConsoleError("You need to select a villager by opening its character sheet.");
                return;
            }

            if (stepId == AgeStepId.None)
            {
                stepId = villager.Identity.PhysicalIdentity.PhysicalAging.CurrentStepId;
            }

            if (!villager.Identity.PhysicalIdentity.PortraitIdentity.AgeSteps.ContainsKey(stepId))
            {
                DebugManager.Instance.LogDevConsoleError($"The villager {villager.Id} does not have a age step with this id {stepId}.");
                return;
            }

            if (villager.Identity.PhysicalIdentity.PortraitIdentity.AgeSteps[stepId].ColorPalettes == null || !villager.Identity.PhysicalIdentity.PortraitIdentity.AgeSteps[stepId].ColorPalettes.ContainsKey(colorPalette))
            {
                DebugManager.Instance.LogDevConsoleWarning($"The villager {villager.Id} at age {stepId} does not have a color palette called {colorPalette} => Try on base age step.");

                stepId = villager.Identity.PhysicalIdentity.PortraitIdentity.GetBaseAgeStep().Id;
                if (villager.Identity.PhysicalIdentity.PortraitIdentity.AgeSteps[stepId].ColorPalettes == null || !villager.Identity.PhysicalIdentity.PortraitIdentity.AgeSteps[stepId].ColorPalettes.ContainsKey(colorPalette))
                {
                    DebugManager.Instance.LogDevConsoleError($"The villager {villager.Id} does not have a color palette called {colorPalette} at age {stepId} or base age.");
                    return;
                }
            }

            // GetColorPalette applies the same base-step fallback, so the index is searched in the
            // step chosen above.
            int currentColorIndex = villager.Identity.PhysicalIdentity.PortraitIdentity.AgeSteps[stepId].
                RefColorPalettes[colorPalette].
                GetColorPaletteIndex(villager.Identity.PhysicalIdentity.PortraitIdentity.GetColorPalette(stepId, colorPalette));
            villager.Identity.PhysicalIdentity.PortraitIdentity.AgeSteps[stepId].ChangeColorPalette(colorPalette,
                villager.Identity.PhysicalIdentity.PortraitIdentity.AgeSteps[stepId].RefColorPalettes[colorPalette].
                GetNextColorPalette(currentColorIndex));
            villager.Identity.Portrait.Refresh(villager.Identity, false);
        }
        #endregion

        /// <summary>
        /// Before any Init, this falls back to a fresh Init without save data. Otherwise it
        /// initialises each existing step again in place with the true flag, base step first, so
        /// the dictionary keeps its order for Serialize and the aging subscription is not added a
        /// second time.
        /// </summary>
        public void Reset()
        {
            if (this.AgeSteps == null)
            {
                this.Init();
                return;
            }

            // Every step is initialised again before any used-element selection, mirroring Init.
            this.AgeSteps[this.BaseAgeStep].Init(true);

            for (int ageStepIndex = 0; ageStepIndex < this.ageSteps.Length; ageStepIndex++)
            {
                AgeStepId ageStepId = this.ageSteps[ageStepIndex].Id;

                if (ageStepId != this.BaseAgeStep)
                {
                    this.AgeSteps[ageStepId].Init(true);
                }
            }

            this.AgeSteps[this.BaseAgeStep].InitUsedPortraitElements(null, true);

            for (int ageStepIndex = 0; ageStepIndex < this.ageSteps.Length; ageStepIndex++)
            {
                AgeStepId ageStepId = this.ageSteps[ageStepIndex].Id;
                
                if (ageStepId != this.BaseAgeStep)
                {
                    this.AgeSteps[ageStepId].InitUsedPortraitElements(null, true);
                }
            }
        }

        /// <summary>
        /// Matches save entries to steps by position in the dictionary's key order, which Init sets
        /// as base step first. The save must hold no more entries than AgeSteps has keys.
        /// </summary>
        public void Deserialize(ISerializedData serializedData)
        {
            PortraitIdentitySerialized portraitIdentitySave = serializedData as PortraitIdentitySerialized;
            List<AgeStepId> ageSteps = new List<AgeStepId>(this.AgeSteps.Keys);
            for (int i = 0; i < portraitIdentitySave.PortraitStepsSerialized.Length; i++)
            {
                this.AgeSteps[ageSteps[i]].Deserialize(portraitIdentitySave.PortraitStepsSerialized[i]);
            }
        }

        /// <summary>
        /// Writes one entry per step in key order; Init and Deserialize read them back by the same
        /// positions.
        /// </summary>
        public ISerializedData Serialize()
        {
            PortraitAgeStep.PortraitAgeStepSerialized[] portraitSteps = new PortraitAgeStep.PortraitAgeStepSerialized[this.AgeSteps.Count];

            int index = 0;
            foreach(AgeStepId ageStepId in this.AgeSteps.Keys)
            {
                portraitSteps[index] = this.AgeSteps[ageStepId].Serialize() as PortraitAgeStep.PortraitAgeStepSerialized;
                index++;
            }

            return new PortraitIdentitySerialized
            {
                PortraitStepsSerialized = portraitSteps
            };
        }
        #endregion

        #region Utils
        /// <summary>
        /// The step is added before it is initialised, so the dictionary order follows the call
        /// order: in Init, the base step comes first.
        /// </summary>
        private void CopyAndInit(AgeStepId stepId, int stepIndex)
        {
            this.AgeSteps.Add(stepId, new PortraitAgeStep());
            this.AgeSteps[stepId].Copy(this.ageSteps[stepIndex]);
            this.AgeSteps[stepId].PortraitIdentity = this;
            this.AgeSteps[stepId].Init(false);
        }

        /// <summary>
        /// The traits of the step being left are removed, with the new step passed along, and then
        /// the new step's traits are added. Removal is skipped while the previous step is None.
        /// </summary>
        private void CheckOnAgeStepChanged(AgeStepId newId)
        {
            if(this.oldStepId != AgeStepId.None)
            {
                this.AgeSteps[this.oldStepId].RemovePhysicalTraits(this.AgeSteps[newId]);
            }

            this.AgeSteps[newId].AddPhysicalTraits();
            this.oldStepId = newId;
        }
        #endregion

        #region Internal classes
        /// <summary>
        /// Supplies the accepted bodyPart strings for the dev console from the build order of the
        /// first villager in the history; with no villager recorded it offers an empty list.
        /// </summary>
        public class StringToBodyPartIdConverter : StringToStringCollectionEntryConverter
        {
            protected override List<string> Entries
            {
                get
                {
                    Villager villager = TownManager.Instance.VillagerOwner.VillagersHistory.Count > 0 ? TownManager.Instance.VillagerOwner.VillagersHistory[0] : null;
                    if(villager != null)
                    {
                        return new List<string>(villager.Identity.PhysicalIdentity.PortraitIdentity.PortraitBuildOrder.BodyPartsOrder);
                    }

                    return new List<string>();
                }
            }
        }

        /// <summary>
        /// Color palette counterpart of StringToBodyPartIdConverter, reading ColorPalettesOrder
        /// instead.
        /// </summary>
        public class StringToColorPaletteIdConverter : StringToStringCollectionEntryConverter
        {
            protected override List<string> Entries
            {
                get
                {
                    Villager villager = TownManager.Instance.VillagerOwner.VillagersHistory.Count > 0 ? TownManager.Instance.VillagerOwner.VillagersHistory[0] : null;
                    if (villager != null)
                    {
                        return new List<string>(villager.Identity.PhysicalIdentity.PortraitIdentity.PortraitBuildOrder.ColorPalettesOrder);
                    }

                    return new List<string>();
                }
            }
        }

        [Serializable]
        public class PortraitIdentitySerialized : ISerializedData
        {
            #region Properties
            /// <summary>
            /// One entry per age step, in AgeSteps key order.
            /// </summary>
            public PortraitAgeStep.PortraitAgeStepSerialized[] PortraitStepsSerialized { get; set; }
            #endregion
        }
        #endregion
    }
}
