/*
 * Control response adding a dummy-mode flag and a control code, which starts at 0.
 */
namespace Renvetro.RESTService.Result
{
    public class ControlResult : ProAppsCore.WPApp.Base.StatusResult
    {
        public bool IsDummyMode { get; set; }
        public int ControlCode { get; set; }
        public ControlResult()
        {
            ControlCode = 0;
        }
    }
}
