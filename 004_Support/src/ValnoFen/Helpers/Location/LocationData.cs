namespace ValnoFen.Helpers.Location
{
    /// <summary>
    /// One position fix of the device.
    /// </summary>
    public class LocationData
    {
        public double Latitude { get; set; }
        public double Longitude { get; set; }
        public double Course { get; set; }
        public double Speed { get; set; }
        public double HorizontalAccuracy { get; set; }
        public double VerticalAccuracy { get; set; }
        public bool IsValid { get; set; }
        public DateTime TimeStamp { get; set; }
    }

    public class LocationEventArgs : EventArgs
    {
        public LocationData Location { get; }

        public LocationEventArgs(LocationData location)
        {
            Location = location;
        }
    }
}
