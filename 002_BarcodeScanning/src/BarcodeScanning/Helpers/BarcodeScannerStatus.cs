namespace BarcodeScanning.Helpers
{
    /// <summary>
    /// Status reported by a scanner through its OnStatus event.
    /// </summary>
    public enum BarcodeScannerStatus
    {
        None,
        Error
    }

    /// <summary>
    /// How far the scanner got with the configuration of its options.
    /// </summary>
    public enum OptionProcessedStatus
    {
        NotDone,
        OK,
        FailedLoadingJsonConfig,
        FailedProcessingOptions
    }
}
