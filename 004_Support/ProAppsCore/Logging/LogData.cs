using System;
using SQLite;

namespace ProAppsCore.Logging
{
    /// <summary>
    /// One logged row; LogType 0 is info, 1 is error.
    /// </summary>
    [Table("LogData")]
    public class LogData
    {
        [PrimaryKey, AutoIncrement]
        public int ID { get; set; }
        public DateTime Date { get; set; }
        public int LogType { get; set; }
        [MaxLength(256)]
        public string Method { get; set; }
        [MaxLength(256)]
        public string FileName { get; set; }
        public int LineNumber { get; set; }
        public string Message { get; set; }
        public string Exception { get; set; }
        public string Body { get; set; }
        public bool IsReported { get; set; }

        [Ignore]
        public string LogTypeString => LogType == 1 ? "Error" : "Info";

        [Ignore]
        public bool IsBodyPresent => !string.IsNullOrEmpty(Body);

        [Ignore]
        public string FullMessage => string.IsNullOrEmpty(Exception) ? Message : $"{Message} {Exception}";

        [Ignore]
        public bool IsMatchingFilter { get; set; }

        [Ignore]
        public static string TableName => "LogData";
    }
}
