/*
 * Writes text to one log file per day inside a folder that the constructor creates, and deletes
 * old files from that folder. Derived classes call GetLogPath for the current day's file and pass
 * it to WriteLine or WriteText. When either finds the file missing, it first runs ClearLogFiles
 * and then creates the file, so pruning runs once per new file, not on every write. WriteLine adds
 * a level tag and timestamp, while WriteText writes the content as given followed by CRLF.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;

namespace CorrectionAlgorithm.CommonHelp.Log
{
    public abstract class BaseLog
    {
        private readonly int C_LogSaveDays = 30;//保存30天内的日志文件，超过30天则清理

        /// <summary>
        /// Log folder, made by joining the root path and folder name with a backslash. It is set
        /// once in the constructor and scanned by ClearLogFiles.
        /// </summary>
        private string m_logFileDir = string.Empty;
        protected BaseLog(string rootPath, string logFolderName)
        {
            m_logFileDir = rootPath + "\\" + logFolderName;
            if (!Directory.Exists(m_logFileDir))
            {
                Directory.CreateDirectory(m_logFileDir);
            }
        }

        protected string GetLogPath()
        {
            // The file name is the current local date as eight digits (year, then month, then
            // day). All writes on one day share a file, and ClearLogFiles can read the date back
            // from the name.
            return string.Format("{0}\\{1}.log", m_logFileDir, DateTime.Now.ToString("yyyyMMdd"));
        }

        protected void WriteLine(string filePath, string level, string content)
        {
            FileInfo fileInfo = new FileInfo(filePath);
            if (!fileInfo.Exists)
            {
                ClearLogFiles(m_logFileDir, C_LogSaveDays);
                // Closing the handle from Create right away lets the FileStream below open the new
                // empty file.
                fileInfo.Create().Close();
            }
            using (FileStream fs = new FileStream(filePath, FileMode.Open, FileAccess.Write, FileShare.ReadWrite))
            {
                StreamWriter sw = new StreamWriter(fs, Encoding.Default);
                // FileMode.Open starts at position zero, so this seek is what makes each write
                // append instead of overwrite. FileShare.ReadWrite lets other readers and writers
                // keep the file open.
                sw.BaseStream.Seek(0, SeekOrigin.End);
                // Line format: level tag and current local time in brackets, then the content, a
                // space and CRLF.
                sw.Write(string.Format("[{0} {1}] {2} \r\n", level, DateTime.Now, content));
                sw.Flush();
                sw.Close();
            }
        }

        protected void WriteText(string filePath, string content)
        {
            FileInfo fileInfo = new FileInfo(filePath);
            if (!fileInfo.Exists)
            {
                ClearLogFiles(m_logFileDir, C_LogSaveDays);
                fileInfo.Create().Close();
            }
            using (FileStream fs = new FileStream(filePath, FileMode.Open, FileAccess.Write, FileShare.ReadWrite))
            {
                StreamWriter sw = new StreamWriter(fs, Encoding.Default);
                sw.BaseStream.Seek(0, SeekOrigin.End);
                sw.Write(content);
                sw.Write("\r\n");
                sw.Flush();
                sw.Close();
            }
        }

        private void DeleteFile(string filePath)
        {
            if (File.Exists(filePath))
            {
                File.Delete(filePath);
            }
        }

        private void ClearLogFiles(string logRootPath, int saveDays)
        {
            // Subfolders are scanned too. A file is deleted only if its name without ".log" is
            // exactly eight characters that parse as a date at least saveDays whole days old. With
            // 30, a file dated 30 days before today is removed at any time of day, and one dated
            // 29 days before is kept. Other names are left alone, and a parse or delete error
            // skips only that file.
            string[] fileArr = Directory.GetFiles(logRootPath, "*", SearchOption.AllDirectories);
            foreach (string fileName in fileArr)
            {
                string[] strArr = fileName.Split(new char[] { '\\', '/' });
                if (strArr != null && strArr.Length >= 2)
                {
                    try
                    {
                        string dateStr = strArr.Last().Replace(".log", "");
                        if (dateStr.Length == 8)
                        {
                            dateStr = dateStr.Substring(0, 4) + "-" + dateStr.Substring(4, 2) + "-" + dateStr.Substring(6, 2);
                            //天数差大于等于保存天数，则清理掉该日志文件：30天内的日志全部保留，超过30天的日志直接删除
                            if (DateTime.Now.Subtract(DateTime.Parse(dateStr)).Days >= saveDays)
                            {
                                DeleteFile(fileName);
                            }
                        }
                    }
                    catch
                    {

                    }
                }
            }
        }
    }
}
