using System.Collections.Generic;
using Kingdom.Run.Town.YearReport.Part.CsvData;
using UnityEngine;
namespace Kingdom.Run.Town.YearReport.Part.CsvPart {
	[CreateAssetMenu( fileName = "Csv Resources", menuName = "Kingdom/Year Report/Csv/Resources" )]
	public class YearReportCsvResourcesPart : YearReportCsvPart {
		/// <summary>
		/// One row per resource, labelled from the first year that has it; later years are matched by
		/// position, not by name.
		/// </summary>
		public override void CompileCsvPart( string separator ) {
			AddCsvLine( " " + YearReportTextsOwner.GetText( YearReportHeaderTextId ) );

			if( HasAnyData() ) {
				YearReportResourcesCsvData resourcesData;
				List< CsvLineUnformatted > lines = new List < CsvLineUnformatted >();

				for( int year = 0; year < YearsData.Count; year++ ) {
					resourcesData = YearsData[year] as YearReportResourcesCsvData;

					// Later years need the same resources in the same order: more entries than the
					// first year add rows, fewer leave the row short.
					for( int j = 0; j < resourcesData.ResourcesAmounts.Count; j++ ) {
						// First year we create the lines
						if( year == 0 ) {
							lines.Add( new CsvLineUnformatted( resourcesData.ResourcesAmounts[j].Text, resourcesData.ResourcesAmounts[j].Amount.ToString() ) );
						}

						// then we add the values
						else {
							if( j >= lines.Count ) {
								lines.Add( new CsvLineUnformatted( resourcesData.ResourcesAmounts[j].Text, string.Empty ) );
								for( int k = 1; k < year; k++ ) {
									lines[j].AddValue( string.Empty );
								}
							}
							lines[j].AddValue( resourcesData.ResourcesAmounts[j].Amount.ToString() );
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
				var newResourcesData = JsonUtility.FromJson< YearReportResourcesCsvData >( jsonReportPart );
				YearsData.Add( newResourcesData );
				CanImportDataFromReport = false;
			}
		}
	}
}
