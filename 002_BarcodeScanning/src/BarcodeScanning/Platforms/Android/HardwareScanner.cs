/*
 * Presents the scanner interface with a fixed soft-trigger flag and a fixed option status, and
 * raises data and status notifications on the UI thread through HandleData and HandleStatus.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using BarcodeScanning.Helpers;
using Microsoft.Maui.ApplicationModel;
using static Android.Views.ActionMode;

namespace BarcodeScanning
{
    public class HardwareScanner : IBarcodeScanner
    {
        BarcodeScannerOptions options;
        public BarcodeScannerOptions Options { get => options; set => options = value; }
        /// <summary>
        /// The soft scanner trigger is never offered for this scanner, whatever Options holds.
        /// </summary>
        public bool ShowSoftScannerTrigger => false;

        /// <summary>
        /// Nothing in this class assigns a status, so callers reading OptionStatus always get
        /// NotDone.
        /// </summary>
        public OptionProcessedStatus OptionStatus => OptionProcessedStatus.NotDone;

        public event EventHandler<ScanDataEventArgs> OnData;
        public event EventHandler<ScanStatusEventArgs> OnStatus;

        public List<string> GetAvailableScanners()
        {
            throw new NotImplementedException();
        }

        public void InitDecoders()
        {
            throw new NotImplementedException();
        }

        public bool InitDevice(BarcodeScannerOptions options = null)
        {
            throw new NotImplementedException();
        }

        public bool IsScannerAttached()
        {
            throw new NotImplementedException();
        }

        public void ReleaseDevice()
        {
            throw new NotImplementedException();
        }

        public Task StartScanner(bool setContinuousMode, bool showScanningUI = false)
        {
            throw new NotImplementedException();
        }

        public void StopScanner()
        {
            throw new NotImplementedException();
        }

        public void HandleStatus(Exception ex, string status, BarcodeScannerStatus barcodeScannerStatus)
        {
            // BeginInvokeOnMainThread queues the raise and returns at once, so subscribers run
            // later on the UI thread; the ?. call does nothing when no handler is attached.
            MainThread.BeginInvokeOnMainThread(() => { OnStatus?.Invoke(this, new ScanStatusEventArgs(ex, status, barcodeScannerStatus)); });
        }

        public void HandleData(List<ScannerResult> data)
        {
            // The data list is raised on the UI thread after this method returns; no handler
            // attached means nothing happens.
            MainThread.BeginInvokeOnMainThread(() => { OnData?.Invoke(this, new ScanDataEventArgs(data)); });
        }
    }
}
