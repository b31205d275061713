/*
 * Builds and holds a villager's identity: names, id, physical identity, sexual orientation and
 * portrait. Copy takes the template references from another Identity asset and makes a runtime
 * PhysicalIdentity from its template. InitId then sets sex, creates Names and, for a new villager,
 * picks names and forms Id. Init rolls orientation for a new villager, initialises the physical
 * identity and spawns the portrait on a grid slot. Serialize and Deserialize round-trip the id,
 * orientation, physical identity and roman names, and static console commands read or set
 * orientation, finding villagers through GetVillagerById.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FMODUnity;
using Framework;
using Framework.Save;
using Kingdom.Application.Generic;
using Kingdom.Run.Family;
using Kingdom.Run.Timing;
using Kingdom.Run.Town;
using Kingdom.Run.Villager.Identity.Portrait;
using Sirenix.OdinInspector;
using TPLib;
using TPLib.Debugging;
using TPLib.Debugging.Console;
using UnityEngine;
using UnityEngine.Serialization;
using Random = UnityEngine.Random;

namespace Kingdom.Run.Villager.Identity
{
    [CreateAssetMenu(fileName = "Identity 01", menuName = "Kingdom/Villager/Identity/New Identity")]
    public class Identity : SerializedScriptableObject, ISerializable
    {
        #region Classes and Structs

        /// <summary>
        /// Console parameter converters: each one rebuilds its Entries list from TownManager on
        /// every read, so the candidates match the villagers present at that moment.
        /// </summary>
        public class StringToFirstNameIdConverter : StringToStringCollectionEntryConverter
        {
            protected override System.Collections.Generic.List<string> Entries =>
                new(
                    TPSingleton<TownManager>.Instance.VillagerOwner.LivingVillagers.Select(villager => villager.Identity.FirstName));
        }

        public class StringToLastNameIdConverter : StringToStringCollectionEntryConverter
        {
            protected override System.Collections.Generic.List<string> Entries =>
                new(
                    TPSingleton<TownManager>.Instance.VillagerOwner.LivingVillagers.Select(villager => villager.Identity.LastName));
        }

        public class StringToVillagerIdConverter : StringToStringCollectionEntryConverter
        {
            protected override System.Collections.Generic.List<string> Entries =>
                new(TPSingleton<TownManager>.Instance.VillagerOwner.LivingVillagers.Select(villager => villager.Id));
        }

        /// <summary>
        /// Reads VillagersHistory instead of LivingVillagers and keeps only exiled entries.
        /// </summary>
        public class StringToVillagerExiledIdConverter : StringToStringCollectionEntryConverter
        {
            protected override System.Collections.Generic.List<string> Entries =>
                new(TPSingleton<TownManager>.Instance
                    .VillagerOwner.VillagersHistory.FindAll(villager => villager.IsExiled).Select(villager =>
                        villager.Id));
        }

        /// <summary>
        /// Save payload. SexualOrientationIndex holds the Sex enum cast to int, so reordering that
        /// enum changes how saved values load.
        /// </summary>
        public class IdentitySerialized : ISerializedData
        {

            public string Id { get; set; }
            public PhysicalIdentity.PhysicalIdentitySerialized
                PhysicalIdentitySerialize { get; set; }

            public int SexualOrientationIndex { get; set; }
            public Names.SerializedNames SerializedNames { get; set; }
        }

        public static class Constants
        {
            /// <summary>
            /// Portrait slot (x, y) maps to world position (-666 + -15·x, 15·y). For example, slot
            /// (2, 1) lands at (-696, 15).
            /// </summary>
            public const float PortraitsOffsetDistance = -666f;
            public const float PortraitsGridXSize = -15f;
            public const float PortraitsGridYSize = 15f;
        }

        #endregion

        /// <summary>
        /// Template asset. The runtime PhysicalIdentity property is a separate instance that Copy
        /// fills from it.
        /// </summary>
        [SerializeField, FormerlySerializedAs("physicalIdentity")]
        PhysicalIdentity refPhysicalIdentity;

        /// <summary>
        /// Weight per Sex, which InitSexualOrientation reads to draw the orientation.
        /// </summary>
        [SerializeField]
        Dictionary<PhysicalIdentity.Sex, int> refWeightedSexualOrientation;

        public Names Names { get; set; }

        public string FirstName => Names.FirstName;
        public string FullName => FirstName + " " + LastName;
        public string Id { get; private set; }
        public string LastName => Names.LastName;
        public PhysicalIdentity PhysicalIdentity { get; private set; }

        public VillagerPortraitRenderer Portrait { get; private set; }

        public PhysicalIdentity.Sex SexualOrientation { get; private set; }

        public Villager Villager { get; set; }

        /// <summary>
        /// An empty reference name makes Names.SetNames pick a random name from the pool.
        /// </summary>
        [SerializeField, FormerlySerializedAs("firstName")]
        string refFirstName = string.Empty;

        [SerializeField, FormerlySerializedAs("lastName")]
        string refLastName = string.Empty;

        /// <summary>
        /// Copies template references, not runtime state. The orientation dictionary is shared by
        /// reference. PhysicalIdentity is created only when the source has a template; otherwise
        /// InitId or Deserialize create it later.
        /// </summary>
        public void Copy(Identity identityToCopy)
        {
            if (identityToCopy.refPhysicalIdentity != null)
            {
                refPhysicalIdentity = identityToCopy.refPhysicalIdentity;
                PhysicalIdentity = CreateInstance<PhysicalIdentity>();
                PhysicalIdentity.Copy(identityToCopy.refPhysicalIdentity);
            }

            refFirstName = identityToCopy.refFirstName;
            refLastName = identityToCopy.refLastName;
            refWeightedSexualOrientation = identityToCopy.refWeightedSexualOrientation;
        }


        /// <summary>
        /// PhysicalIdentity must already exist. Loading a save skips the orientation roll because
        /// Deserialize restores it. Each call instantiates a new portrait under TownManager's
        /// portrait parent.
        /// </summary>
        public void Init(IdentitySerialized save = null)
        {
            if (save == null)
            {
                InitSexualOrientation();
            }

            PhysicalIdentity.Identity = this;
            PhysicalIdentity.Init(save?.PhysicalIdentitySerialize);
            Portrait = Instantiate(TownManager.Instance.PortraitRendererPrefab,
                TownManager.Instance.PortraitParent);
            // PortraitsOrganizer supplies the grid slot, and Constants turn it into a world
            // position.
            var availablePortraitPosition = PortraitsOrganizer.GetAvailablePosition();
            Portrait.transform.position = new Vector2(Constants.PortraitsOffsetDistance +
                                                      (Constants.PortraitsGridXSize * availablePortraitPosition.x),
                Constants.PortraitsGridYSize * availablePortraitPosition.y);
        }


        /// <summary>
        /// InitSex runs before names are chosen because SetNames reads Female to pick a first name.
        /// With a save, names and Id are left for Deserialize to fill.
        /// </summary>
        public void InitId(IdentitySerialized save = null)
        {
            if (PhysicalIdentity == null)
            {
                PhysicalIdentity = CreateInstance<PhysicalIdentity>();
            }

            PhysicalIdentity.InitSex(save?.PhysicalIdentitySerialize);
            Names = new Names { Identity = this };
            Names.Init();
            if (save == null)
            {
                // Villager must be set beforehand, since its Family can supply the last name.
                Names.SetNames(Villager.Family, refFirstName, refLastName);
                // Id joins both roman names with the Unity instance id. For example, Ada, Moss and
                // instance id 4120 give AdaMoss4120, so villagers that share both names still get
                // different ids.
                Id =
                    $"{Names.FirstNameAndEquivalents.RomanName}{Names.LastNameAndEquivalents.RomanName}{GetInstanceID()}";
            }

        }

        /// <summary>
        /// Weighted random draw over refWeightedSexualOrientation.
        /// </summary>
        public void InitSexualOrientation() =>
            SexualOrientation = refWeightedSexualOrientation.PickElementWithWeight<PhysicalIdentity.Sex>();

        public override string ToString() => FirstName + " " + LastName + " " + PhysicalIdentity;

        #region Cheats

        [DevConsoleCommand("IdentityOrientationGet", Options = DevConsoleCommandOptions.AcceptEmptyParameter)]
        public static void DBG_IdentityOrientationGet(
            [StringConverter(typeof(StringToVillagerIdConverter))] string villagerId = null)
        {
            // A null id targets the villager currently open in the villager popup.
            var villager = villagerId == null
                ? TPSingleton<UILinker>.Instance.VillagerPopup.Villager
                : GetVillagerById(villagerId);
            if (villager == null)
            {
                TPSingleton<DebugManager>.Instance.LogDevConsoleError($"The villager {villagerId} does not exist.");
                return;
            }

            TPSingleton<DebugManager>.Instance.LogDevConsole(
                $"{villager.Id} sexual orientation: {villager.Identity.SexualOrientation}.");
        }

        [DevConsoleCommand("IdentityOrientationSet", Options = DevConsoleCommandOptions.AcceptEmptyParameter)]
        public static void DBG_IdentityOrientationSet(
            [StringConverter(typeof(StringToVillagerIdConverter))] string villagerId = null,
            PhysicalIdentity.Sex sex = PhysicalIdentity.Sex.Both)
        {
            var villager = villagerId == null
                ? TPSingleton<UILinker>.Instance.VillagerPopup.Villager
                : GetVillagerById(villagerId);
            if (villager == null)
            {
                TPSingleton<DebugManager>.Instance.LogDevConsoleError($"The villager {villagerId} does not exist.");
                return;
            }

            // Sets the value directly and raises no event.
            villager.Identity.SexualOrientation = sex;
        }

        #endregion

        /// <summary>
        /// Searches living villagers only. An empty id or a missing match logs an error and returns
        /// null.
        /// </summary>
        public static Villager GetVillagerById(string villagerId)
        {
            if (villagerId == string.Empty)
            {
                TPSingleton<DebugManager>.Instance.LogDevConsoleError("The villager id is empty.");
                return null;
            }

            var villager =
                TPSingleton<TownManager>.Instance.VillagerOwner.LivingVillagers.Find(villager =>
                    villager.Id == villagerId);
            if (villager == null)
            {
                TPSingleton<DebugManager>.Instance.LogDevConsoleError($"The villager {villagerId} does not exist.");
            }

            return villager;
        }

        /// <summary>
        /// Rerolls the identity in place: a new Names object and Id, a new orientation, then the
        /// physical reset.
        /// </summary>
        public void Reset()
        {
            InitId(null);
            InitSexualOrientation();
            PhysicalIdentity.Reset();
        }

        public ISerializedData Serialize()
        {
            return new IdentitySerialized
            {
                Id = Id,
                PhysicalIdentitySerialize = PhysicalIdentity.Serialize() as PhysicalIdentity.PhysicalIdentitySerialized,
                SexualOrientationIndex = (int)SexualOrientation,
                SerializedNames = Names.Serialize() as Names.SerializedNames
            };
        }

        /// <summary>
        /// PhysicalIdentity is restored before Names because Names.Deserialize reads Female for its
        /// first-name lookup. Names must already exist, as created by InitId.
        /// </summary>
        public void Deserialize(ISerializedData serializedData)
        {
            var identitySerialized = serializedData as IdentitySerialized;
            Id = identitySerialized.Id;
            SexualOrientation = (PhysicalIdentity.Sex)identitySerialized.SexualOrientationIndex;
            if (PhysicalIdentity == null)
            {
                PhysicalIdentity = CreateInstance<PhysicalIdentity>();
            }

            PhysicalIdentity.Deserialize(identitySerialized.PhysicalIdentitySerialize);
            Names.Deserialize(identitySerialized.SerializedNames);
        }
    }
}
