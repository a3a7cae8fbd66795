/*
 * Request for data from the service: RequestedData names what is wanted, as LoadTranslations sends
 * "LABELS", and the other fields narrow it by IDs, user, date range and position.
 */
using System;
using System.Collections.Generic;

namespace Renvetro.RESTService.Input
{
    public class LoadDataInput : Objects.ExtendedInput
    {
        public string RequestedData { get; set; }    
        public List<int> FlightIDs { get; set; }
        public string UserID { get; set; }
        public DateTime StartDate { get; set; }
        public DateTime EndDate { get; set; }
        public List<int> DepotIDs { get; set; }
        public double Longitude { get; set; }
        public double Latitude { get; set; }
        public LoadDataInput() : base()
        {
            // Starts empty rather than null.
            RequestedData = string.Empty;
        }
    }
}
