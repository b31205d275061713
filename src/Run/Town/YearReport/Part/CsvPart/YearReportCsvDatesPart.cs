/*
 * Writes the dates section of the year report CSV: after a header line come twelve rows. Each row
 * opens with a label looked up from an inspector text id and then holds one cell per imported
 * year. Most statistics come in pairs, a current-year row and an all-years row read from the same
 * counter, while the produced-resources row holds one quoted, multi-line cell per year. Each
 * ImportDataFromJson call adds one year's data, and rows are written in the order of the csvLines
 * list.
 */
using System.Collections.Generic;
using Kingdom.Run.Town.YearReport.Part.CsvData;
using UnityEngine;
namespace Kingdom.Run.Town.YearReport.Part.CsvPart {
	[CreateAssetMenu( fileName = "Csv Dates", menuName = "Kingdom/Year Report/Csv/Dates" )]
	public class YearReportCsvDatesPart : YearReportCsvPart {
		#region inspector

		/// <summary>
		/// These text ids are resolved through CsvTextsOwner into row labels.
		/// producedResourceNbTextId is different: it is the format used for each resource entry
		/// inside a cell.
		/// </summary>
		[SerializeField] private string datesStartedNbTextId;

		[SerializeField] private string allYearsDatesStartedNbTextId;

		[SerializeField] private string datesFailedNbTextId;

		[SerializeField] private string allYearsDatesFailedNbTextId;

		[SerializeField] private string datesFailedPassivelyNbTextId;

		[SerializeField] private string allYearsDatesFailedPassivelyNbTextId;

		[SerializeField] private string marriedCouplesNbTextId;

		[SerializeField] private string producedResourceNbTextId;

		[SerializeField] private string allProducedResourcesNbTextId;

		[SerializeField] private string separatedCouplesNbTextId;

		[SerializeField] private string allYearsSeparatedCouplesdNbTextId;

		[SerializeField] private string separatedCouplesByDeathNbTextId;

		[SerializeField] private string allYearsSeparatedCouplesByDeathNbTextId;

		#endregion

		public override void CompileCsvPart( string separator ) {
			// The header is written even when there is no data.
			AddCsvLine( " " + YearReportTextsOwner.GetText( YearReportHeaderTextId ) );

			if( HasAnyData() ) {
				YearReportDatesCsvData datesData;

				var datesStartedNb                      = new CsvLineUnformatted( CsvTextsOwner.GetText( datesStartedNbTextId ) );
				var allYearsDatesStartedNb              = new CsvLineUnformatted( CsvTextsOwner.GetText( allYearsDatesStartedNbTextId ) );
				var datesFailedNb                       = new CsvLineUnformatted( CsvTextsOwner.GetText( datesFailedNbTextId ) );
				var allYearsDatesFailedNb               = new CsvLineUnformatted( CsvTextsOwner.GetText( allYearsDatesFailedNbTextId ) );
				var datesFailedPassivelyNb              = new CsvLineUnformatted( CsvTextsOwner.GetText( datesFailedPassivelyNbTextId ) );
				var allYearsDatesFailedPassivelyNb      = new CsvLineUnformatted( CsvTextsOwner.GetText( allYearsDatesFailedPassivelyNbTextId ) );
				var marriedCouplesNb                    = new CsvLineUnformatted( CsvTextsOwner.GetText( marriedCouplesNbTextId ) );
				var allProducedResourcesNb              = new CsvLineUnformatted( CsvTextsOwner.GetText( allProducedResourcesNbTextId ) );
				var separatedCouplesNb                  = new CsvLineUnformatted( CsvTextsOwner.GetText( separatedCouplesNbTextId ) );
				var allYearsSeparatedCouplesNb          = new CsvLineUnformatted( CsvTextsOwner.GetText( allYearsSeparatedCouplesdNbTextId ) );
				var separatedCouplesNbByDeath           = new CsvLineUnformatted( CsvTextsOwner.GetText( separatedCouplesByDeathNbTextId ) );
				var allYearsSeparatedCouplesNbByDeath   = new CsvLineUnformatted( CsvTextsOwner.GetText( allYearsSeparatedCouplesByDeathNbTextId ) );

				// Sets the output order of the rows; a row left out of this list would be filled
				// but never written.
				List< CsvLineUnformatted > csvLines = new() {
																datesStartedNb,
																allYearsDatesStartedNb,
																datesFailedNb,
																allYearsDatesFailedNb,
																datesFailedPassivelyNb,
																allYearsDatesFailedPassivelyNb,
																marriedCouplesNb,
																allProducedResourcesNb,
																separatedCouplesNb,
																allYearsSeparatedCouplesNb,
																separatedCouplesNbByDeath,
																allYearsSeparatedCouplesNbByDeath
															};

				// Each pass appends one cell to every row, so column n of every row is year n of
				// YearsData. Entries must be YearReportDatesCsvData.
				for( int i = 0; i < YearsData.Count; i++ ) {
					datesData = YearsData[i] as YearReportDatesCsvData;

					datesStartedNb.AddValue( datesData.DatesStartedNb.CurrentYearData.ToString() );
					allYearsDatesStartedNb.AddValue( datesData.DatesStartedNb.AllYearsData.ToString() );
					datesFailedNb.AddValue( datesData.DatesFailedNb.CurrentYearData.ToString() );
					allYearsDatesFailedNb.AddValue( datesData.DatesFailedNb.AllYearsData.ToString() );
					datesFailedPassivelyNb.AddValue( datesData.DatesFailedPassivelyNb.CurrentYearData.ToString() );
					allYearsDatesFailedPassivelyNb.AddValue( datesData.DatesFailedPassivelyNb.AllYearsData.ToString() );
					// Married couples has a single value per year, with no all-years row.
					marriedCouplesNb.AddValue( datesData.MarriedCouplesNb.ToString() );
					allProducedResourcesNb.AddValue( GetResourcesListAsStr( datesData.ProducedResourcesNb ) );
					separatedCouplesNb.AddValue( datesData.CouplesSeparatedNb.CurrentYearData.ToString() );
					allYearsSeparatedCouplesNb.AddValue( datesData.CouplesSeparatedNb.AllYearsData.ToString() );
					separatedCouplesNbByDeath.AddValue( datesData.CouplesSeparatedNbIfLoverDead.CurrentYearData.ToString() );
					allYearsSeparatedCouplesNbByDeath.AddValue( datesData.CouplesSeparatedNbIfLoverDead.AllYearsData.ToString() );
				}

				for( int i = 0; i < csvLines.Count; i++ ) {
					AddCsvLine( csvLines[i].ToCsvFormat( separator ) );
				}

				// Blank line closing the section.
				AddCsvLine( string.Empty );
			}
		}

		/// <summary>
		/// An empty string adds nothing; otherwise one year is appended and CanImportDataFromReport
		/// is cleared.
		/// </summary>
		public override void ImportDataFromJson( string jsonReportPart ) {
			if( jsonReportPart != string.Empty ) {
				var newDatesData = JsonUtility.FromJson< YearReportDatesCsvData >( jsonReportPart );
				YearsData.Add( newDatesData );
				CanImportDataFromReport = false;
			}
		}

		#region UTILS

		/// <summary>
		/// Each entry is passed to CsvTextsOwner.Format with its text and amount, and the entries
		/// are joined with newlines. The result is wrapped in double quotes so it stays in one
		/// cell: two resources give two formatted lines inside one pair of quotes, while an empty
		/// list gives an empty, unquoted string.
		/// </summary>
		protected string GetResourcesListAsStr( List < CsvDataTextAndAmount > resourcesList ) {
			string temp = string.Empty;
			if( resourcesList.Count > 0 ) {
				for( int i = 0; i < resourcesList.Count; i++ ) {
					temp += CsvTextsOwner.Format( producedResourceNbTextId, resourcesList[i].Text, resourcesList[i].Amount );
					if( ( i + 1 ) < resourcesList.Count ) {
						temp += "\n";
					}
				}

				temp = SurroundTextWithDoubleQuotes( temp );
			}

			return temp;
		}

		#endregion
	}
}
