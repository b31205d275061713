/*
 * Writes year report lines to a text file under the application's persistent data folder and keeps
 * a bounded number of older files beside it. Init must run first: it creates or reuses the active
 * folder and, inside it, a folder for old reports. The stream is opened lazily in append mode on
 * the first Write. RotateCurrentFileAndOpenNewOne closes the stream, shifts the numbered old files
 * up by one, moves the active file into the old folder as index 1, and then opens a new active
 * file. Every Write flushes, so the lines reach the file immediately.
 */
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;
using Sirenix.OdinInspector;

namespace Kingdom.Run.Town.YearReport
{
    [CreateAssetMenu(fileName = "Year Report File Writer", menuName = "Kingdom/Year Report/New YearReportFileWriter", order = 0)]
    public class YearReportFileWriter : SerializedScriptableObject
    {
        #region Inspector variables

        /// <summary>
        /// The active folder sits under persistentDataPath, and the old reports folder sits inside
        /// it.
        /// </summary>
        [SerializeField] private string folderName = "Logs";
        [SerializeField] private string oldReportsFolderName = "OldReports";
        /// <summary>
        /// Highest rotation index that is kept; with 5, old files numbered _1 through _5 can exist.
        /// </summary>
        [SerializeField] private int oldReportsMaxNb = 5;

        [Tooltip("Must be without the extension")]
        [SerializeField] private string fileNameWithoutExtension = "YearReport.txt";
        [Tooltip("Extension including the dot -> .txt for example")]
        [SerializeField] private string fileExtension = ".txt";
        #endregion

        #region Properties
        #endregion
        #region Members

        /// <summary>
        /// Both are set once by Init and then reused, so later Init calls do not recreate them.
        /// </summary>
        private DirectoryInfo activeReportDirectory = null;
        private DirectoryInfo oldReportsDirectory = null;

        /// <summary>
        /// Streaming output StreamWriter
        /// </summary>
        private StreamWriter writer = null;
        #endregion

        #region Public methods

        public void Init()
        {
            if (activeReportDirectory == null)
            {
                string activeReportsFolderPath = Path.Combine(UnityEngine.Application.persistentDataPath, folderName);
                // CreateDirectory also returns the directory when it already exists, so repeated
                // runs do not fail here.
                activeReportDirectory = Directory.CreateDirectory(activeReportsFolderPath);
            }

            if (oldReportsDirectory == null)
            {
                // Relies on activeReportDirectory having been set just above.
                string oldReportsFolderPath = Path.Combine(activeReportDirectory.FullName, oldReportsFolderName);
                oldReportsDirectory = Directory.CreateDirectory(oldReportsFolderPath);
            }
        }
        
        public void RotateCurrentFileAndOpenNewOne()
        {
            // The stream must be closed before RotateFiles moves the file it holds. InitWriter
            // then creates a new, empty active file because the old name has been freed.
            CloseWriter();
            RotateFiles();
            InitWriter();
        }

        public void Write(List<string> linesToWrite)
        {
            // Requires Init to have run, since InitWriter builds its path from
            // activeReportDirectory.
            if (writer == null)
            {
                // File has not already been opened, init it
                InitWriter();
            }

            // Lock synchronizes this block, this second thread with all threads waiting for this lock
            // Code is not executed until we get a confirmation that no other thread is using this
            lock (writer)
            {
                // Write lines to the file using the StreamWriter class (fast !)
                for (int i = 0; i < linesToWrite.Count; i++)
                {
                    this.writer.WriteLine(linesToWrite[i]);
                }
                this.writer.Flush();
            }
        }

        #region Editor functions

        [ContextMenu("Show current report in explorer")]
        public void OpenActiveReportFolderInExplorer()
        {
            string activeReportsFolderPath = Path.Combine(Path.GetDirectoryName(UnityEngine.Application.consoleLogPath) + @"\" + folderName);
            DirectoryInfo directory = Directory.CreateDirectory(activeReportsFolderPath);
            if (!File.Exists(Path.Combine(directory.FullName, GetReportFileName(0))))
            {
                string filePath = directory.FullName;
            }
        }

        public void ClearFile()
        {
            string activeReportsFolderPath = Path.Combine(Path.GetDirectoryName(UnityEngine.Application.consoleLogPath) + @"\" + folderName);
            DirectoryInfo directory = Directory.CreateDirectory(activeReportsFolderPath);
            // FileMode.Create truncates an existing file to zero length. This path is built from
            // the console log's folder, not from persistentDataPath.
            FileStream fileStream = new FileStream(Path.Combine(directory.FullName, GetReportFileName(0)), FileMode.Create);
            StreamWriter writer = new StreamWriter(fileStream, Encoding.UTF8);
            writer.Close();
        }

        #endregion

        #endregion

        #region Private and protected methods

       protected void CloseWriter()
        {
            if(writer != null)
            {
                writer.Close();
                writer = null;
            }
        }

        /// <summary>
        /// Index 0 is the active file name; any other index is inserted before the extension, so
        /// index 3 gives name_3 followed by the extension.
        /// </summary>
        protected string GetReportFileName(int rotationIndex)
        {
            if(rotationIndex == 0)
            {
                return fileNameWithoutExtension + fileExtension;
            }
            else
            {
                return string.Format("{0}_{1}{2}", fileNameWithoutExtension, rotationIndex, fileExtension);
            }
        }

        protected void InitWriter()
        {
            // Append opens an existing file at its end or creates it when missing, so lines from
            // earlier writes are kept.
            FileStream fileStream = new FileStream(Path.Combine(activeReportDirectory.FullName, GetReportFileName(0)), FileMode.Append);
            writer = new StreamWriter(fileStream, Encoding.UTF8);
        }

        protected void OnDestroy()
        {
            if (writer != null)
            {
                writer.Close();
                writer = null;
            }
        }

        /// <summary>
        /// With a maximum of 5, the code deletes _5, then moves _4 to _5 down to _1 to _2, and
        /// finally moves the active file to _1. It works from the highest index down because
        /// File.Move throws when the target file exists.
        /// </summary>
        protected void RotateFiles()
        {
            string maxRotationFilePath = Path.Combine(oldReportsDirectory.FullName, GetReportFileName(oldReportsMaxNb));
            if(File.Exists(maxRotationFilePath))
            {
                File.Delete(maxRotationFilePath);
            }

            string currentOldReportFilePath;
            for(var i = oldReportsMaxNb - 1; i >= 0; i--)
            {
                // Index 0 lives in the active folder; every other index lives in the old reports
                // folder.
                currentOldReportFilePath = Path.Combine((i == 0 ? activeReportDirectory.FullName : oldReportsDirectory.FullName), GetReportFileName(i));
                if (File.Exists(currentOldReportFilePath))
                {
                    File.Move(currentOldReportFilePath, Path.Combine(oldReportsDirectory.FullName, GetReportFileName(i + 1)));
                }
            }
        }
        #endregion
    }
}
