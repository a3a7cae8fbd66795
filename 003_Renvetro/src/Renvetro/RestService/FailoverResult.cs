/*
 * Adds a retry flag to a status result, starting false on construction.
 */
namespace Renvetro.RESTService
{
    public class FailoverResult : ProAppsCore.WPApp.Base.StatusResult
    {
        public bool doRetry { get; set; }

        public FailoverResult()
        {
            this.doRetry = false;
        }
    }
}
