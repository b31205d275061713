namespace Kingdom.Run.Town.YearReport.Part.CsvData {
	/// <summary>
	///     Abstract class of specific CSV Part data
	/// </summary>
	public abstract class YearReportCsvData {
		/// <summary>
		/// Derived types fill themselves from their own JSON written by ToJsonFormat.
		/// </summary>
		public abstract void   InitFromJson( string json );
		public abstract void   Reset();
		public abstract string ToJsonFormat();
	}
}
