namespace Renvetro.Helpers
{
    /// <summary>
    /// The fixed addresses and defaults of the app. The servers are found at the address in the
    /// environment variable RENVETRO_SERVER (default http://localhost:5080).
    /// </summary>
    public static class InfoManager
    {
        public static bool isDebugMode = false;

        static string Server => (Environment.GetEnvironmentVariable("RENVETRO_SERVER") ?? "http://localhost:5080").TrimEnd('/');

        public static string defaultServiceURL => $"{Server}/pas/api/";
        public static string loggingServiceURL => $"{Server}/logging/api/";
        public static string trainingColor => "#E5E4E2,#C0C0C0;#50C878,#E4F1FF";
        public static string privacyPolicyURL => "https://www.product-info.example/privacy";

        /// <summary>
        /// The ProApps server set (test and demo).
        /// </summary>
        public static void SetProAppsURLs()
        {
            App.appSettings.MainServiceUrl = $"{Server}/proapps/api/";
            App.appSettings.Alias1ServiceUrl = $"{Server}/proapps-alias1/api/";
            App.appSettings.Alias2ServiceUrl = $"{Server}/proapps-alias2/api/";
        }

        /// <summary>
        /// The PAS live server set.
        /// </summary>
        public static void SetBrivimexURLs()
        {
            App.appSettings.MainServiceUrl = $"{Server}/pas/api/";
            App.appSettings.Alias1ServiceUrl = $"{Server}/pas-alias1/api/";
            App.appSettings.Alias2ServiceUrl = $"{Server}/pas-alias2/api/";
        }
    }
}
