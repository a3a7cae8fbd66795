/*
 * Upload request carrying log entries and user settings for a client and user, on top of
 * ExtendedInput; Loggings starts null until a caller fills it.
 */
using System.Collections.Generic;
using ProAppsCore.Logging;
using Renvetro.Data;

namespace Renvetro.RESTService.Input
{
    public class SaveDataInput : Objects.ExtendedInput
    {
        public List<LogData> Loggings { get; set; }
        public List<UserSetting> UserSettings{ get; set; }
        public string ClientID { get; set; }
        public string UserID { get; set; }

        public SaveDataInput() : base()
        {
            Loggings = null;
        }
    }
}
