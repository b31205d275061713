/*
 * Writes the buildings section of the year report CSV: a header line, then a row of building
 * counts and a row of building names. Each row has one column per imported year, in import order,
 * and each ImportDataFromJson call adds one year.
 */
using System.Collections.Generic;
using Kingdom.Run.Town.YearReport.Part.CsvData;
using UnityEngine;
namespace Kingdom.Run.Town.YearReport.Part.CsvPart {
	[CreateAssetMenu( fileName = "Csv Buildings", menuName = "Kingdom/Year Report/Csv/Buildings" )]
	public class YearReportCsvBuildingsPart : YearReportCsvPart {
		[SerializeField] private string buildingsNbTextId;

		[SerializeField] private string buildingsListTextId;

		public override void CompileCsvPart( string separator ) {
			// The header is written even when no year has data, and the leading space is part of
			// the line.
			AddCsvLine( " " + YearReportTextsOwner.GetText( YearReportHeaderTextId ) );

			if( HasAnyData() ) {
				YearReportBuildingsCsvData buildingsData;
				var buildingsNb       = new CsvLineUnformatted( CsvTextsOwner.GetText( buildingsNbTextId ) );
				var buildingsList     = new CsvLineUnformatted( CsvTextsOwner.GetText( buildingsListTextId ) );
				for( int i = 0; i < YearsData.Count; i++ ) {
					buildingsData = YearsData[i] as YearReportBuildingsCsvData;

					buildingsNb.AddValue( buildingsData.BuildingsBuilt.Count.ToString() );
					buildingsList.AddValue( GetBuildingsListAsStr( buildingsData.BuildingsBuilt ) );
				}

				AddCsvLine( buildingsNb.ToCsvFormat( separator ) );
				AddCsvLine( buildingsList.ToCsvFormat( separator ) );
				AddCsvLine( string.Empty );
			}
		}

		/// <summary>
		/// An empty string adds nothing; otherwise one year is appended and further imports are
		/// flagged as not allowed.
		/// </summary>
		public override void ImportDataFromJson( string jsonReportPart ) {
			if( jsonReportPart != string.Empty ) {
				var newBuildingsData = JsonUtility.FromJson< YearReportBuildingsCsvData >( jsonReportPart );
				YearsData.Add( newBuildingsData );
				CanImportDataFromReport = false;
			}
		}

		/// <summary>
		/// Joins the names with newlines and wraps the result in double quotes so the list stays in
		/// one cell. For example, Mill and Farm become two lines inside one pair of quotes, while
		/// an empty list gives an empty, unquoted string.
		/// </summary>
		protected string GetBuildingsListAsStr( List < string > buildingsList ) {
			string temp = string.Empty;

			if( buildingsList.Count > 0 ) {
				for( int i = 0; i < buildingsList.Count; i++ ) {
					temp += buildingsList[i];
					if( ( i + 1 ) < buildingsList.Count ) {
						temp += "\n";
					}
				}

				temp = SurroundTextWithDoubleQuotes( temp );
			}

			return temp;
		}
	}
}
