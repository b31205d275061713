/*
 * Collects the cells of one CSV row in order and joins them with a separator chosen by the caller;
 * cells are written exactly as given, with no quoting.
 */
using System.Collections.Generic;
namespace Kingdom.Run.Town.YearReport.Part.CsvPart {
	public class CsvLineUnformatted {
		private List< string > csvValues = new();

		public CsvLineUnformatted( params string[] startingValues ) {
			if( startingValues is not null ) {
				for( int i = 0; i < startingValues.Length; i++ ) {
					AddValue( startingValues[i] );
				}
			}
		}

		public void AddValue( string strValue ) { csvValues.Add( strValue ); }

		public void ResetLine() { csvValues.Clear(); }

		/// <summary>
		/// Example: cells A, 1 and 2 with ";" give "A;1;2". There is no trailing separator, and a
		/// row with no cells gives an empty string.
		/// </summary>
		public string ToCsvFormat( string separator ) {
			string csvFormatedLine = string.Empty;

			for( int i = 0; i < csvValues.Count; i++ ) {
				csvFormatedLine += csvValues[i];
				if( ( i + 1 ) < csvValues.Count ) {
					csvFormatedLine += separator;
				}
			}

			return csvFormatedLine;
		}
	}
}
