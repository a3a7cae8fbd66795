namespace ProAppsCore.Logging
{
    /// <summary>
    /// Tells whether the calls of one (REST) method are logged.
    /// </summary>
    public class LogAction
    {
        public string Method { get; set; }
        public bool IsLogged { get; set; }

        public LogAction(string method, bool isLogged)
        {
            Method = method;
            IsLogged = isLogged;
        }
    }
}
