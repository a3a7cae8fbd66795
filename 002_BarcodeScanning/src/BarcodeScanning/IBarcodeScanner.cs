using BarcodeScanning.Helpers;

namespace BarcodeScanning
{
    /// <summary>
    /// A barcode scanner: the camera, or a device's hardware scanner that reports through broadcasts.
    /// </summary>
    public interface IBarcodeScanner
    {
        /// <summary>
        /// Event triggered on data receive
        /// </summary>
        event EventHandler<ScanDataEventArgs> OnData;

        /// <summary>
        /// Event triggered on status change
        /// </summary>
        event EventHandler<ScanStatusEventArgs> OnStatus;

        BarcodeScannerOptions Options { get; set; }

        bool ShowSoftScannerTrigger { get; }

        OptionProcessedStatus OptionStatus { get; }

        List<string> GetAvailableScanners();

        bool InitDevice(BarcodeScannerOptions options = null);

        void ReleaseDevice();

        bool IsScannerAttached();

        void InitDecoders();

        Task StartScanner(bool setContinuousMode, bool showScanningUI = false);

        void StopScanner();

        void HandleData(List<ScannerResult> data);

        void HandleStatus(Exception ex, string status, BarcodeScannerStatus barcodeScannerStatus);
    }
}
