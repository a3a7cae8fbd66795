/*
 * Receives scan results through a broadcast receiver: InitDevice stores the options and registers
 * a ZebraBroadCastReceiver for IntentAction, and ReleaseDevice unregisters it. Each matching
 * intent becomes at most one ScannerResult, which HandleData raises as OnData on the UI thread.
 * StartScanner and StopScanner send nothing, so results arrive whenever the device broadcasts
 * between InitDevice and ReleaseDevice.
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
    public class ZebraBroadCastReceiver : BroadcastReceiver
    {
        ZebraScanner scanner;
        public ZebraBroadCastReceiver(ZebraScanner scanner)
        {
            this.scanner = scanner;
        }

        /// <summary>
        /// Intents with any other action are ignored.
        /// </summary>
        public override void OnReceive(Context context, Intent intent)
        {
            if (intent.Action == ZebraScanner.IntentAction)
            {
                var data = new List<ScannerResult>(2);

                var value = intent.GetStringExtra(ZebraScanner.IntentBarcodeData);
                // The label type is read as a string extra and used unchanged as the code id.
                string codeId = intent.GetStringExtra(ZebraScanner.IntentBarcodeType); 
                string source = intent.GetStringExtra(ZebraScanner.IntentBarcodeSource);
                // Raw data stays null; the IntentBarcodeRawData key is not read.
                byte[] rawData = null;

                // A missing or empty value leaves the list empty, yet HandleData is still called,
                // so OnData can fire with no results.
                if (!String.IsNullOrEmpty(value))
                {
                    var newValue = new ScannerResult(value, codeId, source, rawData);
                    data.Add(newValue);
                }

                scanner.HandleData(data);
            }
        }
    }

    public class ZebraScanner : IBarcodeScanner
    {
        BarcodeScannerOptions options;

        ZebraBroadCastReceiver receiver;

        ContextWrapper contextWrapper;

        bool isAttached;

        public event EventHandler<ScanDataEventArgs> OnData;
        public event EventHandler<ScanStatusEventArgs> OnStatus;
        public BarcodeScannerOptions Options { get => options; set => options = value; }
        /// <summary>
        /// The soft scanner trigger is never offered, whatever Options holds.
        /// </summary>
        public bool ShowSoftScannerTrigger => false;
        public List<string> GetAvailableScanners()
        {
            // Always a single fixed name.
            return new List<string>() { "Zebrascanner" };
        }

        public bool InitDevice(BarcodeScannerOptions options)
        {
            // Replaced even when the argument is null.
            this.options = options;
            // Register broadcast receiver
            receiver = new ZebraBroadCastReceiver(this);
            var filter = new IntentFilter();
            filter.AddAction(IntentAction);
            contextWrapper = new ContextWrapper(Application.Context);
            contextWrapper.RegisterReceiver(receiver, filter);

            // Set without asking the hardware, and InitDevice always reports true.
            isAttached = true;
            return true;
        }

        public void ReleaseDevice()
        {
            // A second call finds contextWrapper null and skips unregistering.
            if (contextWrapper != null)
                contextWrapper.UnregisterReceiver(receiver);
            contextWrapper = null;
            isAttached = false;
        }

        public bool IsScannerAttached()
        {
            return isAttached;
        }

        public void InitDecoders()
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// The task does no work and completes at once; no broadcast is sent.
        /// </summary>
        public async Task StartScanner(bool setContinuousMode, bool showScanningUI = false)
        {
            await Task.Run(() =>
            {
            });
        }

        public void StopScanner()
        {
        }

        public void HandleData(List<ScannerResult> data)
        {
            // Queues the OnData raise on the UI thread; no handler attached means nothing happens.
            MainThread.BeginInvokeOnMainThread(() => { OnData?.Invoke(this, new ScanDataEventArgs(data)); });
        }

        public void HandleStatus(Exception ex, string status, BarcodeScannerStatus barcodeScannerStatus)
        {
            MainThread.BeginInvokeOnMainThread(() => { OnStatus?.Invoke(this, new ScanStatusEventArgs(ex, status, barcodeScannerStatus)); });
        }

        /// <summary>
        /// Nothing in this class assigns it, so it stays NotDone.
        /// </summary>
        public  OptionProcessedStatus OptionStatus { get ; set ; } = OptionProcessedStatus.NotDone;
        public static string IntentAction = "com.datawedge.ACTION";
        public static string IntentBarcodeData = "com.symbol.datawedge.data_string";
        public static string IntentBarcodeType = "com.symbol.datawedge.label_type";
        public static string IntentBarcodeSource = "com.symbol.datawedge.source";
        /// <summary>
        /// Declared key that the receiver does not read.
        /// </summary>
        public static string IntentBarcodeRawData = "com.symbol.datawedge.decode_data";
    }


}
