using ProAppsCore.Logging;
using Renvetro.RESTService;
using Renvetro.RESTService.Input;
using Renvetro.RESTService.Objects;
using Renvetro.RESTService.Result;
using ProAppsCore.WPApp.Base;
using Microsoft.Maui.Networking;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Devices;

namespace Renvetro.Helpers
{
    public class RESTApi
    {
        static bool IsSaveDataBusy = false;
        static RestHandler service;
        private const string specialException = "Exception 0x301215096140";

        public RESTApi()
        {
        }

        /// <summary>
        /// Creates a RestHandler if it doesn't exist or URL is different
        /// </summary>
        public static void CreateRestHandler()
        {
            if ((service == null) || (service.Url != App.appSettings.LoggingServiceURL))
            {
                if (string.IsNullOrEmpty(App.appSettings.LoggingServiceURL) || (!App.appSettings.LoggingServiceURL.Contains("http")))
                {
                    App.appSettings.LoggingServiceURL = InfoManager.loggingServiceURL;
                }
                service = new RestHandler(App.appSettings.LoggingServiceURL);
                App.logger.LogInfo("Created new RestHandler for LoggingAPI with Url:" + App.appSettings.LoggingServiceURL);
            }
        }

        public static async Task SaveDataAsync(bool ignoreEmptyLog)
        {
            if (App.appSettings.IsSimulatingLoggingAPI)
            {
                SimulLoggingRESTApi.SaveDataAsync(true);
                return;
            }
            if (IsSaveDataBusy)
            {
                App.logger.LogInfo("IsSaveDataBusy : YES");
                return;
            }
            var input = new SaveDataInput();
            try
            {
                IsSaveDataBusy = true;
                if (Connectivity.NetworkAccess == NetworkAccess.Internet)
                {
                    App.logger.LogInfo("Start");
                    input.ClientID = App.appSettings.ClientID;
                    input.DeviceID = App.appSettings.DeviceID;
                    input.LanguageID = App.appSettings.languageID;
                    input.InstallationID = App.appSettings.installationID;
                    input.ConnectionName = App.appSettings.ConnectionName;

                    input.Loggings = App.dbContext.Query<LogData>("select * from " + LogData.TableName + " where IsReported=0");
                    App.logger.LogInfo($"Ready to save: loggings:{input.Loggings.Count}");

                    if ((input.Loggings.Count != 0) || ignoreEmptyLog)
                    {

                        CreateRestHandler();
                        bool useCompression = input.Loggings.Count > 50;
                        var result = await service.SaveDataAsync(input, useCompression);
                        if (result.statusCode != 0)
                        {
                            throw new Exception(result.status);
                        }
                        Common.SaveAppSettingsFromServer(result);
                        if (input.Loggings.Count != 0)
                        {
                            var ID = input.Loggings.Max(e => e.ID);
                            App.dbContext.Execute("update " + LogData.TableName + " set IsReported=1 where IsReported=0 AND ID<=?", ID);
                        }

                        App.logger.LogInfo("Completed OK");
                    }
                }
                else
                {
                    App.logger.LogError("No network");
                }
            }
            catch (Exception ex)
            {
                App.logger.LogError("SaveDataAsync failed", ex);
                App.appSettings.IsRequestFindURL = true;
                App.SaveAllProperties();
                // cleanup excessive logs
                try
                {
                    App.logger.LogInfo($"Start clean-up excessive logs:{input.Loggings.Count}");
                    if (input.Loggings.Count >= 200)
                    {
                        var ID = input.Loggings.Max(e => e.ID);
                        App.dbContext.Execute("update " + LogData.TableName + " set IsReported=1 where IsReported=0 AND ID<=?", ID);
                    }
                }
                catch (Exception ex2)
                {
                    App.logger.LogError("SaveDataAsync - Clean-up excessive logs failed", ex2);
                }
                finally
                {
                    App.logger.LogInfo("End clean-up excessive logs");
                }
            }
            IsSaveDataBusy = false;
        }

        public static async Task<StatusResult> CheckAsync()
        {
            var result = new StatusResult();
            App.logger.LogInfo("CheckAsysnc : start");
            if (Connectivity.NetworkAccess == NetworkAccess.Internet)
            {
                try
                {

                    var input = new CheckInput
                    {
                        DeviceID = App.appSettings.DeviceID,
                        LanguageID = App.appSettings.languageID,
                        InstallationID = App.appSettings.installationID,
                        ConnectionName = App.appSettings.ConnectionName,
                        Device = new PADevice(App.myDevice)
                    };

                    CreateRestHandler();
                    var output = await service.CheckAsync(input);
                    if (output.statusCode != 0)
                    {
                        throw new Exception(output.status);
                    }
                    Common.SaveAppSettingsFromServer(output);
                    // CAN BE NULL, if FindURL didn't work
                    Common.SetSupportSettings();
                    App.logger.LogInfo("CheckAsysnc : OK");

                    // Special CONDITION : if enabled-date is expired then...
                    if (output.MaxDateTime < DateTime.Now)
                    {
                        App.logger.LogInfo($"CheckAsysnc : {specialException}");
                        result.statusCode = 500; // Server error
                        result.status = specialException;
                    }
                }
                catch (Exception ex)
                {
                    result.statusCode = 1;
                    result.status = $"{ex.Message}";
                    App.logger.LogError("CheckAsync failed", ex);
                    App.appSettings.IsRequestFindURL = true;
                    App.appSettings.RoleLevel = App.appSettings.RoleLevel | 16384;
                    App.SaveAllProperties();
                }
            }
            else
            {
                result.statusCode = 2;
                result.status = "No netwoork";
                App.logger.LogError("CheckAsysnc : No network");
            }
            return result;
        }

        public static async Task<ControlResult> ControlAsync()
        {
            if (App.appSettings.IsSimulatingLoggingAPI)
            {
                return SimulLoggingRESTApi.ControlAsync();
            }
            App.logger.LogInfo("ControlAsync : start");
            var result = new ControlResult();
            if (Connectivity.NetworkAccess == NetworkAccess.Internet)
            {

                try
                {
                    var input = new ControlInput
                    {
                        ClientID = App.appSettings.ClientID,
                        DeviceID = App.appSettings.DeviceID,
                        LanguageID = App.appSettings.languageID,
                        InstallationID = App.appSettings.installationID,
                        AppBuildNumber = AppInfo.BuildString,
                        AppVersion = AppInfo.VersionString,
                        Model = DeviceInfo.Model,
                        Name = DeviceInfo.Name,
                        Platform = DeviceInfo.Platform.ToString(),
                        Version = DeviceInfo.Version.ToString(),
                        PushAppCode = App.appSettings.PushAppCode,
                        PushToken = App.appSettings.PushToken
                    };
                    CreateRestHandler();
                    result = await service.ControlAsync(input);
                    if (result.statusCode != 0)
                    {
                        throw new Exception(result.status);
                    }
                    App.logger.LogInfo("ControlAsync : OK");
                }
                catch (Exception ex)
                {
                    App.logger.LogError("ControlAsync failed", ex);
                    App.appSettings.IsRequestFindURL = true;
                    App.SaveAllProperties();
                }
            }
            else
            {
                App.logger.LogError("ControlAsync : No network");
                result.statusCode = 10; // No network
                result.status = "No network";
            }
            return result;
        }

    }
}
