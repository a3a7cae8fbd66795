/*
 * Drives a Newland scanner entirely through Android broadcasts. InitDevice stores the options,
 * registers a NewlandBroadCastReceiver for the result action, and then sends one broadcast per
 * configured parameter and symbology. StartScanner and StopScanner switch scanning on and off with
 * set-parameter broadcasts, optionally followed by a trigger broadcast. Each result intent is read
 * by the receiver into up to two ScannerResult entries, which HandleData raises as OnData on the
 * UI thread. Options must be set, through InitDevice or the Options property, before InitDecoders,
 * StartScanner or ShowSoftScannerTrigger use it, and ReleaseDevice undoes the registration.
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
using ProAppsCore.Logging;
using System.Text.Json;

namespace BarcodeScanning
{
    /// <summary>
    /// One scanner setting; ValueType decides how Value is converted before it is put into an extra
    /// named Name.
    /// </summary>
    public class NLScannerParameter
    {
        public string Name { get; set; }
        public string Value { get; set; }
        public string ValueType { get; set; }
    }
    /// <summary>
    /// One symbology setting, sent as the CODE_ID, PROPERTY and VALUE extras of a symbology
    /// broadcast.
    /// </summary>
    public class NLSymbology
    {
        public string CodeID { get; set; }
        public string Property { get; set; }
        public string Value { get; set; }
    }
    /// <summary>
    /// Configuration shape, filled either directly or by System.Text.Json, whose default matching
    /// of property names to JSON keys is case-sensitive.
    /// </summary>
    public class NLScannerConfig
    {
        public List<NLScannerParameter> Parameters { get; set; }
        public List<NLSymbology> Symbologies { get; set; }

    }

    public class NewlandBroadCastReceiver : BroadcastReceiver
    {
        NewlandScanner scanner;
        public NewlandBroadCastReceiver(NewlandScanner scanner)
        {
            this.scanner = scanner;
        }

        /// <summary>
        /// Intents with any other action are ignored.
        /// </summary>
        public override void OnReceive(Context context, Intent intent)
        {
            if (intent.Action == NewlandScanner.IntentAction)
            {
                // Capacity two matches the two barcode slots a result intent can carry.
                var data = new List<ScannerResult>(2);

                var value = intent.GetStringExtra(NewlandScanner.IntentBarcodeData);
                // The type arrives as an int extra; when it is missing the default gives the
                // string "-1".
                string codeId = intent.GetIntExtra(NewlandScanner.IntentBarcodeType, -1).ToString();
                string source = intent.GetStringExtra(NewlandScanner.IntentBarcodeSource);
                byte[] rawData = intent.GetByteArrayExtra(NewlandScanner.IntentBarcodeRawData);

                // A missing or empty value skips this slot, so no result is made for it.
                if (!String.IsNullOrEmpty(value))
                {
                    var newValue = new ScannerResult(value, codeId, source, rawData);
                    data.Add(newValue);
                }

                // The second slot reuses the source read for the first, since no separate source
                // key is read.
                value = intent.GetStringExtra(NewlandScanner.IntentBarcodeData2);
                codeId = intent.GetIntExtra(NewlandScanner.IntentBarcodeType2, -1).ToString();
                rawData = intent.GetByteArrayExtra(NewlandScanner.IntentBarcodeRawData2);

                if (!String.IsNullOrEmpty(value))
                {
                    var newValue = new ScannerResult(value, codeId, source, rawData);
                    data.Add(newValue);
                }

                // Called even when both slots were empty, so OnData can fire with an empty list.
                scanner.HandleData(data);
            }
        }
    }

    public class NewlandScanner : IBarcodeScanner
    {
        BarcodeScannerOptions options;

        /// <summary>
        /// Kept so ReleaseDevice can unregister the same instance.
        /// </summary>
        NewlandBroadCastReceiver receiver;

        /// <summary>
        /// Non-null only while the receiver is registered; ReleaseDevice checks it before
        /// unregistering.
        /// </summary>
        ContextWrapper contextWrapper;

        /// <summary>
        /// Set by InitDevice and cleared by ReleaseDevice, without asking the hardware.
        /// </summary>
        bool isAttached;

        public event EventHandler<ScanDataEventArgs> OnData;
        public event EventHandler<ScanStatusEventArgs> OnStatus;
        public BarcodeScannerOptions Options { get => options; set => options = value; }
        /// <summary>
        /// Reads Options directly, so it throws NullReferenceException while no options are set.
        /// </summary>
        public bool ShowSoftScannerTrigger => Options.ShowSoftScannerTrigger;
        public List<string> GetAvailableScanners()
        {
            // Always a single fixed name.
            return new List<string>() { "NewlandScanner" };
        }

        public bool InitDevice(BarcodeScannerOptions inputOptions)
        {
            Logger.Instance?.LogInfo($"Options:{inputOptions}");
            // A null argument keeps the options already held, for example ones set through the
            // Options property.
            if (inputOptions != null)
                options = inputOptions;

            // Register broadcast receiver
            receiver = new NewlandBroadCastReceiver(this);
            var filter = new IntentFilter();
            filter.AddAction(IntentAction);
            contextWrapper = new ContextWrapper(Application.Context);
            contextWrapper.RegisterReceiver(receiver, filter);

            // Set before the configuration step, so a configuration failure still leaves the
            // receiver registered and the scanner attached; the return value reports only the
            // configuration.
            isAttached = true;

            // Set config using JSON data
            bool configCompleteSuccessfully = true;
            try
            {
                var context = Application.Context;
                // Preset failure status: it stays only when an unknown ValueType fails without
                // throwing, since exceptions switch it to FailedProcessingOptions and success or a
                // null Configuration set OK.
                OptionStatus = OptionProcessedStatus.FailedLoadingJsonConfig;
                NLScannerConfig nlScannerConfig;

                if (options.Configuration != null)
                {
                    // Configuration can be NLScannerConfig type object or a json string
                    if (options.Configuration.GetType() == typeof(string))
                    {
                        // JSON "null" deserializes to null, and a missing Parameters or
                        // Symbologies list is also null; either throws in the loops below and
                        // lands in the catch.
                        nlScannerConfig = JsonSerializer.Deserialize<NLScannerConfig>((string)options.Configuration);
                    }
                    else
                    {
                        nlScannerConfig = (NLScannerConfig)options.Configuration;
                    }

                    // Apply parameters
                    foreach (NLScannerParameter p in nlScannerConfig.Parameters)
                    {
                        // Matched exactly, so "int" in lower case falls to default.
                        switch (p.ValueType)
                        {
                            case "INT":
                                var intIntent = new Intent(IntentSetParameter);
                                // A non-numeric value throws FormatException, which skips the
                                // remaining parameters and every symbology.
                                intIntent.PutExtra(p.Name, Convert.ToInt32(p.Value));
                                context.SendBroadcast(intIntent);
                                break;
                            case "LONG":
                                var longIntent = new Intent(IntentSetParameter);
                                longIntent.PutExtra(p.Name, Convert.ToInt64(p.Value));
                                context.SendBroadcast(longIntent);
                                break;
                            case "BOOLEAN":
                                var boolIntent = new Intent(IntentSetParameter);
                                // Convert.ToBoolean accepts "true" or "false" in any letter case;
                                // anything else throws.
                                boolIntent.PutExtra(p.Name, Convert.ToBoolean(p.Value));
                                context.SendBroadcast(boolIntent);
                                break;
                            case "STRING":
                                var stringIntent = new Intent(IntentSetParameter);
                                stringIntent.PutExtra(p.Name, p.Value);
                                context.SendBroadcast(stringIntent);
                                break;
                            default:
                                // An unknown type marks failure but the loop goes on with the
                                // remaining parameters and symbologies.
                                configCompleteSuccessfully = false;
                                break;
                        }
                    }

                    // Apply symbologies
                    foreach (NLSymbology s in nlScannerConfig.Symbologies)
                    {
                        // One broadcast per symbology, sent after all parameters.
                        var symbologyIntent = new Intent(IntentSetSymbology);
                        symbologyIntent.PutExtra("CODE_ID", s.CodeID);
                        symbologyIntent.PutExtra("PROPERTY", s.Property);
                        symbologyIntent.PutExtra("VALUE", s.Value);
                        context.SendBroadcast(symbologyIntent);
                    }
                }
            }
            catch (Exception iex)
            {
                configCompleteSuccessfully = false;
                OptionStatus = OptionProcessedStatus.FailedProcessingOptions;
                // The failure is reported through OnStatus on the UI thread, and InitDevice
                // returns false.
                HandleStatus(iex, "Failed InitDevice", BarcodeScannerStatus.Error);
            }

            if (configCompleteSuccessfully)
                OptionStatus = OptionProcessedStatus.OK;

            return configCompleteSuccessfully;
        }

        /// <summary>
        /// A second call finds contextWrapper null and skips unregistering; the receiver field is
        /// left as is.
        /// </summary>
        public void ReleaseDevice()
        {
            if (contextWrapper != null)
                contextWrapper.UnregisterReceiver(receiver);
            contextWrapper = null;
            isAttached = false;
        }

        public bool IsScannerAttached()
        {
            return isAttached;
        }

        /// <summary>
        /// Reapplies only the symbologies, leaves OptionStatus unchanged, and reports failures
        /// through OnStatus instead of a return value; null options throw here and land in the
        /// catch.
        /// </summary>
        public void InitDecoders()
        {
            try
            {
                var context = Application.Context;
                NLScannerConfig nlScannerConfig;

                if (options.Configuration != null)
                {
                    // Configuration can be NLScannerConfig type object or a json string
                    if (options.Configuration.GetType() == typeof(string))
                    {
                        nlScannerConfig = JsonSerializer.Deserialize<NLScannerConfig>((string)options.Configuration);
                    }
                    else
                    {
                        nlScannerConfig = (NLScannerConfig)options.Configuration;
                    }

                    // Apply symbologies
                    foreach (NLSymbology s in nlScannerConfig.Symbologies)
                    {
                        var symbologyIntent = new Intent(IntentSetSymbology);
                        symbologyIntent.PutExtra("CODE_ID", s.CodeID);
                        symbologyIntent.PutExtra("PROPERTY", s.Property);
                        symbologyIntent.PutExtra("VALUE", s.Value);
                        context.SendBroadcast(symbologyIntent);
                    }
                }
            }
            catch (Exception iex)
            {

                HandleStatus(iex, "Failed InitDecoders", BarcodeScannerStatus.Error);
            }
        }

        /// <summary>
        /// The broadcasts are sent from a thread-pool task, and the returned task completes once
        /// they are sent.
        /// </summary>
        public async Task StartScanner(bool setContinuousMode, bool showScanningUI = false)
        {
            await Task.Run(() =>
            {
                // to enable broadcast scan result
                Logger.Instance?.LogInfo($"start : setContinuousMode:{setContinuousMode}, showScanningUI:{showScanningUI}");
                Intent scanIntent = new Intent(IntentSetParameter);
                scanIntent.PutExtra("EXTRA_SCAN_POWER", 1);
                Application.Context.SendBroadcast(scanIntent);
                // Without continuous mode only the power broadcast is sent, and no trigger
                // follows.
                if (setContinuousMode)
                {
                    scanIntent = new Intent("nlscan.action.SCANNER_TRIG");
                    scanIntent.PutExtra("SCAN_TIMEOUT", Options.ScanTimeOut);
                    // Single scan type 1 by default, 2 when ScanMultiple is set.
                    int scanType = 1;
                    if (Options.ScanMultiple)
                        scanType = 2;
                    scanIntent.PutExtra("SCAN_TYPE", scanType);
                    Application.Context.SendBroadcast(scanIntent);
                }
            });
        }

        /// <summary>
        /// Sent synchronously on the calling thread, unlike StartScanner.
        /// </summary>
        public void StopScanner()
        {
            // to disable broadcast scan result
            Logger.Instance?.LogInfo($"start : StopScanner");
            Intent stopIntent = new Intent(IntentSetParameter);
            stopIntent.PutExtra("EXTRA_SCAN_POWER", 0);
            Application.Context.SendBroadcast(stopIntent);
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
        /// Starts at NotDone and is changed only by InitDevice.
        /// </summary>
        public  OptionProcessedStatus OptionStatus { get ; set ; } = OptionProcessedStatus.NotDone;
        /// <summary>
        /// Used both for the receiver's intent filter and for the action check in OnReceive.
        /// </summary>
        public static string IntentAction = "nlscan.action.SCANNER_RESULT";
        /// <summary>
        /// Extra keys the receiver reads for the first and second barcode slots.
        /// </summary>
        public static string IntentBarcodeData = "SCAN_BARCODE1";
        public static string IntentBarcodeType = "SCAN_BARCODE_TYPE";
        public static string IntentBarcodeSource = "SCAN_BARCODE_TYPE_NAME";
        public static string IntentBarcodeRawData = "scan_result_one_bytes";
        public static string IntentBarcodeData2 = "SCAN_BARCODE2";
        public static string IntentBarcodeType2 = "SCAN_BARCODE_TYPE2";
        public static string IntentBarcodeRawData2 = "scan_result_one_bytes2";
        /// <summary>
        /// Actions of the outgoing parameter and symbology broadcasts.
        /// </summary>
        public static string IntentSetParameter = "ACTION_BAR_SCANCFG";
        public static string IntentSetSymbology = "ACTION_BARCODE_CFG";
    }
}
