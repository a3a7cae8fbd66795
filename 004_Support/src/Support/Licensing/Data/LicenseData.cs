using ProAppsCore.WPApp.Base;

namespace ValnoFen.Licensing.Data
{
    /// <summary>
    /// What the app hands to the LicensePage: the licence service, this device and the key, if known.
    /// </summary>
    public class LicenseData
    {
        public string serviceUrl { get; set; }
        public string DeviceID { get; set; }
        public string LicenseKey { get; set; }
        public bool IsLicenseKeyPrefilled { get; set; }
        public bool IsUseLicenseKeyAsScannedBarcode { get; set; }
        public bool IsTestingLicensing { get; set; }
    }

    /// <summary>
    /// A call of the licence service.
    /// </summary>
    public class LicenseRequest
    {
        public string ClientID { get; set; }
        public string Method { get; set; }
        public string languageID { get; set; }
        public string DeviceID { get; set; }
    }

    /// <summary>
    /// The licence service's answer.
    /// </summary>
    public class LicenseResult : StatusResult
    {
        public string Comment { get; set; }
        public DateTime? ExpirationDate { get; set; }
        public int InstallationID { get; set; }
        public string ServerID { get; set; }
        public bool IsDemo { get; set; }
        public List<string> URLs { get; set; }
    }
}
