/*
 * Writes the villagers section of the year report CSV. After a header line come rows for villager
 * totals, adults, females and males, then one row per villager class, then births, deaths and
 * weddings. Villager totals, births, deaths and weddings each get a current-year row and an
 * all-years row. Every row starts with a label and holds one cell per imported year, in YearsData
 * order. Class rows are built from the ClassesAmounts lists and the other rows from inspector text
 * ids, and each ImportDataFromJson call adds one year.
 */
using System.Collections.Generic;
using Kingdom.Run.Town.YearReport.Part.CsvData;
using UnityEngine;
namespace Kingdom.Run.Town.YearReport.Part.CsvPart {
	[CreateAssetMenu( fileName = "Csv Villagers", menuName = "Kingdom/Year Report/Csv/Villagers" )]
	public class YearReportCsvVillagersPart : YearReportCsvPart {
		#region inspector

		/// <summary>
		/// Text ids that CsvTextsOwner turns into the first cell of each fixed row.
		/// </summary>
		[SerializeField] private string adultsNbTextId;

		[SerializeField] private string femalesNbTextId;

		[SerializeField] private string malesNbTextId;

		[SerializeField] private string birthsNbTextId;

		[SerializeField] private string allYearsBirthsNbTextId;

		[SerializeField] private string deathsNbTextId;

		[SerializeField] private string allYearsDeathsNbTextId;

		[SerializeField] private string villagersNbTextId;

		[SerializeField] private string allYearsVillagersNbTextId;

		[SerializeField] private string weddingsNbTextId;

		[SerializeField] private string allYearsWeddingsNbTextId;

		#endregion

		public override void CompileCsvPart( string separator ) {
			AddCsvLine( " " + YearReportTextsOwner.GetText( YearReportHeaderTextId ) );

			if( HasAnyData() ) {
				YearReportVillagersCsvData villagersData;
				CsvLineUnformatted villagersNb          = new CsvLineUnformatted( CsvTextsOwner.GetText( villagersNbTextId ) );
				CsvLineUnformatted allYearsVillagersNb  = new CsvLineUnformatted( CsvTextsOwner.GetText( allYearsVillagersNbTextId ) );
				CsvLineUnformatted adultsNb             = new CsvLineUnformatted( CsvTextsOwner.GetText( adultsNbTextId ) );
				CsvLineUnformatted femalesNb            = new CsvLineUnformatted( CsvTextsOwner.GetText( femalesNbTextId ) );
				CsvLineUnformatted malesNb              = new CsvLineUnformatted( CsvTextsOwner.GetText( malesNbTextId ) );
				// Class rows, one per class position, filled inside the year loop.
				List< CsvLineUnformatted > classesLines = new List< CsvLineUnformatted >();
				CsvLineUnformatted birthsNb             = new CsvLineUnformatted( CsvTextsOwner.GetText( birthsNbTextId ) );
				CsvLineUnformatted allYearsBirthsNb     = new CsvLineUnformatted( CsvTextsOwner.GetText( allYearsBirthsNbTextId ) );
				CsvLineUnformatted deathsNb             = new CsvLineUnformatted( CsvTextsOwner.GetText( deathsNbTextId ) );
				CsvLineUnformatted allYearsDeathsNb     = new CsvLineUnformatted( CsvTextsOwner.GetText( allYearsDeathsNbTextId ) );
				CsvLineUnformatted weddingsNb           = new CsvLineUnformatted( CsvTextsOwner.GetText( weddingsNbTextId ) );
				CsvLineUnformatted allYearsWeddingsNb   = new CsvLineUnformatted( CsvTextsOwner.GetText( allYearsWeddingsNbTextId ) );

				for( int year = 0; year < YearsData.Count; year++ ) {
					// Entries must be YearReportVillagersCsvData; each pass adds one cell per row,
					// so columns line up by year.
					villagersData = YearsData[year] as YearReportVillagersCsvData;

					villagersNb.AddValue( villagersData.VillagersNb.CurrentYearData.ToString() );
					allYearsVillagersNb.AddValue( villagersData.VillagersNb.AllYearsData.ToString() );
					adultsNb.AddValue( villagersData.AdultsNb.ToString() );
					femalesNb.AddValue( villagersData.FemalesNb.ToString() );
					malesNb.AddValue( villagersData.MalesNb.ToString() );

					// Class rows are created from the first year that has them; later years fill them by index,
					// so the class order must stay the same. Extra classes in a later year add rows,
					// missing ones leave rows short.
					for( int j = 0; j < villagersData.ClassesAmounts.Count; j++ ) {
						// First year we create the lines
						if( year == 0 ) {
							// In the first year each class row starts as the label plus that
							// year's amount; for example, Farmer with 4 gives the row Farmer, 4.
							classesLines.Add( new CsvLineUnformatted( villagersData.ClassesAmounts[j].Text, villagersData.ClassesAmounts[j].Amount.ToString() ) );
						}

						// then we add the values
						else {
							// A class first seen in a later year is padded so its value lands in
							// the right column. In year 2 a new class starts as its label plus one
							// blank, the loop adds one more blank for year 1, and then its value
							// fills the year 2 cell.
							if( j >= classesLines.Count ) {
								classesLines.Add( new CsvLineUnformatted( villagersData.ClassesAmounts[j].Text, string.Empty ) );
								for( int k = 1; k < year; k++ ) {
									classesLines[j].AddValue( string.Empty );
								}
							}
							classesLines[j].AddValue( villagersData.ClassesAmounts[j].Amount.ToString() );
						}
					}

					birthsNb.AddValue( villagersData.BirthsNb.CurrentYearData.ToString() );
					allYearsBirthsNb.AddValue( villagersData.BirthsNb.AllYearsData.ToString() );
					deathsNb.AddValue( villagersData.DeathsNb.CurrentYearData.ToString() );
					allYearsDeathsNb.AddValue( villagersData.DeathsNb.AllYearsData.ToString() );
					weddingsNb.AddValue( villagersData.WeddingsNb.CurrentYearData.ToString() );
					allYearsWeddingsNb.AddValue( villagersData.WeddingsNb.AllYearsData.ToString() );
				}

				// Rows are written in a fixed order, with the class rows between the sex counts
				// and the births rows; this order does not depend on how the rows were filled.
				AddCsvLine( villagersNb.ToCsvFormat( separator ) );
				AddCsvLine( allYearsVillagersNb.ToCsvFormat( separator ) );
				AddCsvLine( adultsNb.ToCsvFormat( separator ) );
				AddCsvLine( femalesNb.ToCsvFormat( separator ) );
				AddCsvLine( malesNb.ToCsvFormat( separator ) );

				for( int i = 0; i < classesLines.Count; i++ ) {
					AddCsvLine( classesLines[i].ToCsvFormat( separator ) );
				}

				AddCsvLine( birthsNb.ToCsvFormat( separator ) );
				AddCsvLine( allYearsBirthsNb.ToCsvFormat( separator ) );
				AddCsvLine( deathsNb.ToCsvFormat( separator ) );
				AddCsvLine( allYearsDeathsNb.ToCsvFormat( separator ) );
				AddCsvLine( weddingsNb.ToCsvFormat( separator ) );
				AddCsvLine( allYearsWeddingsNb.ToCsvFormat( separator ) );

				// Blank line closing the section.
				AddCsvLine( string.Empty );


			}
		}

		/// <summary>
		/// An empty string adds nothing; otherwise one year is appended and imports are flagged as
		/// no longer allowed.
		/// </summary>
		public override void ImportDataFromJson( string jsonReportPart ) {
			if( jsonReportPart != string.Empty ) {
				var newVillagersData = JsonUtility.FromJson< YearReportVillagersCsvData >( jsonReportPart );
				YearsData.Add( newVillagersData );
				CanImportDataFromReport = false;
			}
		}
	}
}
