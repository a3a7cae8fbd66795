/*
 * Request body adding device details to the shared ExtendedInput fields.
 */
namespace Renvetro.RESTService.Input
{
    public class CheckInput : Objects.ExtendedInput
    {
        public Objects.PADevice Device { get; set; }        
        public CheckInput() : base()
        {
        }
    }
        
}
