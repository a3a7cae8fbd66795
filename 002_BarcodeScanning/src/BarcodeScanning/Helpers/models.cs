/*
 * Holds the data passed between a scanner and its callers: session options, event arguments for
 * scan data and status, and scan results that keep decoded text plus optional raw bytes. Raw bytes
 * can be remapped byte by byte and decoded as UTF-8 through Convert.
 */
using Microsoft.Maui.Controls;
using System.Text;

namespace BarcodeScanning.Helpers
{
    public class BarcodeScannerOptions
    {
        public int ScanTimeOut { get; set; } = 5;
        public ContentPage ParentPage { get; set; }
        public bool ShowSimulateButton { get; set; }
        public string SimulationBarcodeContent { get; set; }
        public bool ScanMultiple { get; set; }

        /// <summary>
        /// if true control will display a virtual control (button) to triger scanning ( if not scanning keys in ST)
        /// </summary>
        public bool ShowSoftScannerTrigger { get; set; }

        public object Configuration { get; set; }

    }


    public class ScanDataEventArgs : EventArgs
    {
        List<ScannerResult> scannerResults;

        public List<ScannerResult> ScannerResults => scannerResults;
        /// <summary>
        /// Wraps a single result in a one-element list, so handlers always read ScannerResults as a
        /// list.
        /// </summary>
        public ScanDataEventArgs(ScannerResult scannerResult)
        {
            scannerResults = new List<ScannerResult>() { scannerResult };
        }

        /// <summary>
        /// Stores the caller's list reference directly, so later changes to that list show through
        /// ScannerResults.
        /// </summary>
        public ScanDataEventArgs(List<ScannerResult> scannerResults)
        {
            this.scannerResults = scannerResults;
        }
    }

    public class ByteReplacement
    {
        public byte source { get; set; }

        public byte replacement { get; set; }

        public ByteReplacement(byte source, byte replacement)
        {
            this.source = source;
            this.replacement = replacement;
        }
    }

    public class ScannerResult
    {
        public string Barcode { get; set; }
        public string BarcodeType { get; set; }
        public string Source { get; set; }

        public byte[] RawData { get; set; }

        /// <summary>
        /// Rewrites RawData in place and returns it decoded as UTF-8, or an empty string when
        /// RawData is null; repeated calls apply the replacements again to already changed bytes.
        /// </summary>
        public string Convert(List<ByteReplacement> replacementList)
        {
            if (RawData == null) { return string.Empty; };
            for (int i = 0; i < RawData.Length; i++)
            {
                // Takes the first entry whose source matches; with no match the projection yields
                // 0, so a replacement of 0 also leaves the byte unchanged. Example: with the
                // single entry (0x0D, 0x20), the bytes 41 0D become 41 20 and decode to "A ".
                byte? b = replacementList.Where(f => f.source == RawData[i]).Select(f => f.replacement).FirstOrDefault();
                if (b != null && b != 0)
                {
                    RawData[i] = (byte)b;
                }
            }

            return System.Text.Encoding.UTF8.GetString(RawData);
        }
        /// <summary>
        /// constructor providing string represenatation of raw bytes scanner resutl
        /// </summary>
        public ScannerResult(string barcode, string barcodeType, string source, byte[] rawData = null)
        {
            Barcode = barcode;
            BarcodeType = barcodeType;
            Source = source;
            RawData = rawData;
        }

        public ScannerResult()
        {
            RawData = null;
        }
    }



    public class ScanStatusEventArgs : EventArgs
    {
        string _statusText;

        Exception? _ex;

        BarcodeScannerStatus _status;

        public string statusText => _statusText;

        public Exception? ex => _ex;

        public BarcodeScannerStatus status => _status;

        /// <summary>
        /// Defaults to empty text, no exception and the None status.
        /// </summary>
        public ScanStatusEventArgs()
        {
            _statusText = string.Empty;
            _ex = null;
            _status = BarcodeScannerStatus.None;
        }
        public ScanStatusEventArgs(Exception? ex, string statusText, BarcodeScannerStatus status)
        {
            _ex = ex;
            _statusText = statusText;
            _status = status;

        }
    }
}
