/*
 * Base for one section of the year report CSV. Init must run first: it stores the exporter that
 * both text owners are read through, and it creates the year list and the line buffer. Subclasses
 * then receive years through ImportDataFromJson, and CompileCsvPart appends formatted lines that
 * GetCsvContent hands out.
 */
using System.Collections.Generic;
using Kingdom.Run.Town.YearReport.Part.CsvData;
using Kingdom.Run.Town.YearReport.Part.CsvPart;
using Sirenix.OdinInspector;
using UnityEngine;
// ReSharper disable InconsistentNaming
namespace Kingdom.Run.Town.YearReport.Part.CsvPart {
	public abstract class YearReportCsvPart : SerializedScriptableObject {
		#region inspector

		[SerializeField] private YearReportPart linkedReportPart;

		#endregion

		private YearReportCsvExporter csvExporter;

		/// <summary>
		/// True after Init or ResetCanImportData; subclasses set it to false once they import a
		/// year.
		/// </summary>
		public bool CanImportDataFromReport { get; protected set; }

		public YearReportTextsOwner CsvTextsOwner                      => csvExporter.CsvTextsOwner;
		public string               YearReportHeaderTextId             => linkedReportPart.HeaderTextId;
		public int                  YearsNb                            => ( YearsData is not null ? YearsData.Count : 0 );
		public YearReportTextsOwner YearReportTextsOwner               => csvExporter.YearReportTextsOwner;
		public List< YearReportCsvData > YearsData                    { get; protected set; }
		protected List< string >         CsvLines                     { get; private set; }
		public virtual void AddCsvLine( string newLine ) { CsvLines.Add( newLine ); }
		public abstract void CompileCsvPart( string separator );
		/// <summary>
		/// Returns the buffer itself, so later AddCsvLine or ResetCsvLines calls change what the
		/// caller holds.
		/// </summary>
		public virtual List< string > GetCsvContent() { return CsvLines; }
		public bool   HasAnyData() { return YearsData is not null && ( YearsData.Count > 0 ); }
		public abstract void ImportDataFromJson( string jsonReportPart );
		public virtual void Init( YearReportCsvExporter csvExporter ) {
			this.csvExporter = csvExporter;
			YearsData = new List< YearReportCsvData >();
			ResetCanImportData();
			ResetCsvLines();
		}
		/// <summary>
		/// Substring test: true when the given text contains this part's header text anywhere.
		/// </summary>
		public bool MatchHeader( string headerText ) {
			if( headerText.Contains( YearReportTextsOwner.GetText( YearReportHeaderTextId ) ) ) {
				return true;
			}
			return false;
		}
		public virtual void ResetCanImportData() { CanImportDataFromReport = true; }
		public string       SurroundTextWithDoubleQuotes( string   theText ) { return '\"' + theText + '\"'; }
		/// <summary>
		/// Clears the existing list rather than replacing it, and creates it only on first use.
		/// </summary>
		protected void      ResetCsvLines() {
			if( CsvLines is not null ) {
				CsvLines.Clear();
			} else {
				CsvLines = new List< string >();
			}
		}
	}
}
