using Renvetro.Helpers;

namespace Renvetro.Data
{
    /// <summary>
    /// FID,Pos,Ringnr,Kön,Klockslag,Dist,Depå,DepåNr,R1,Dist1,R2,Dist2,R3,Dist3,R4,Dist4,Logg,Snitt,FPos,Loggstatus,Namn,Info,Stakad,Niv1,Niv2,Niv3,Niv4,Km,KTro,Tpris,ValTid,MTid,START_POS,Tid,LagTid,LopTid,Arr,ARH,ErslTid,Förb1,Förb2,Förb3,Förb4,Kat,Vinnare,Pris,ArrKl,ArrPl,Loggrec,Flygpin,SID,VMTid,MVMTid,TempNr,TračID,Adress,Ort,TOid,Eget,FäJu,VinnareLogg,RingID,RingNrOriginal,Land,KlubbID,Klubb,Elnr,Efternamn,Förnamn,Finaltid,TRžID,PartnerFnamn,PartnerEnamn,PartnerFTid,PartnerETid,PartnerKlubbID,FinaltidIncPartner,PartnerRingnr,PartnerNamn,Väglag,Vind,Sikt,DatumSlappt,ChipKod,FriendlyName,IsTraining,Distance,STier1,FTier1,STier2,FTier2,STier3,FTier3,Abort,LicenseID,TblFlight
    /// </summary>
    public class FDetail : BindableBase
    {
        public int ID { get; set; }
        public int FlightID { get; set; }
        /// <summary>
        /// Loaded from Flight
        /// </summary>
        public string FlightName { get; set; }
        public int Pos { get; set; }
        public string RingNr { get; set; }
        public string Gender { get; set; }
        public DateTime ClockTime { get; set; }
        public int Designated { get; set; }
        public string Depot { get; set; }
        public string Info { get; set; }
        public decimal Speed { get; set; }
        public int Niv1 { get; set; }
        public int Niv2 { get; set; }
        public int Niv3 { get; set; }
        public int Niv4 { get; set; }
        public string Niv
        {
            get
            {
                var n1 = Common.Translate("Niv1", "???1");
                var n2 = Common.Translate("Niv2", "???2");
                var n3 = Common.Translate("Niv3", "???3");
                var n4 = Common.Translate("Niv4", "???4");
                return $"{n1}:{(Niv1 == 0 ? "-" : Niv1.ToString())} {n2}:{(Niv2 == 0 ? "-" : Niv2.ToString())} {n3}:{(Niv3 == 0 ? "-" : Niv3.ToString())} {n4}:{(Niv4 == 0 ? "-" : Niv4.ToString())}";
            }
        }
        public string Category { get; set; }
        public string Cat
        {
            get
            {
                if (string.IsNullOrEmpty(Category)) { return string.Empty; }
                return Category;
            }
        }
        public bool HasCategory
        {
            get { return !string.IsNullOrEmpty(Category); }
        }
        public bool IsTraining { get; set; }
        public string ChipCode { get; set; }
        public string FriendlyName { get; set; }
        public int Distance { get; set; }

    }
}
