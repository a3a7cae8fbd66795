using ProAppsCore.Logging;

namespace Renvetro.Data
{
    /// <summary>
    /// For GPS-box:
    /// 22,55:Gods sommartelt vinthund(SN=ABCD) v = 22,55 km/tim.
    ///    GPS : 230 / 12
    ///    Ser ut som grå boks i kartan.
    ///    Senaste position 13:10:57
    ///    Licensdatum 2021-10-18
    ///    License ID=11
    /// Utnyttjad kapacitet                                                                               48,9%
    /// Alla gps-individer                                                                                73
    /// data alla gps-individer
    /// GPS    #    DAT_DATUM    DAT_TID    DAT_DIST    DAT_DISTQ    DAT_PHIQ    DAT_LAMBDAQ    DAT_TemperatureQ
    /// </summary>
    public class Box
    {
        public int ID { get; set; }                 // EqipmentID
        public int GSMSignal { get; set; }
        public int SatelliteCount { get; set; }     // GPS Q
        public int Qty { get; set; }
        public string SN { get; set; }
        public string License { get; set; }
        public string HexColor { get; set; } = "#FFFFFFFF";
    }

}
