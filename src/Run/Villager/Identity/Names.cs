/*
 * Chooses and localizes a villager's first and last names. SetNames or Deserialize pick
 * NameAndEquivalents entries from the town's name pool, falling back to random picks. BakeNames
 * turns them into display strings for the current Localizer language. Init hooks OnLocalize to
 * Localizer.onLocalize; on a language change it flags names whose shown form must change and
 * raises OnVillagerNamesChanged, and the FirstName and LastName getters rebake while flagged. Only
 * roman names are saved, so equivalents are looked up again on load.
 */
using System;
using Framework.Save;
using Kingdom.Run.Family;
using Kingdom.Run.Town;
using TPLib;
using TPLib.Localization;

namespace Kingdom.Run.Villager.Identity
{
    public class Names : ISerializable
    {
        #region Classes and Structs

        public class SerializedNames : ISerializedData
        {
            public string RomanFirstName { get; set; }

            public string RomanLastName { get; set; }
        }

        #endregion

        public NameAndEquivalents FirstNameAndEquivalents { get; private set; }

        public NameAndEquivalents LastNameAndEquivalents { get; private set; }

        /// <summary>
        /// OnLocalize sets these flags, and the getters call BakeNames while a flag is set.
        /// </summary>
        bool IsFirstNameDirty { get; set; }

        bool IsLastNameDirty { get; set; }

        public string FirstName
        {
            get
            {
                if (IsFirstNameDirty)
                {
                    BakeNames();
                }

                return firstName;
            }

            private set => firstName = value;
        }

        public string LastName
        {
            get
            {
                if (IsLastNameDirty)
                {
                    BakeNames();
                }

                return lastName;
            }

            private set => lastName = value;
        }

        public Identity Identity { get; set; }
        string currentLanguage = string.Empty;

        /// <summary>
        /// Only an exact empty string picks at random. Any other value, null included, is looked up
        /// first and falls back to a random pick if the lookup returns null. First-name calls pass
        /// true and the inverse of Female; last-name calls pass false twice.
        /// </summary>
        public void SetNames(Kingdom.Run.Family.Family family, string refFirstName = null, string refLastName = null)
        {
            if (refFirstName == string.Empty)
            {
                FirstNameAndEquivalents =
                    TPSingleton<TownManager>.Instance.VillagerNamePool.GetRandomNameFromPool(true,
                        !Identity.PhysicalIdentity.Female);
            }
            else
            {
                FirstNameAndEquivalents = TPSingleton<TownManager>.Instance.VillagerNamePool.FindNameAndEquivalents(
                                              refFirstName,
                                              true, !Identity.PhysicalIdentity.Female) ??
                                          TPSingleton<TownManager>.Instance.VillagerNamePool.GetRandomNameFromPool(true,
                                              !Identity.PhysicalIdentity.Female);
            }

            if (refLastName == string.Empty)
            {
                // A family member other than the couple's owner shares the owner's
                // LastNameAndEquivalents object. With no family, or for the owner, a random last
                // name is drawn.
                LastNameAndEquivalents = family != null && family.MarriedCouple.Owner != Identity.Villager
                    ? family.MarriedCouple.Owner.Identity.Names.LastNameAndEquivalents
                    : TPSingleton<TownManager>.Instance.VillagerNamePool.GetRandomNameFromPool(false, false);
            }
            else
            {

                LastNameAndEquivalents =
                    TPSingleton<TownManager>.Instance.VillagerNamePool.FindNameAndEquivalents(refLastName,
                        false, false) ??
                    TPSingleton<TownManager>.Instance.VillagerNamePool.GetRandomNameFromPool(false, false);
            }

            BakeNames();
        }

        /// <summary>
        /// Null-conditional calls leave a name null when its entry is missing, instead of throwing.
        /// </summary>
        public void BakeNames()
        {
            var currentLanguage = Localizer.language;
            FirstName = FirstNameAndEquivalents?.BakeName(currentLanguage);
            LastName = LastNameAndEquivalents?.BakeName(currentLanguage);
            this.currentLanguage = currentLanguage;
        }

        public void Init()
        {
            // Until this runs, language changes flag nothing. OnLocalize assumes both name entries
            // are already set.
            Localizer.onLocalize += OnLocalize;
        }
        string firstName;
        string lastName;

        /// <summary>
        /// A name is flagged only when the language differs from the one it was baked in and either
        /// it has an equivalent in the new language or it currently shows an equivalent that must
        /// revert to RomanName. A name with no equivalents stays unflagged.
        /// </summary>
        void OnLocalize()
        {
            var firstNameShouldLocalize =
                FirstNameAndEquivalents.HasAnEquivalentNameForLanguage(Localizer.language);
            var lastNameShouldLocalize =
                LastNameAndEquivalents.HasAnEquivalentNameForLanguage(Localizer.language);
            if (FirstNameAndEquivalents.CurrentLanguageUsed != Localizer.language)
            {
                if (firstNameShouldLocalize || FirstNameAndEquivalents.UsingAnEquivalentName)
                {
                    IsFirstNameDirty = true;
                }
            }

            if (LastNameAndEquivalents.CurrentLanguageUsed != Localizer.language)
            {
                if (lastNameShouldLocalize || LastNameAndEquivalents.UsingAnEquivalentName)
                {
                    IsLastNameDirty = true;
                }
            }

            if (IsFirstNameDirty || IsLastNameDirty)
            {
                OnVillagerNamesChanged?.Invoke();
            }
        }

        /// <summary>
        /// Starts with an empty handler, so invoking it works with no subscribers.
        /// </summary>
        public event Action OnVillagerNamesChanged = () => { };

        /// <summary>
        /// Any other payload type is ignored. Roman names missing from the pool fall back to random
        /// picks, so such a save still loads.
        /// </summary>
        public void Deserialize(ISerializedData serializedData)
        {
            if (serializedData is SerializedNames serializedFirstName)
            {
                FirstNameAndEquivalents =
                    TPSingleton<TownManager>.Instance.VillagerNamePool.FindNameAndEquivalents(
                        serializedFirstName.RomanFirstName, true,
                        !Identity.PhysicalIdentity.Female);
                LastNameAndEquivalents =
                    TPSingleton<TownManager>.Instance.VillagerNamePool.FindNameAndEquivalents(
                        serializedFirstName.RomanLastName, false,
                        false);
                if (FirstNameAndEquivalents == null)
                {
                    FirstNameAndEquivalents =
                        TPSingleton<TownManager>.Instance.VillagerNamePool.GetRandomNameFromPool(true,
                            !Identity.PhysicalIdentity.Female);
                }

                if (LastNameAndEquivalents == null)
                {
                    LastNameAndEquivalents =
                        TPSingleton<TownManager>.Instance.VillagerNamePool.GetRandomNameFromPool(false, false);
                }

                BakeNames();
            }
        }

        /// <summary>
        /// Stores only the roman forms; the equivalents are restored from the pool on load.
        /// </summary>
        public ISerializedData Serialize()
        {
            return new SerializedNames
            {
                RomanFirstName = FirstNameAndEquivalents.RomanName, RomanLastName = LastNameAndEquivalents.RomanName
            };
        }
    }
}
