/*
 * Response to a load request, where each list holds one kind of data. LoadTranslations replaces
 * the stored labels only when TextLabels is not null.
 */
using System.Collections.Generic;
using Renvetro.Data;
using ValnoFen.MarkupExtention.TranslateDB;
using Renvetro.ORM;

namespace Renvetro.RESTService.Result
{
    public class LoadDataResult : Objects.ExtendedStatusResult
    {
        public List<TextLabel> TextLabels { get; set; }             
        public List<Depot> Depots { get; set; }
        public List<Flight> Flights { get; set; }
        public List<Box> Boxes { get; set; }
        public List<Country> Countries { get; set; }                 
        public List<Tag> Tags { get; set; }
        public List<FDetail> Details { get; set; }
        public LinkPack LinkPack { get; set; }

        public List<UserSetting> UserSettings { get; set; }
        /// <summary>
        /// Tags, LinkPack and UserSettings are not set here and keep their default of null.
        /// </summary>
        public LoadDataResult() : base()
        {
            TextLabels = null;
            Depots = null;
            Flights = null;
            Boxes = null;
            Countries = null;
            Details = null;
        }
    }
}
