/*
 * Fields shared by most requests: device, installation, connection name and language, which
 * defaults to en-US.
 */
namespace Renvetro.RESTService.Objects
{
    public class ExtendedInput
    {
        public string DeviceID { get; set; }
        public int InstallationID { get; set; }
        public string ConnectionName { get; set; }
        public string LanguageID { get; set; } = "en-US";
    }
}
