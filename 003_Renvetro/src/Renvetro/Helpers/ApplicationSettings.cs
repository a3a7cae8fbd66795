/*
 * Holds the app's persisted configuration: defaults for identity, push, layout and server fields,
 * plus a pool of service URLs with a current index and failover state. ActiveServiceURL returns
 * the URL at URLPoolIndex, and the read-only flag properties each decode one bit of the RoleLevel
 * mask. Common.SetBootDefaults and Common.SaveAppSettingsFromServer fill the pool and reset the
 * index and failOver.
 */
using System;
using System.Collections.Generic;
using Renvetro.Data;

namespace Renvetro.Helpers
{
    public class ApplicationSettings : Settings
    {        
        /// <summary>
        /// Same default that Common.LoadTranslations falls back to when ActiveServiceURL is null.
        /// </summary>
        public string defaultServiceUrl { get; set; } = InfoManager.defaultServiceURL;

        public string setupCode { get; set; } = "1234";
        public string languageID { get; set; } = "nl-BE";
        public string UserID { get; set; } = "";
        public string UserFriendlyName { get; set; } = "";
        public string ConnectionName { get; set; } = "";

        public bool IsShowingPushAlerts { get; set; } = true;
        public bool IsSimulatingLoggingAPI { get; set; } = true;
        public bool IsFirstBoot { get; set; } = true;

        public bool IsAllaysUseExternalBrowserWhenProcessingInfo { get; set; } = true;

        public string PushAppCode { get; set; } = "";
        public string PushToken { get; set; } = "";
        public string PushHardwareID { get; set; } = "";

        public bool IsLoginRequired { get; set; } = true;

        public double mainSizeFactor { get; set; } = 2.8;
        public double subSizeFactor { get; set; } = 8.5;

        public double buttonFontSize { get; set; } = 15;
        public int maxTitleLabelFontSize { get; set; } = 34;

        public string ServerID { get; set; } = "";
        public string ClientID { get; set; } = "";
        /// <summary>
        /// The DEVICE prefix marks an unset device; Common.SetBootDefaults reapplies log actions
        /// and the URL pool while DeviceID still starts with DEVICE.
        /// </summary>
        public string DeviceID { get; set; } = "DEVICE_NOTSET";
        public string countryCode { get; set; } = "none";
        public string country { get; set; } = "none";      
        /// <summary>
        /// While true, every server settings result that brings a main URL resets URLPoolIndex to 0
        /// and clears failover state.
        /// </summary>
        public bool IsURLPoolLoadedFromServer { get; set; } = true;
        public int ClientFailOverMaxMinutes { get; set; } = 15;
        public string LoggingServiceURL { get; set; } = "";
        /// <summary>
        /// Capacity 3 fits the main URL and two aliases; failOver starts inactive with -1 as its
        /// start index, the same state ResetValues restores.
        /// </summary>
        public ApplicationSettings() : base()
        {
            URLPool = new List<string>(3);
            URLPoolIndex = 0;
            failOver = new ClientFailOver { IsActiv = false, StartURLPoolIndex = -1 };
        }
        public bool IsRunningInDummyMode { get; set; }
        public int                   installationID { get; set; }

        public bool     IsDebugMode                     { get; set; }
        public bool     IsControlSettingsByInAppSetup   { get; set; }
        public bool     IsMultiUserMode                 { get; set; }
        public bool     IsFreeAccount                   { get; set; }  
        public Link     InfoLink                        { get; set; }

        public List<string> URLPool { get; set; } 
        public int URLPoolIndex { get; set; }
        
        public string ActiveServiceURL
        {
            get
            {
                // A null or empty pool yields null, which callers replace with a default URL.
                if(URLPool == null || (URLPool != null && URLPool.Count == 0))
                {
                    return null;
                }

                // URLPoolIndex must stay below URLPool.Count; SaveAppSettingsFromServer resets it
                // to 0 when a rebuilt pool is shorter.
                return URLPool[URLPoolIndex]; 
            }
        }

        public ClientFailOver failOver { get; set; }
        public bool IsRequestFindURL { get; set; }
        public bool UpdateTrajectPointsTableDone { get; set; }

        // convenience functions 
        public bool IsUsingExternalBrowser
        {
            // Each flag tests one RoleLevel bit against its own power of two, so it is true
            // exactly when that bit is set; RoleLevel 259 (0x103) makes IsUsingExternalBrowser,
            // IsUsingURLPool and IsInfoLogged true.
            get { return (RoleLevel & 1) == Convert.ToInt32(Math.Pow(2, 0)); }                   
        }
        public bool IsUsingURLPool
        {
            get { return (RoleLevel & 2) == Convert.ToInt32(Math.Pow(2, 1)); }
        }
        public bool IsCompleteAppIDShown
        {
            get { return (RoleLevel & 4) == Convert.ToInt32(Math.Pow(2, 2)); }
        }
        public bool IsLogoutAllowed
        {
            get { return (RoleLevel & 8) == Convert.ToInt32(Math.Pow(2, 3)); }
        }
        public bool IsInfoLogged
        {
            // Bits 0 to 7 come from instance settings and bits 8 to 14 from root settings in
            // SaveAppSettingsFromServer.
            get { return (RoleLevel & 256) == Convert.ToInt32(Math.Pow(2, 8)); }
        }
        public bool IsErrorLogged
        {
            get { return (RoleLevel & 512) == Convert.ToInt32(Math.Pow(2, 9)); }
        }
        public bool IsLogAccessEnabled
        {
            get { return (RoleLevel & 1024) == Convert.ToInt32(Math.Pow(2, 10)); }
        }
        public bool IsPushMultiNoficationsModeEnabled
        {
            get { return (RoleLevel & 2048) == Convert.ToInt32(Math.Pow(2, 11)); }
        }
        public bool IsLicensed
        {
            get { return (RoleLevel & 16384) == Convert.ToInt32(Math.Pow(2, 14)); }
        }
    }
}
