namespace ProAppsCore.WPApp.Base
{
    /// <summary>
    /// Outcome of a call: statusCode 0 is success, any other value an error described by status.
    /// </summary>
    public class StatusResult
    {
        public int statusCode { get; set; }
        public string status { get; set; }

        public StatusResult()
        {
            statusCode = Enums.StatusCode.Success;
            status = string.Empty;
        }
    }

    /// <summary>
    /// Outcome of a call that reports on a module (e.g. the server's revision).
    /// </summary>
    public class ModuleResult : StatusResult
    {
        public ModuleResult() : base()
        {
        }
    }

    public static class Enums
    {
        public static class StatusCode
        {
            public const int Success = 0;
        }
    }
}
