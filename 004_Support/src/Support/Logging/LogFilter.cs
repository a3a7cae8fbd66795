namespace ValnoFen.Logging
{
    /// <summary>
    /// The LogViewerPage's filter values.
    /// </summary>
    public class LogFilter
    {
        public string LogType { get; set; }
        public DateTime Date { get; set; }
        public string Text { get; set; }
        public bool IsReported { get; set; }
    }
}
