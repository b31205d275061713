using System.Collections.Generic;
using Kingdom.Run.Town.YearReport.Part.CsvData;
using UnityEngine;
namespace Kingdom.Run.Town.YearReport.Part.CsvPart {
	[CreateAssetMenu( fileName = "Csv Services", menuName = "Kingdom/Year Report/Csv/Services" )]
	public class YearReportCsvServicesPart : YearReportCsvPart {
		/// <summary>
		/// One row per service, labelled from the first year that has it; later years are matched by position.
		/// </summary>
		public override void CompileCsvPart( string separator ) {
			AddCsvLine( " " + YearReportTextsOwner.GetText( YearReportHeaderTextId ) );

			if( HasAnyData() ) {
				YearReportServicesCsvData servicesData;
				List< CsvLineUnformatted > lines = new List < CsvLineUnformatted >();

				for( int year = 0; year < YearsData.Count; year++ ) {
					servicesData = YearsData[year] as YearReportServicesCsvData;

					// Later years must list services in the first year's order; extra entries
					// add rows and missing ones shorten rows.
					for( int j = 0; j < servicesData.ServicesAmounts.Count; j++ ) {
						// First year we create the lines
						if( year == 0 ) {
							lines.Add( new CsvLineUnformatted( servicesData.ServicesAmounts[j].Text, servicesData.ServicesAmounts[j].Amount.ToString() ) );
						}

						// then we add the values
						else {
							if( j >= lines.Count ) {
								lines.Add( new CsvLineUnformatted( servicesData.ServicesAmounts[j].Text, string.Empty ) );
								for( int k = 1; k < year; k++ ) {
									lines[j].AddValue( string.Empty );
								}
							}
							lines[j].AddValue( servicesData.ServicesAmounts[j].Amount.ToString() );
						}
					}
				}

				// And finally, export to the CSV format
				for( int year = 0; year < lines.Count; year++ ) {
					AddCsvLine( lines[year].ToCsvFormat( separator ) );
				}

				AddCsvLine( string.Empty );
			}
		}

		public override void ImportDataFromJson( string jsonReportPart ) {
			if( jsonReportPart != string.Empty ) {
				// Each non-empty part adds one year column; import is then closed until reset.
				var newResourcesData = JsonUtility.FromJson< YearReportServicesCsvData >( jsonReportPart );
				YearsData.Add( newResourcesData );
				CanImportDataFromReport = false;
			}
		}
	}
}
