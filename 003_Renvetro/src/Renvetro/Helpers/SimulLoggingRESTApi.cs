using Renvetro.RESTService;
using Renvetro.RESTService.Result;
using ProAppsCore.WPApp.Base;

namespace Renvetro.Helpers
{
    /// <summary>
    /// Replacement class for LoggingAPI Rest calling routines
    /// </summary>
    public class SimulLoggingRESTApi
    {

        public SimulLoggingRESTApi()
        {
        }

        public static void SaveDataAsync(bool ignoreEmptyLog)
        {
            try
            {
                App.appSettings.RoleLevel = App.appSettings.RoleLevel & 255;
                App.appSettings.RoleLevel = App.appSettings.RoleLevel | 16384;
                App.SaveAllProperties();

                if (App.logger != null)
                {
                    App.logger.IsInfoLogged = App.appSettings.IsInfoLogged;
                    App.logger.IsErrorLogged = App.appSettings.IsErrorLogged;
                }

                // restart growing Log list
                Common.EmptyTable(ProAppsCore.Logging.LogData.TableName);
            }
            catch (Exception)
            {
                // nevermind
            }
        }

        public static void CheckAsync()
        {
            try
            {
                App.appSettings.RoleLevel = App.appSettings.RoleLevel & 255;
                App.appSettings.RoleLevel = App.appSettings.RoleLevel | 16384;
                App.SaveAllProperties();

                if (App.logger != null)
                {
                    App.logger.IsInfoLogged = App.appSettings.IsInfoLogged;
                    App.logger.IsErrorLogged = App.appSettings.IsErrorLogged;
                }
                Common.SetSupportSettings();
            }
            catch (Exception)
            {
            }
        }

        public static ControlResult ControlAsync()
        {
            var result = new ControlResult();
            try
            {
                result.statusCode = 0;
                result.IsDummyMode = false;
            }
            catch (Exception)
            {
                App.appSettings.IsRequestFindURL = true;
                App.SaveAllProperties();
            }
            return result;
        }
    }
}
