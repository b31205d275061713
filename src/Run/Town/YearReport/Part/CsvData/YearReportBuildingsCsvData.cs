/*
 * Holds the names of buildings built in one report year and moves them to and from JSON with
 * Unity's JsonUtility, which writes the serialized buildingsBuilt field and not the property.
 */
using System.Collections.Generic;
using UnityEngine;
namespace Kingdom.Run.Town.YearReport.Part.CsvData {
	/// <summary>
	///     Buildings built data specific instance
	/// </summary>
	public class YearReportBuildingsCsvData : YearReportCsvData {
		[SerializeField] private List< string > buildingsBuilt = new();

		public List< string > BuildingsBuilt => buildingsBuilt;
		/// <summary>
		/// Appends the names to the current list without clearing it; call Reset first to start
		/// from an empty list.
		/// </summary>
		public void Init( List< string > buildings ) {
			for( int i = 0; i < buildings.Count; i++ ) {
				buildingsBuilt.Add( buildings[i] );
			}
		}

		public          override void   InitFromJson( string json ) {
			var newDates = JsonUtility.FromJson< YearReportBuildingsCsvData >( json );
			buildingsBuilt = newDates.buildingsBuilt;
		}

		public override void Reset() {
			if( buildingsBuilt is null ) {
				buildingsBuilt = new List< string >();
			} else {
				buildingsBuilt.Clear();
			}
		}

		public override string ToJsonFormat() { return JsonUtility.ToJson( this ); }
	}
}
