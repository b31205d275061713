/*
 * Writes the houses section of the year report CSV: a header line, then a houses row and a
 * homeless row, closed by a blank line. Each row is labelled from an inspector text id and holds
 * one cell per imported year, in import order.
 */
using Kingdom.Run.Town.YearReport.Part.CsvData;
using UnityEngine;
namespace Kingdom.Run.Town.YearReport.Part.CsvPart {
	[CreateAssetMenu( fileName = "Csv Houses", menuName = "Kingdom/Year Report/Csv/Houses" )]
	public class YearReportCsvHousesPart : YearReportCsvPart {
		[SerializeField] private string housesNbTextId;

		[SerializeField] private string homelessNbTextId;

		public override void CompileCsvPart( string separator ) {
			AddCsvLine( " " + YearReportTextsOwner.GetText( YearReportHeaderTextId ) );

			if( HasAnyData() ) {
				YearReportHousesCsvData housesData;
				var housesNb   = new CsvLineUnformatted( CsvTextsOwner.GetText( housesNbTextId ) );
				var homelessNb = new CsvLineUnformatted( CsvTextsOwner.GetText( homelessNbTextId ) );

				for( int i = 0; i < YearsData.Count; i++ ) {
					housesData = YearsData[i] as YearReportHousesCsvData;
					housesNb.AddValue( housesData.HousesNb.ToString() );
					homelessNb.AddValue( housesData.HomelessNb.ToString() );
				}

				AddCsvLine( housesNb.ToCsvFormat( separator ) );
				AddCsvLine( homelessNb.ToCsvFormat( separator ) );
				AddCsvLine( string.Empty );
			}
		}


		/// <summary>
		/// An empty string is ignored; otherwise the parsed year is appended and
		/// CanImportDataFromReport stays false until ResetCanImportData.
		/// </summary>
		public override void ImportDataFromJson( string jsonReportPart ) {
			if( jsonReportPart != string.Empty ) {
				var newHousesData = JsonUtility.FromJson< YearReportHousesCsvData >( jsonReportPart );
				YearsData.Add( newHousesData );
				CanImportDataFromReport = false;
			}
		}
	}
}
