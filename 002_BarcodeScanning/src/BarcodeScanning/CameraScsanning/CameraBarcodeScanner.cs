using BarcodeScanning.Helpers;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls.Shapes;
using Microsoft.Maui.Devices;
using Microsoft.Maui.Layouts;
using ProAppsCore.Logging;
using ZXing.Net.Maui;

namespace BarcodeScanning.CameraScsanning
{
    public class CameraBarcodeScanner : IBarcodeScanner
    {
        BarcodeScannerOptions options;
        bool isInited = false;
        CameraScanningPage cameraPage;

        /// <summary>
        /// Event triggered on data receive
        /// </summary>
        public event EventHandler<ScanDataEventArgs> OnData;

        /// <summary>
        /// Event triggered on status change
        /// </summary>
        public event EventHandler<ScanStatusEventArgs> OnStatus;

        /// <summary>
        /// configuration options for barcode scanner
        /// </summary>
        public BarcodeScannerOptions Options { get => options; set => options = value; }

        /// <summary>
        /// indicates whether scanner wants to display button 
        /// to receive barcode string from system hardware ou system keyboard
        /// </summary>
        public bool ShowSoftScannerTrigger => true;
        public List<string> GetAvailableScanners()
        {
            return new List<string>() { "Camera" };
        }

        public bool InitDevice(BarcodeScannerOptions? inputOptions = null)
        {
            Logger.Instance?.LogInfo($"options:{inputOptions}");
            OptionStatus = OptionProcessedStatus.NotDone;
            if (inputOptions != null) { options = inputOptions; }
            if (DeviceInfo.Current.Platform == DevicePlatform.WinUI)
            {
                return false;
            };
            isInited = true;
            return true;
        }

        /// <summary>
        /// return selected device status in general(ON/OFF) not only whether it is attached
        /// </summary>
        public bool IsScannerAttached()
        {
            return isInited;
        }

        /// <summary>
        /// destroy scanner SDK
        /// </summary>
        public void ReleaseDevice()
        {
        }

        public void InitDecoders()
        {
        }

        /// <summary>
        /// normally it is different that InitDevice function, because InitDevice is 
        /// bascically initializes SDK which you need just ones, StartScanner is
        /// responsible for actual operation of scanner like enable laset, RC522 chip, etc...
        /// </summary>
        public async Task StartScanner(bool setContinuousMode, bool showScanningUI = false)
        {
            if (showScanningUI)
            {
                cameraPage = new CameraScanningPage(this);
                await options.ParentPage.Navigation.PushAsync(cameraPage);
            }
        }

        public void StopScanner()
        {
        }

        public void HandleData(List<ScannerResult> data)
        {
            MainThread.BeginInvokeOnMainThread(() =>
            {
                OnData?.Invoke(this, new ScanDataEventArgs(data));
            });

        }
        public void HandleStatus(Exception? ex, string status, BarcodeScannerStatus barcodeScannerStatus)
        {
            MainThread.BeginInvokeOnMainThread(() =>
            {
                OnStatus?.Invoke(this, new ScanStatusEventArgs(ex, status, barcodeScannerStatus));
            });
        }

        public OptionProcessedStatus OptionStatus { get; set; } = OptionProcessedStatus.NotDone;
    }
}
