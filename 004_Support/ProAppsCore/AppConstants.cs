namespace ProAppsCore
{
    /// <summary>
    /// Constants shared by the maker's apps (imported with using static by LicensePage).
    /// </summary>
    public static class AppConstants
    {
    }

    /// <summary>
    /// Utilities shared by the maker's apps (imported with using static by LicensePage).
    /// </summary>
    public static class AppUtils
    {
    }
}
