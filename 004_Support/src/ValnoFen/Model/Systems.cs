namespace ValnoFen.Model
{
    /// <summary>
    /// Name and version of the running app.
    /// </summary>
    public class Systems
    {
        public string ApplicationName => AppInfo.Name;
        public string AppVersionName => $"{AppInfo.VersionString} ({AppInfo.BuildString})";
    }
}
