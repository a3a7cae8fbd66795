using Microsoft.Maui.Devices;
using Newtonsoft.Json;
using ProAppsCore.WPApp.Base;
using Renvetro.Data;
using PushwooshSDK.DotNet.Core;

namespace Renvetro.Helpers
{
    public class PushProvider
    {
        private bool _isEventsInited = false;

        public bool IsPushNotifactionsEnabled { get; set; } = true;
        public string PushToken { get; set; }
        public string PushAppCode { get; set; }
        public string PushHardwareID { get; set; }
        public string PushTokenDirect
        {
            get
            {
                PushToken = PushManager.Instance.PushToken;
                return PushToken;
            }
        }
        public bool IsEventsInited
        {
            get { return _isEventsInited; }
        }


        public event EventHandler<PushNotificationEventArgs> PushAccepted = delegate { };
        public event EventHandler<PushNotificationEventArgs> PushReceived = delegate { };
        public event EventHandler<EventArgs> PushRegistered = delegate { };

        public PushNotificationEventArgs pushNotificationEventArgs;

        public PushProvider()
        {
            PushAccepted = null;
            PushReceived = null;
            PushRegistered = null;
            pushNotificationEventArgs = null;
        }

        private void Instance_RegisterError(object? sender, PushwooshError e)
        {
            // Special case for iOS-Simulator
            if ((DeviceInfo.Current.Platform == DevicePlatform.iOS) && DeviceInfo.Current.Model.Contains("x86"))
            {
                PushAppCode = "EMU-APPCODE";
                PushHardwareID = "emu-hardwareid";
                PushToken = "emu-pushtoken";
                PushRegistered?.Invoke(this, new EventArgs());
            }
        }

        private void Instance_Registered(object? sender, EventArgs e)
        {
            if (DeviceInfo.Current.Platform == DevicePlatform.iOS)
            {
                if (PushManager.Instance != null)
                {
                    PushToken = PushManager.Instance.PushToken;
                    PushAppCode = PushManager.Instance.AppCode;
                    PushHardwareID = PushManager.Instance.HardwareId;
                    PushRegistered?.Invoke(this, new EventArgs());
                }
                else
                {
                    App.logger.LogError("PushManage.Instance is null, pushtoken and others are not set", null);
                    // still calling, will get wrong values
                    PushRegistered?.Invoke(this, new EventArgs());
                }
            }
        }

        private void Instance_PushReceived(object? sender, PushNotificationEventArgs e)
        {
            if (PushReceived == null)
            {
                pushNotificationEventArgs = new PushNotificationEventArgs();
                pushNotificationEventArgs.FromBackground = e.FromBackground;
                pushNotificationEventArgs.Notification = new PushNotification();
                pushNotificationEventArgs.Notification.CustomData = e.Notification.CustomData;
                pushNotificationEventArgs.Notification.Message = e.Notification.Message;
                pushNotificationEventArgs.Notification.Title = e.Notification.Title;
                pushNotificationEventArgs.Notification.Payload = e.Notification.Payload;
            }
            else
            {
                pushNotificationEventArgs = null;
                PushReceived?.Invoke(sender, e);
            }
        }

        private void Instance_PushAccepted(object? sender, PushNotificationEventArgs e)
        {
            if (PushAccepted == null)
            {
                pushNotificationEventArgs = new PushNotificationEventArgs();
                pushNotificationEventArgs.FromBackground = e.FromBackground;
                pushNotificationEventArgs.Notification = new PushNotification();
                pushNotificationEventArgs.Notification.CustomData = e.Notification.CustomData;
                pushNotificationEventArgs.Notification.Message = e.Notification.Message;
                pushNotificationEventArgs.Notification.Title = e.Notification.Title;
                pushNotificationEventArgs.Notification.Payload = e.Notification.Payload;
            }
            else
            {
                pushNotificationEventArgs = null;
                PushAccepted?.Invoke(sender, e);
            }
        }

        public string ExtractMessageID(string payload)
        {
            string result = string.Empty;
            try
            {
                App.logger.LogInfo("Notification payload", payload);
                if (DeviceInfo.Current.Platform == DevicePlatform.Android)
                {
                    var pushMessage = JsonConvert.DeserializeObject<PushMessageAndroid>(payload);
                    if (!string.IsNullOrEmpty(pushMessage.md))
                    {
                        result = JsonConvert.DeserializeObject<md>(pushMessage.md).uid;
                    }
                    else if (!string.IsNullOrEmpty(pushMessage.p))
                    {
                        result = pushMessage.p;
                    }
                    else
                    {
                        result = "nothinginpayload";
                        throw new Exception("Payload not recognized");
                    }
                }
                if (DeviceInfo.Current.Platform == DevicePlatform.iOS)
                {
                    var pushMessage = JsonConvert.DeserializeObject<PushMessageiOS>(payload);
                    result = pushMessage.md.uid;
                }
            }
            catch (Exception ex)
            {
                App.logger.LogError("Failed to parse pushmessage", ex, payload);
            }
            return result;
        }

        public void InitEvents()
        {
            if (PushManager.Instance != null)
            {
                PushManager.Instance.ShowPushNotificationAlerts = true;
                PushManager.Instance.PushAccepted += Instance_PushAccepted;
                PushManager.Instance.PushReceived += Instance_PushReceived;
                PushManager.Instance.Registered += Instance_Registered;
                PushManager.Instance.RegisterError += Instance_RegisterError;
                _isEventsInited = true;
            }
            else
            {
                App.logger.LogError("PushManage.Instance is null, events are not set", null);
            }
        }

        public async Task Initialize()
        {
            if (!_isEventsInited)
            {
                App.logger.LogError("PushProvider events not initialized", null);
                throw new Exception("PushProvider events not initialized");
            }
            PushManager.Instance.Register();

            // Get values directly, since the Registered event is not raised on Android
            if (DeviceInfo.Current.Platform == DevicePlatform.Android)
            {
                PushToken = PushManager.Instance.PushToken;
                PushAppCode = PushManager.Instance.AppCode;
                PushHardwareID = PushManager.Instance.HardwareId;
                int count = 20;
                while ((count-- > 0) && (string.IsNullOrEmpty(PushToken) || string.IsNullOrEmpty(PushHardwareID)))
                {
                    PushToken = PushManager.Instance.PushToken;
                    PushAppCode = PushManager.Instance.AppCode;
                    PushHardwareID = PushManager.Instance.HardwareId;
                    await Task.Delay(1000);     // next tick
                }
                PushRegistered?.Invoke(this, new EventArgs());
            }
            // Special case for iOS-Simulator
            if ((DeviceInfo.Current.Platform == DevicePlatform.iOS) && (DeviceInfo.Current.DeviceType == DeviceType.Virtual))
            {
                PushAppCode = "EMU-APPCODE";
                PushHardwareID = "emu-hardwareid";
                PushToken = "emu-pushtoken";
                PushRegistered?.Invoke(this, new EventArgs());
            }
        }

        public async Task<StatusResult> ProcessTagsAsync(List<Tag> tags)
        {
            var processResult = new StatusResult();
            try
            {
                App.logger.LogInfo("Start ProcessTagsAsync");
                if (tags == null || tags.Count == 0)
                {
                    return processResult;
                }

                var result = await PushManager.Instance.LoadTagsAsync();
                if (result == null)
                {
                    App.logger.LogInfo("LoadTagsAsync returns NULL");
                }
                var bundle = result.Result;

                App.logger.LogInfo("Start processing tags");
                foreach (var tag in tags)
                {
                    switch (tag.Type)
                    {
                        case "string":
                            bundle.PutString(tag.Name, tag.Contents);
                            break;
                        case "list":
                            var temp = tag.Contents.Split(',');
                            var itemList = new List<string>(temp.Length);
                            foreach (var item in temp)
                            {
                                itemList.Add(item);
                            }
                            bundle.PutList(tag.Name, itemList);
                            break;
                        case "integer":
                            int valInt;
                            try
                            {
                                valInt = int.Parse(tag.Contents);
                            }
                            catch (Exception)
                            {
                                valInt = 0;
                            }
                            bundle.PutInteger(tag.Name, valInt);
                            break;
                        default:
                            continue;
                    }
                }
                App.logger.LogInfo("End processing tags");
                await PushManager.Instance.SendTagsAsync(bundle);
                App.logger.LogInfo("SendTagsAsync called");
            }
            catch (Exception ex)
            {
                processResult.statusCode = 1;
                processResult.status = $"{ex.Message}(PP-PA)";
            }
            return processResult;
        }
    }
}
