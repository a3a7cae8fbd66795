/*
 * Request body of device, push and app details. Unlike the ExtendedInput-based requests, it
 * declares DeviceID, InstallationID and LanguageID itself and sets LanguageID to nl-BE rather than
 * en-US.
 */
using System;
using ValnoFen.MarkupExtention.TranslateDB;

namespace Renvetro.RESTService.Input
{
    public class ControlInput
    {
        public string PushToken { get; set; }
        public string PushAppCode { get; set; }
        public string Model { get; set; }
        public string Name { get; set; }
        public string Version { get; set; }
        public string Platform { get; set; }
        public string AppVersion { get; set; }
        public string AppBuildNumber { get; set; }
        public string DeviceID { get; set; }
        public string ClientID { get; set; }
        public int InstallationID { get; set; }
        public string LanguageID { get; set; }
        public ControlInput()
        {
            // InstallationID 0 stands for no installation until a caller sets it.
            InstallationID = 0;            
            LanguageID = "nl-BE";
        }
    }
}
