/*
 * Holds one year's villager statistics for the report. Births, deaths, villagers and weddings are
 * YearReportPartIntData counters, alongside adult, female and male counts and per-class amounts.
 * DeepCopy and the two Init overloads build instances, and Serialize and Deserialize move the
 * values through the nested serialized class. The reset methods clear only the births, deaths and
 * weddings counters.
 */
using System.Collections.Generic;
using Framework.Save;
using Kingdom.Run.Town.YearReport.Part.CsvData;
namespace Kingdom.Run.Town.YearReport.Part {
	public class YearReportVillagersPartData : YearReportPartData {
		public YearReportPartIntData BirthsNb { get; protected set; } = new();

		/// <summary>
		/// Each entry pairs a class label with its amount, and the order is kept as given.
		/// </summary>
		public List< CsvDataTextAndAmount > ClassesAmounts { get; set; } = new();

		public YearReportPartIntData DeathsNb { get; protected set; } = new();

		public YearReportPartIntData VillagersNb { get; protected set; } = new();

		public YearReportPartIntData WeddingsNb { get; protected set; } = new();

		public int AdultsNb { get; set; }

		public int FemalesNb { get; set; }

		public int MalesNb { get; set; }

		/// <summary>
		/// Copies each class entry and each counter through its own DeepCopy, so the copy shares no
		/// class entry with this instance. A null or empty class list becomes a new empty list.
		/// </summary>
		public override YearReportPartData DeepCopy() {
			YearReportVillagersPartData yearReportVillagersPartData = new();

			List< CsvDataTextAndAmount > classes = new();
			if( ClassesAmounts is not null && ClassesAmounts.Count > 0 ) {
				for( int i = 0; i < ClassesAmounts.Count; i++ ) {
					classes.Add( ClassesAmounts[i].DeepCopy() );
				}
			}

			yearReportVillagersPartData.Init( Id,
											  AdultsNb,
											  BirthsNb.DeepCopy(),
											  classes,
											  DeathsNb.DeepCopy(),
											  FemalesNb,
											  MalesNb,
											  VillagersNb.DeepCopy(),
											  WeddingsNb.DeepCopy() );

			return yearReportVillagersPartData;
		}

		/// <summary>
		/// Assigns the given objects directly, so the caller's list and counters become this
		/// instance's.
		/// </summary>
		public void Init( string                     id,
						  int                        adults,
						  YearReportPartIntData      births,
						  List< CsvDataTextAndAmount > classes,
						  YearReportPartIntData      deaths,
						  int                        females,
						  int                        males,
						  YearReportPartIntData      villagers,
						  YearReportPartIntData      weddings ) {
			Id            = id;
			AdultsNb      = adults;
			BirthsNb      = births;
			ClassesAmounts = classes;
			DeathsNb      = deaths;
			FemalesNb     = females;
			MalesNb       = males;
			VillagersNb   = villagers;
			WeddingsNb    = weddings;
		}

		/// <summary>
		/// Sets only the id, counts and classes; the counters keep their current values.
		/// </summary>
		public void Init( string                     id,
						  int                        adults,
						  List< CsvDataTextAndAmount > classes,
						  int                        females,
						  int                        males ) {
			Id             = id;
			AdultsNb       = adults;
			ClassesAmounts = classes;
			FemalesNb      = females;
			MalesNb        = males;
		}

		public override YearReportPartData NewInstance() { return new YearReportVillagersPartData(); }

		/// <summary>
		/// Does nothing; per-year clearing goes through ResetCurrentYearData and ResetAllYearsData.
		/// </summary>
		public override void Reset() {
		}

		/// <summary>
		/// VillagersNb is left untouched here and in ResetCurrentYearData.
		/// </summary>
		public override void ResetAllYearsData() {
			BirthsNb.ResetAllYears();
			DeathsNb.ResetAllYears();
			WeddingsNb.ResetAllYears();
		}

		public override void ResetCurrentYearData() {
			BirthsNb.ResetCurrentYear();
			DeathsNb.ResetCurrentYear();
			WeddingsNb.ResetCurrentYear();
		}

		#region overrides

		/// <summary>
		/// Example: id v1 with births 3 and 10 and one class Farmer at 4 gives "id: v1, birthsNb,
		/// current: 3 (10), class: Farmer, nb: 4".
		/// </summary>
		public override string DebugInfo() {
			string debugInfo = string.Empty;

			debugInfo = string.Format( "id: {0}, birthsNb, current: {1} ({2})",
									   Id,
									   BirthsNb.CurrentYearData,
									   BirthsNb.AllYearsData );

			// DeepCopy, the initialiser and Deserialize keep ClassesAmounts non-null.
			for( int i = 0; i < ClassesAmounts.Count; i++ ) {
				debugInfo += string.Format( ", class: {0}, nb: {1}",
											ClassesAmounts[i].Text,
											ClassesAmounts[i].Amount );
			}

			return debugInfo;
		}

		#endregion

		/// <summary>
		/// The class list is handed over as the same list instance, not a copy.
		/// </summary>
		public override ISerializedData Serialize() {
			return new YearReportVillagersPartDataSerialized {
																 Id             = Id,
																 AdultsNb       = AdultsNb,
																 BirthsNb       = BirthsNb,
																 DeathsNb       = DeathsNb,
																 FemalesNb      = FemalesNb,
																 MalesNb        = MalesNb,
																 VillagersNb    = VillagersNb,
																 WeddingsNb     = WeddingsNb,
																 ClassesAmounts = ClassesAmounts
															 };
		}

		/// <summary>
		/// Data of any other type is ignored and leaves this instance unchanged; a missing class
		/// list becomes an empty one.
		/// </summary>
		public override void Deserialize( ISerializedData serializedData ) {
			if( serializedData is YearReportVillagersPartDataSerialized dataSerialized ) {
				Id             = dataSerialized.Id;
				AdultsNb       = dataSerialized.AdultsNb;
				BirthsNb       = dataSerialized.BirthsNb;
				DeathsNb       = dataSerialized.DeathsNb;
				FemalesNb      = dataSerialized.FemalesNb;
				MalesNb        = dataSerialized.MalesNb;
				VillagersNb    = dataSerialized.VillagersNb;
				WeddingsNb     = dataSerialized.WeddingsNb;
				ClassesAmounts = dataSerialized.ClassesAmounts ?? new();
			}
		}

		/// <summary>
		/// Save form of the villager data; CreateInstance returns a new, empty
		/// YearReportVillagersPartData.
		/// </summary>
		public class YearReportVillagersPartDataSerialized : YearReportPartDataSerialized {
			public                  int                            AdultsNb       { get; set; }
			public                  YearReportPartIntData          BirthsNb       { get; set; }
			public                  List< CsvDataTextAndAmount > ClassesAmounts { get; set; }
			public                  YearReportPartIntData          DeathsNb       { get; set; }
			public                  int                            FemalesNb      { get; set; }
			public                  int                            MalesNb        { get; set; }
			public                  YearReportPartIntData          VillagersNb    { get; set; }
			public                  YearReportPartIntData          WeddingsNb     { get; set; }
			public override YearReportPartData CreateInstance() { return new YearReportVillagersPartData(); }
		}
	}
}
