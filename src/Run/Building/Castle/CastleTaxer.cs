/*
 * Runs the castle's tax cycle: a day counter advances with the time manager and, once it reaches
 * the configured period while the castle is built and staffed, every tax category applies its
 * taxes. Init subscribes to day progress, scene restart and each category's level-change event,
 * and the restart handler removes those same subscriptions, so Init and CheckOnRestart form a
 * pair. Category level changes are relayed outward through OnTaxLevelChanged. Serialize and
 * Deserialize store the timer plus each category's state, matched by array position.
 */
using Framework.Save;
using Kingdom.Application.Generic;
using Kingdom.Run.Town;
using Kingdom.Run.Timing;
using Kingdom.Run.Villager.Class;
using System;
using TPLib;
using TPLib.Debugging.Console;

namespace Kingdom.Run.Building.Castle
{
    [System.Serializable]
    public class CastleTaxer : ISerializable
    {
        /// <summary>
        /// Save payload; its category entries line up index by index with taxCategories.
        /// </summary>
        public class CastleTaxerSerialized : ISerializedData
        {
            public CastleTaxCategory.CastleTaxCategorySerialized[] TaxCategoriesSerialized { get; set; }
            public int Timer { get; set; }
        }

        public event Action OnTaxLevelChanged = () => { };
        public event Action OnTimerChanged = () => { };
        public event Action OnTimerCompleted = () => { };

        ////Parameters
        [UnityEngine.SerializeField]
        private CastleTaxCategory[] taxCategories;

        /// <summary>
        /// Period length in days, counted by UpdateTimerToday; the Range attribute limits inspector
        /// values to 0–360.
        /// </summary>
        [UnityEngine.SerializeField, UnityEngine.Range(0, 360)]
        private int taxTimerDuration = 30;

        ////Init Parameters
        public bool CanEarnTaxes
        {
            // Same condition that UpdateTimerToday checks, but read through the town singleton's
            // castle instead of LinkedCastle.
            get { return TPLib.TPSingleton<TownManager>.Instance.BuildingOwner.Castle.IsBuilt && TPLib.TPSingleton<TownManager>.Instance.BuildingOwner.Castle.OwnerSlot.Villager != null ; }
        }

        /// <summary>
        /// Days accumulated toward the next tax; reset by Init and restored by Deserialize.
        /// </summary>
        public int CurrentTimer { get; private set; }

        public Castle LinkedCastle { get; set; }

        public CastleTaxCategory[] TaxCategories => taxCategories;

        public int TaxTimerDuration => taxTimerDuration;

        public CastleTaxer(Castle linkedCastle)
        {
            this.LinkedCastle = linkedCastle;
        }

        /// <summary>
        /// Assigns the same array reference, so both taxers share the category objects.
        /// </summary>
        public void Copy(CastleTaxer castleTaxerToCopy)
        {
            this.taxTimerDuration = castleTaxerToCopy.taxTimerDuration;

            this.taxCategories = castleTaxerToCopy.taxCategories;
        }

        public void Init()
        {
            this.CurrentTimer = 0;

            if (this.taxCategories != null)
            {
                for (int i = 0; i < this.taxCategories.Length; i++)
                {
                    // The relay handler is attached before each category's Init, so a level change
                    // raised during that Init is already forwarded.
                    this.taxCategories[i].OnTaxLevelChanged += this.TriggerOnTaxLevelChanged;
                    this.taxCategories[i].Init();
                }
            }

            // These subscriptions stay until CheckOnRestart removes them.
            TPSingleton<TimeManager>.Instance.OnAmountOfDaysPassed += this.UpdateTimerToday;
            TPSingleton<SceneLoader>.Instance.OnRestart += this.CheckOnRestart;
        }

        private void ApplyTaxes()
        {
            if (this.taxCategories != null && this.taxCategories.Length > 0)
            {
                for (int i = 0; i < this.taxCategories.Length; i++)
                {
                    this.taxCategories[i].ApplyCategoryTaxes();
                }
            }
        }

        /// <summary>
        /// Undoes every subscription made in Init, including its own, so it runs once per restart.
        /// </summary>
        private void CheckOnRestart()
        {
            TPSingleton<TimeManager>.Instance.OnAmountOfDaysPassed -= this.UpdateTimerToday;
            TPSingleton<SceneLoader>.Instance.OnRestart -= this.CheckOnRestart;

            if (this.taxCategories != null)
            {
                for (int i = 0; i < taxCategories.Length; i++)
                {
                    taxCategories[i].OnTaxLevelChanged -= TriggerOnTaxLevelChanged;
                }
            }
        }

        private void TriggerOnTaxLevelChanged()
        {
            this.OnTaxLevelChanged();
        }

        private void UpdateTimerToday(int daysPassed)
        {
            // No progress while the castle is unbuilt or its owner slot is empty; the timer keeps
            // its value and resumes later.
            if (!this.LinkedCastle.IsBuilt || this.LinkedCastle.OwnerSlot.Villager == null)
            {
                return;
            }

            this.CurrentTimer += daysPassed;

            // At most one tax application happens per call: a timer of 28 plus 5 days gives 33,
            // which taxes once and leaves 3. A timer of 65 in one call would also tax once and
            // leave 35, taxing again on the next call.
            if (this.CurrentTimer >= this.TaxTimerDuration)
            {
                this.ApplyTaxes();
                this.CurrentTimer -= this.TaxTimerDuration;
                this.OnTimerCompleted();
            }

            // Fires on every counted call, after OnTimerCompleted when a period ended.
            this.OnTimerChanged();
        }

        [DevConsoleCommand("CastleTaxesChangeLevel")]
        public static void DBG_CastleTaxesChangeLevel([StringConverter(typeof(ClassesOwner.StringToClassIdConverter))] string classId, int newTaxLevel)
        {
            // Picks the first category whose class Id equals the converted classId; categories
            // without a class are skipped.
            var taxCategory = Array.Find(TPSingleton<TownManager>.Instance.BuildingOwner.Castle.CastleTaxer.TaxCategories, aTaxCategory => aTaxCategory.VillagerClass != null && aTaxCategory.VillagerClass.Id == classId);

            if (taxCategory != null)
            {
                // Only the upper bound is checked here; the warning reports the valid range as 0
                // to length minus one.
                if (taxCategory.TaxLevels.Length > 0 && newTaxLevel < taxCategory.TaxLevels.Length)
                {
                    taxCategory.ChangeTaxLevel(newTaxLevel);
                }
                else
                {
                    TPSingleton<TPLib.Debugging.DebugManager>.Instance.LogDevConsoleWarning($"Couldn't change tax level for {classId} ! must be between 0 and {taxCategory.TaxLevels.Length - 1}.");
                }
            }
            else
            {
                TPSingleton<TPLib.Debugging.DebugManager>.Instance.LogDevConsoleWarning("Couldn't find tax category with class: " + classId + " !");
            }
        }

        public void Deserialize(ISerializedData serializedData)
        {
            CastleTaxerSerialized castleTaxerSerialized = serializedData as CastleTaxerSerialized;

            // Categories are restored by position, so the saved array must hold an entry for each
            // index of taxCategories, in the same order.
            this.CurrentTimer = castleTaxerSerialized.Timer;
            for (int i = 0; i < this.taxCategories.Length; i++)
            {
                this.taxCategories[i].Deserialize(castleTaxerSerialized.TaxCategoriesSerialized[i]);
            }
        }

        public ISerializedData Serialize()
        {
            // Writes entries in taxCategories order, which Deserialize relies on.
            CastleTaxCategory.CastleTaxCategorySerialized[] taxCategoriesSerialized = new CastleTaxCategory.CastleTaxCategorySerialized[this.taxCategories.Length];
            for (int i = 0; i < this.taxCategories.Length; i++)
            {
                taxCategoriesSerialized[i] = this.taxCategories[i].Serialize() as CastleTaxCategory.CastleTaxCategorySerialized;
            }

            return new CastleTaxerSerialized
            {
                TaxCategoriesSerialized = taxCategoriesSerialized,
                Timer = this.CurrentTimer,
            };
        }
    }
}
