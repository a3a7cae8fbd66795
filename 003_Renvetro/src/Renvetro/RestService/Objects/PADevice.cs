/*
 * Device and app description sent with check and login requests, including push registration
 * fields.
 */
using System;

namespace Renvetro.RESTService.Objects
{
    public class PADevice
    {
        public string ID { get; set; }
        public string PushToken { get; set; }        
        public string PushHardwareID { get; set; }
        public string PushAppCode { get; set; }
        public string Model { get; set; }
        public string Name { get; set; }
        public string Version { get; set; }
        public string Platform { get; set; }
        public string Idiom { get; set; }
        public string AppVersion { get; set; }
        public string AppBuildNumber { get; set; }

        public PADevice()
        {
        }

        /// <summary>
        /// Copies all eleven properties from device, giving a separate object that can change
        /// without touching the source; a null device throws NullReferenceException on the first
        /// read.
        /// </summary>
        public PADevice(PADevice device)
        {
            ID = device.ID;
            PushToken = device.PushToken;
            PushHardwareID = device.PushHardwareID;
            PushAppCode = device.PushAppCode;
            Model = device.Model;
            Idiom = device.Idiom;
            Name = device.Name;
            Version = device.Version;
            Platform = device.Platform;
            AppVersion = device.AppVersion;
            AppBuildNumber = device.AppBuildNumber;
        }
    }
}
