namespace Renvetro.Data
{
    
    /// <summary>
    /// DeviceInfo.Current.Platform == DevicePlatform.Android -> remotenotification.Data.Extras.Keys
    /// md KEY1
    /// p KEY2
    /// DeviceInfo.Current.Platform == DevicePlatform.iOS -> remotenotification.Data.ExpandoObject
    /// md KEY1
    /// </summary>
    public class PushMessageAndroid
    {
        public string md { get; set; }
        public string p { get; set; }
    }

    /// <summary>
    /// DeviceInfo.Current.Platform == DevicePlatform.iOS
    ///     md KEY1 {"uid": string}
    ///     "p": string
    /// </summary>
    public class PushMessageiOS
    {
        public md md { get; set; }
    }

    public class md
    {
        public string uid { get; set; }
    }

    public class PushMessageEvent
    {
        public DateTime LogTime { get; set; }
        public string UID { get; set; }
        public bool IsAppInForeground { get; set; }
        public string Type { get; set; }

        public bool IsReceivedType { get { return Type == "R"; } }
        public bool IsAcceptedType { get { return Type == "A"; } }

        public PushMessageEvent(string uid, string type)
        {
            LogTime = DateTime.Now;
            UID = uid;
            Type = type;
            IsAppInForeground = App.IsInForeground;
        }
    }
}
