using Renvetro.Helpers;

namespace Renvetro.Data
{
    public class Flight : BindableBase
    {
        public int ID { get; set; }
        public string Name { get; set; }
        public int ArrivalCount { get; set; }
        public int PackCount { get; set; }
        public string Counts { get { return $"{ArrivalCount}/{PackCount}"; } }
        public DateTime StartTime { get; set; }
        public bool IsTraining { get; set; }
        public decimal Speed { get; set; }
        public int Distance { get; set; }
        public string DistanceFormatted { get; set; }
        public string SpeedFormatted { get; set; }
        public string Category { get; set; }
    }
}
