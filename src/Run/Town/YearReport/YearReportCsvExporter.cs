/*
 * Turns a saved year-report text file into a CSV. It reads the report line by line; whenever a
 * line matches a part's header, the line after it is handed to that part as JSON, and a new-year
 * line resets every part's import flag. After reading, it writes a header row of year numbers
 * sized to the longest part, then each part's compiled lines. It logs the result and writes it to
 * a .csv named after the report. Lines collect in currentCsvContent and go out through a writer
 * that is opened and closed around that single write.
 */
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using Kingdom.Run.Town.YearReport.Part;
using Kingdom.Run.Town.YearReport.Part.CsvPart;
using Sirenix.OdinInspector;
using UnityEngine;

namespace Kingdom.Run.Town.YearReport
{
	[CreateAssetMenu(fileName = "Year Report CSV Exporter", menuName = "Kingdom/Year Report/New YearReportCsvExporter")]
	public class YearReportCsvExporter : SerializedScriptableObject
	{
		/// <summary>
		/// Used both in the header row and in each part's compiled lines.
		/// </summary>
		[SerializeField] private string csvSeparator = "|";
		[Header("Folders paths")] [SpaceAttribute(20f)] [SerializeField]
		private string importYearReportsFolderPath = string.Empty;
		[SpaceAttribute(10f)] [SerializeField] private string exportCsvFilesFolderPath = string.Empty;

		[Header("Csv parts to export")] [SerializeField]
		private YearReportCsvPart[] csvParts;

		[SerializeField] private string yearNbTextId;

		[SerializeField] private YearReportOwner yearReportOwner;
		[SerializeField] private YearReportTextsOwner yearReportTextsOwner;
		[SerializeField] private YearReportTextsOwner csvTextsOwner;

		private List<string> currentCsvContent;

		private StreamWriter writer;

		public YearReportTextsOwner YearReportTextsOwner => yearReportTextsOwner;
		public YearReportTextsOwner CsvTextsOwner => csvTextsOwner;

		/// <summary>
		/// Only parts with data set the column count. The row starts with one separator, leaving
		/// the first cell empty. With maxYearsNb 3 it reads: separator, year 1, separator, year 2,
		/// separator, year 3, each year being csvTextsOwner.Format(yearNbTextId, n), with no
		/// trailing separator.
		/// </summary>
		protected void AddCsvHeader()
		{
			int maxYearsNb = 0;

			//Getting the maximum nb of years
			for (int i = 0; i < csvParts.Length; i++)
			{
				if (csvParts[i].HasAnyData())
				{
					if (csvParts[i].YearsNb > maxYearsNb) maxYearsNb = csvParts[i].YearsNb;
				}
			}

			string yearNbLine = csvSeparator;

			//adding each year header, separated by "|"
			for (int i = 0; i < maxYearsNb; i++)
			{
				yearNbLine += csvTextsOwner.Format(yearNbTextId, i + 1);
				if (i + 1 < maxYearsNb)
				{
					yearNbLine += csvSeparator;
				}
			}

			AddLineToCsv(yearNbLine);
		}

		/// <summary>
		/// Null lines are dropped rather than written as empty rows.
		/// </summary>
		protected void AddLineToCsv(string newLine)
		{
			if (newLine != null)
			{
				currentCsvContent.Add(newLine);
			}
		}

		protected void AddMultipleLinesToCsv(List<string> newLines)
		{
			if (newLines != null && newLines.Count > 0)
			{
				for (int i = 0; i < newLines.Count; i++)
				{
					AddLineToCsv(newLines[i]);
				}
			}
		}

		protected void ClearCurrentCsvContent()
		{
			if (currentCsvContent != null)
			{
				currentCsvContent.Clear();
				return;
			}

			currentCsvContent = new List<string>();
		}

		/// <summary>
		/// Stops early when the report has no extension or no export folder is set. On any read
		/// exception it logs and returns before the CSV buffer is rebuilt or any file is touched.
		/// </summary>
		protected void ImportReportAndRetrieveData(string reportFilePath)
		{
			string csvFileName = GetCsvFileName(reportFilePath);

			if (csvFileName == string.Empty)
			{
				return;
			}

			if (exportCsvFilesFolderPath == string.Empty)
			{
				Debug.LogError("Please select an export folder !");
				return;
			}

			InitCsvParts();

			bool fileReadingFailed = false;

			try
			{
				// Read file line by line
				string fileLine;
				using (StreamReader reader = new StreamReader(reportFilePath))
				{
					while ((fileLine = reader.ReadLine()) != null)
					{
						ReadYearReportLine(fileLine, reader);
					}
				}
			}
			catch (System.Exception e)
			{
				fileReadingFailed = true;
				Debug.LogWarning("The file could not be read:");
				Debug.LogError(e.Message);
			}

			if (fileReadingFailed)
			{
				return;
			}

			ClearCurrentCsvContent();

			AddCsvHeader();

			for (int i = 0; i < csvParts.Length; i++)
			{
				if (csvParts[i].HasAnyData())
				{
					csvParts[i].CompileCsvPart(csvSeparator);
					AddMultipleLinesToCsv(csvParts[i].GetCsvContent());
				}
			}

			DebugDisplayCsv();

			InitWriter(csvFileName);

			Write(currentCsvContent);

			CloseWriter();
		}

		/// <summary>
		/// Builds an anchored pattern from the new-year text, with {0} replaced by [0-9]*, so a
		/// text such as "Year {0}" matches a line that is exactly "Year" plus a space and digits.
		/// </summary>
		protected bool IsNewYear(string reportLine)
		{
			if (Regex.IsMatch(reportLine, "^" + yearReportOwner.TextsOwner.GetText(yearReportOwner.NewYearTextId).Replace("{0}", "[0-9]*") + "$"))
			{
				Debug.Log("New year ! line: " + reportLine);
				return true;
			}

			return false;
		}

		protected void InitCsvParts()
		{
			for (int i = 0; i < csvParts.Length; i++)
			{
				csvParts[i].Init(this);
			}
		}

		/// <summary>
		/// A matching part consumes the next line straight from the shared reader, so the outer
		/// loop in ImportReportAndRetrieveData never sees it. If several parts match the same
		/// header, each reads a further line of its own.
		/// </summary>
		protected void ReadYearReportLine(string fileLine, StreamReader reader)
		{
			if (IsNewYear(fileLine))
			{
				ResetCsvParts();
			}

			string data = string.Empty;
			for (int i = 0; i < csvParts.Length; i++)
			{
				// Find any relevant information and save it
				if (csvParts[i].CanImportDataFromReport && csvParts[i].MatchHeader(fileLine))
				{
					data =  reader.ReadLine();
					if (data != null) {
						csvParts[i].ImportDataFromJson(data);
					}
				}
			}
		}

		protected void ResetCsvParts()
		{
			for (int i = 0; i < csvParts.Length; i++)
			{
				csvParts[i].ResetCanImportData();
			}
		}

		/// <summary>
		/// Null entries become empty lines, and the writer is flushed after the whole batch.
		/// </summary>
		protected void Write(List<string> linesToWrite)
		{
			lock (writer)
			{
				for (int i = 0; i < linesToWrite.Count; i++)
				{
					writer.WriteLine(linesToWrite[i] ?? "");
				}

				writer.Flush();
			}
		}

		protected void SetYearReportFilesFolder()
		{
		}

		protected void SetCsvFilesFolder()
		{
		}

		protected void ExportReportToCSV()
		{
		}

		protected void CloseWriter()
		{
			if (writer != null)
			{
				writer.Close();
				writer = null;
			}
		}

		/// <summary>
		/// A name without a dot is rejected with an empty result, which the caller treats as abort.
		/// Otherwise only the last extension is swapped, so "a.b.txt" becomes "a.b.csv".
		/// </summary>
		protected string GetCsvFileName(string reportFilePath)
		{
			if (Path.GetFileName(reportFilePath).IndexOf(".", System.StringComparison.Ordinal) == -1)
			{
				Debug.LogError("The year report file must have an extension, please check the file to import");
				return string.Empty;
			}

			return Path.GetFileNameWithoutExtension(reportFilePath) + ".csv";
		}

		/// <summary>
		/// Falls back to the console log's directory when no export folder is set; FileMode.Create
		/// overwrites an existing file of the same name.
		/// </summary>
		protected void InitWriter(string fileName)
		{
			string filePath = Path.GetDirectoryName(UnityEngine.Application.consoleLogPath);

			//new ExportFileName
			if (exportCsvFilesFolderPath != string.Empty)
			{
				filePath = exportCsvFilesFolderPath;
			}

			writer = new StreamWriter(new FileStream(Path.Combine(filePath, fileName), FileMode.Create), Encoding.UTF8); // output file
		}

		protected void DebugDisplayCsv()
		{
			string debugDisplay = string.Empty;
			if (currentCsvContent.Count > 0)
			{
				for (int i = 0; i < currentCsvContent.Count; i++)
				{
					debugDisplay += currentCsvContent[i] + "\n";
				}
			}

			Debug.Log(debugDisplay);
		}
	}
}
