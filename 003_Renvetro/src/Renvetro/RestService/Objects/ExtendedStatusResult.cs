/*
 * Status result that can carry server settings; AppSettings stays null when there are none, and
 * Common.SaveAppSettingsFromServer then changes nothing.
 */
using Renvetro.Data;
using Renvetro.ORM;
using ProAppsCore.WPApp.Base;
using ValnoFen.MarkupExtention.TranslateDB;

namespace Renvetro.RESTService.Objects
{
    public class ExtendedStatusResult : StatusResult
    {
        public Settings AppSettings { get; set; }
        public ExtendedStatusResult() : base()
        {
            AppSettings = null;
        }
    }
}
