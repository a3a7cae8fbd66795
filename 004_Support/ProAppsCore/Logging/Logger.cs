using System;
using System.IO;
using System.Runtime.CompilerServices;
using SQLite;

namespace ProAppsCore.Logging
{
    /// <summary>
    /// Writes LogData rows into the app's SQLite database.
    /// </summary>
    public class Logger
    {
        static Logger instance;

        readonly SQLiteConnection dbContext;
        readonly object writeLock = new object();

        public static Logger Instance => instance;

        public bool IsInfoLogged { get; set; } = true;
        public bool IsErrorLogged { get; set; } = true;

        public Logger(SQLiteConnection dbContext)
        {
            this.dbContext = dbContext;
            dbContext.CreateTable<LogData>();
        }

        public static void SetInstance(Logger logger)
        {
            instance = logger;
        }

        public void LogInfo(string message, string body = null, [CallerMemberName] string method = "",
            [CallerFilePath] string filePath = "", [CallerLineNumber] int lineNumber = 0)
        {
            if (IsInfoLogged)
            {
                Write(0, message, null, body, method, filePath, lineNumber);
            }
        }

        public void LogError(string message, Exception ex = null, string body = null, [CallerMemberName] string method = "",
            [CallerFilePath] string filePath = "", [CallerLineNumber] int lineNumber = 0)
        {
            if (IsErrorLogged)
            {
                Write(1, message, ex, body, method, filePath, lineNumber);
            }
        }

        /// <summary>
        /// Removes the rows older than the given number of days.
        /// </summary>
        public void Cleanup(int days)
        {
            lock (writeLock)
            {
                dbContext.Execute($"delete from {LogData.TableName} where Date < ?", DateTime.Now.AddDays(-days));
            }
        }

        void Write(int logType, string message, Exception ex, string body, string method, string filePath, int lineNumber)
        {
            var row = new LogData
            {
                Date = DateTime.Now,
                LogType = logType,
                Method = method,
                FileName = Path.GetFileName(filePath?.Replace('\\', '/')),
                LineNumber = lineNumber,
                Message = message,
                Exception = ex == null ? null : $"{ex.GetType().Name}: {ex.Message}",
                Body = body,
                IsReported = false
            };
            try
            {
                lock (writeLock)
                {
                    dbContext.Insert(row);
                }
            }
            catch (Exception)
            {
                // a failing log must not stop the app
            }
        }
    }
}
