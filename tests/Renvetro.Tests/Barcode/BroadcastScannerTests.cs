using System.Text;
using Android.Content;
using Android.Runtime;
using BarcodeScanning;
using BarcodeScanning.Helpers;
using Xunit;

namespace Renvetro.Tests.Barcode;

public class BroadcastScannerTests
{
    readonly List<List<ScannerResult>> reports = new();

    static void Send(Intent intent)
    {
        global::Android.App.Application.Context.SendBroadcast(intent);
        ConsoleScreen.Settle();
    }

    static Intent[] SentSince(int count) => AndroidDevice.SentBroadcasts.Skip(count).ToArray();

    [Fact]
    public void ZebraDataWedgeBroadcastIsReported()
    {
        var scanner = new ZebraScanner();
        Assert.True(scanner.InitDevice(new BarcodeScannerOptions()));
        scanner.OnData += (s, e) => reports.Add(e.ScannerResults);

        Send(new Intent(ZebraScanner.IntentAction).PutExtra(ZebraScanner.IntentBarcodeData, "5410013108009")
            .PutExtra(ZebraScanner.IntentBarcodeType, "LABEL-TYPE-EAN13").PutExtra(ZebraScanner.IntentBarcodeSource, "scanner"));
        Send(new Intent(ZebraScanner.IntentAction).PutExtra(ZebraScanner.IntentBarcodeData, ""));
        scanner.ReleaseDevice();
        Send(new Intent(ZebraScanner.IntentAction).PutExtra(ZebraScanner.IntentBarcodeData, "after release"));

        Assert.Equal(2, reports.Count);
        var result = Assert.Single(reports[0]);
        Assert.Equal(("5410013108009", "LABEL-TYPE-EAN13", "scanner"), (result.Barcode, result.BarcodeType, result.Source));
        Assert.Empty(reports[1]);
    }

    [Fact]
    public void NewlandBroadcastWithTwoBarcodesIsReported()
    {
        var scanner = new NewlandScanner();
        Assert.True(scanner.InitDevice(new BarcodeScannerOptions()));
        scanner.OnData += (s, e) => reports.Add(e.ScannerResults);

        Send(new Intent(NewlandScanner.IntentAction)
            .PutExtra(NewlandScanner.IntentBarcodeData, "BE-1").PutExtra(NewlandScanner.IntentBarcodeType, 3)
            .PutExtra(NewlandScanner.IntentBarcodeSource, "Code128").PutExtra(NewlandScanner.IntentBarcodeRawData, Encoding.ASCII.GetBytes("BE-1"))
            .PutExtra(NewlandScanner.IntentBarcodeData2, "NL-2").PutExtra(NewlandScanner.IntentBarcodeType2, 11));
        scanner.ReleaseDevice();

        var results = Assert.Single(reports);
        Assert.Equal(new[] { ("BE-1", "3", "Code128", "BE-1"), ("NL-2", "11", "Code128", null) },
            results.Select(r => (r.Barcode, r.BarcodeType, r.Source, r.RawData == null ? null : Encoding.ASCII.GetString(r.RawData))));
    }

    [Fact]
    public async Task NewlandConfigurationAndTriggerAreSentAsBroadcasts()
    {
        var config = new NLScannerConfig
        {
            Parameters = new()
            {
                new() { Name = "TRIGGER_MODE", Value = "2", ValueType = "INT" },
                new() { Name = "INTERVAL", Value = "3000000000", ValueType = "LONG" },
                new() { Name = "SOUND", Value = "true", ValueType = "BOOLEAN" },
                new() { Name = "SUFFIX", Value = "#", ValueType = "STRING" },
            },
            Symbologies = new() { new() { CodeID = "QR", Property = "Enable", Value = "true" } },
        };
        int before = AndroidDevice.SentBroadcasts.Count;
        var scanner = new NewlandScanner();
        Assert.True(scanner.InitDevice(new BarcodeScannerOptions { Configuration = config, ScanTimeOut = 3, ScanMultiple = true }));
        Assert.Equal(OptionProcessedStatus.OK, scanner.OptionStatus);
        await scanner.StartScanner(true);
        scanner.StopScanner();
        scanner.ReleaseDevice();

        var sent = SentSince(before);
        var scanCfg = NewlandScanner.IntentSetParameter;
        Assert.Equal(new[] { scanCfg, scanCfg, scanCfg, scanCfg, NewlandScanner.IntentSetSymbology, scanCfg, "nlscan.action.SCANNER_TRIG", scanCfg },
            sent.Select(i => i.Action));
        Assert.Equal(2, sent[0].GetIntExtra("TRIGGER_MODE", 0));
        Assert.Equal(3000000000L, sent[1].GetLongExtra("INTERVAL", 0));
        Assert.True(sent[2].GetBooleanExtra("SOUND", false));
        Assert.Equal("#", sent[3].GetStringExtra("SUFFIX"));
        Assert.Equal(("QR", "Enable", "true"), (sent[4].GetStringExtra("CODE_ID"), sent[4].GetStringExtra("PROPERTY"), sent[4].GetStringExtra("VALUE")));
        Assert.Equal(1, sent[5].GetIntExtra("EXTRA_SCAN_POWER", -1));
        Assert.Equal((3, 2), (sent[6].GetIntExtra("SCAN_TIMEOUT", 0), sent[6].GetIntExtra("SCAN_TYPE", 0)));
        Assert.Equal(0, sent[7].GetIntExtra("EXTRA_SCAN_POWER", -1));

        // JSON with a value type the scanner does not know, and JSON that does not parse.
        var statuses = new List<BarcodeScannerStatus>();
        var unknownType = new NewlandScanner();
        Assert.False(unknownType.InitDevice(new BarcodeScannerOptions { Configuration = "{\"Parameters\":[{\"Name\":\"X\",\"Value\":\"1.5\",\"ValueType\":\"FLOAT\"}],\"Symbologies\":[]}" }));
        var badJson = new NewlandScanner();
        badJson.OnStatus += (s, e) => statuses.Add(e.status);
        Assert.False(badJson.InitDevice(new BarcodeScannerOptions { Configuration = "{Parameters:" }));
        ConsoleScreen.Settle();
        Assert.Equal(OptionProcessedStatus.FailedProcessingOptions, badJson.OptionStatus);
        Assert.Equal(new[] { BarcodeScannerStatus.Error }, statuses);
        unknownType.ReleaseDevice();
        badJson.ReleaseDevice();
    }

    [Fact]
    public void ConvertReplacesBytesOfTheRawData()
    {
        var result = new ScannerResult("AB?CD", "Code128", "Camera", Encoding.UTF8.GetBytes("AB\u001dCD\u001e"));
        var replacements = new List<ByteReplacement> { new(0x1d, (byte)'|'), new(0x1e, 0) };

        Assert.Equal("AB|CD\u001e", result.Convert(replacements));
        Assert.Equal(Encoding.UTF8.GetBytes("AB|CD\u001e"), result.RawData);
        Assert.Equal(string.Empty, new ScannerResult().Convert(replacements));
    }
}
