/*
 * Holds a villager's sex and owns its aging and portrait data, saving and restoring them through
 * the save framework. Copy turns an authored asset into a runtime instance. It builds fresh
 * PhysicalAging and PortraitIdentity objects from the authored ones and links them back here. Init
 * or Deserialize then fills those objects, so Copy or Deserialize must run before Init, ToString
 * or Reset. For a new villager InitSex decides Female; for a loaded one Deserialize reads it from
 * the save.
 */
namespace Kingdom.Run.Villager.Identity
{
	[UnityEngine.CreateAssetMenu(menuName="Kingdom/Villager/Identity/New PhysicalIdentity", fileName="PhysicalIdentity 01", order=0)]
	public class PhysicalIdentity : Sirenix.OdinInspector.SerializedScriptableObject, Framework.Save.ISerializable
	{
		public Identity Identity { get; set; }
		public Kingdom.Run.Villager.Identity.PortraitIdentity PortraitIdentity { get; private set; }
		public bool Female { get; private set; }
		/// <summary>
		/// Maps the Female flag to Male or Female only, so None and Both never come out of this
		/// property.
		/// </summary>
		public Kingdom.Run.Villager.Identity.PhysicalIdentity.Sex VillagerSex
		{
			get
			{
				if (!this.Female) return Kingdom.Run.Villager.Identity.PhysicalIdentity.Sex.Male;
				return Kingdom.Run.Villager.Identity.PhysicalIdentity.Sex.Female;
			}
		}

		/// <summary>
		/// When true, InitSex uses the authored female value instead of a random coin flip.
		/// </summary>
		[UnityEngine.SerializeField] bool isSexDetermined;
		[UnityEngine.SerializeField] bool female = true;
		[UnityEngine.SerializeField] Kingdom.Run.Villager.Identity.PhysicalAging physicalAging;
		[UnityEngine.SerializeField] Kingdom.Run.Villager.Identity.PortraitIdentity portraitIdentity;
		public Kingdom.Run.Villager.Identity.PhysicalAging PhysicalAging { get; private set; }
		/// <summary>
		/// Builds a localization key from the enum name; None is shown as Both, so Sex.None and
		/// Sex.Both read the same key.
		/// </summary>
		public static string GetSexLoca(Kingdom.Run.Villager.Identity.PhysicalIdentity.Sex sex)
		{
			return TPLib.Localization.Localizer.Get("DatingPopup_Gender_" + ((sex == Kingdom.Run.Villager.Identity.PhysicalIdentity.Sex.None) ? Kingdom.Run.Villager.Identity.PhysicalIdentity.Sex.Both : sex).ToString());
		}
		public void Copy(Kingdom.Run.Villager.Identity.PhysicalIdentity physicalIdentityToCopy)
		{
			this.isSexDetermined = physicalIdentityToCopy.isSexDetermined;
			this.female = physicalIdentityToCopy.female;
			// The authored references are shared, but the runtime objects are new instances copied
			// from them and linked back to this identity. A null source part leaves this side's
			// runtime object as it was.
			if (physicalIdentityToCopy.physicalAging != null)
			{
				this.physicalAging = physicalIdentityToCopy.physicalAging;
				this.PhysicalAging = new Kingdom.Run.Villager.Identity.PhysicalAging();
				this.PhysicalAging.Copy(this.physicalAging);
				this.PhysicalAging.PhysicalIdentity = this;
			}
			if (physicalIdentityToCopy.portraitIdentity != null)
			{
				this.portraitIdentity = physicalIdentityToCopy.portraitIdentity;
				this.PortraitIdentity = new Kingdom.Run.Villager.Identity.PortraitIdentity();
				this.PortraitIdentity.Copy(physicalIdentityToCopy.portraitIdentity);
				this.PortraitIdentity.PhysicalIdentity = this;
			}
		}
		/// <summary>
		/// Expects PhysicalAging and PortraitIdentity to exist already; with a null save each part
		/// starts fresh instead of loading.
		/// </summary>
		public void Init(Kingdom.Run.Villager.Identity.PhysicalIdentity.PhysicalIdentitySerialized save = default(Kingdom.Run.Villager.Identity.PhysicalIdentity.PhysicalIdentitySerialized))
		{
			this.PhysicalAging.Init(save != null ? save.PhysicalAging : null, false);
			this.PortraitIdentity.Init(save != null ? save.PortraitIdentity : null);
		}
		public void InitSex(Kingdom.Run.Villager.Identity.PhysicalIdentity.PhysicalIdentitySerialized save = default(Kingdom.Run.Villager.Identity.PhysicalIdentity.PhysicalIdentitySerialized))
		{
			// With a save, Female is left alone because Deserialize has already set it from the
			// saved value.
			if (save == null)
			{
				this.Female = this.isSexDetermined ? this.female : Framework.Extensions.RandomBool();
			}
		}
		public override string ToString()
		{
			return string.Format("{0}y {1}", this.PhysicalAging.Age, (this.Female) ? "(F)" : "(M)");
		}
		/// <summary>
		/// Re-initialises aging with no save and the reset flag and resets the portrait, while sex
		/// stays unchanged.
		/// </summary>
		public void Reset()
		{
			this.PhysicalAging.Init(null, true);
			this.PortraitIdentity.Reset();
		}
		public void Deserialize(Framework.Save.ISerializedData serializedData)
		{
			var physicalIdentityData = serializedData as Kingdom.Run.Villager.Identity.PhysicalIdentity.PhysicalIdentitySerialized;
			this.Female = physicalIdentityData.Female;
			// Missing runtime parts are created here, so loading also works on an instance that
			// Copy never filled.
			if (this.PhysicalAging == null) this.PhysicalAging = new Kingdom.Run.Villager.Identity.PhysicalAging();
			this.PhysicalAging.Deserialize(physicalIdentityData.PhysicalAging);
			if (this.PortraitIdentity == null) this.PortraitIdentity = new Kingdom.Run.Villager.Identity.PortraitIdentity();
			this.PortraitIdentity.Deserialize(physicalIdentityData.PortraitIdentity);
		}
		public Framework.Save.ISerializedData Serialize()
		{
			return new Kingdom.Run.Villager.Identity.PhysicalIdentity.PhysicalIdentitySerialized
			{
				Female = Female,
				PortraitIdentity = this.PortraitIdentity.Serialize() as Kingdom.Run.Villager.Identity.PortraitIdentity.PortraitIdentitySerialized,
				PhysicalAging = this.PhysicalAging.Serialize() as Kingdom.Run.Villager.Identity.PhysicalAging.PhysicalAgingSerialized
			};
		}

		/// <summary>
		/// None is -1, so Female, Male and Both are 0, 1 and 2.
		/// </summary>
		public enum Sex
		{
			None = -1,
			Female,
			Male,
			Both
		}

		public class PhysicalIdentitySerialized : Framework.Save.ISerializedData
		{
			public bool Female { get; set; }
			public Kingdom.Run.Villager.Identity.PortraitIdentity.PortraitIdentitySerialized PortraitIdentity { get; set; }
			public Kingdom.Run.Villager.Identity.PhysicalAging.PhysicalAgingSerialized PhysicalAging { get; set; }
		}
	}
}
