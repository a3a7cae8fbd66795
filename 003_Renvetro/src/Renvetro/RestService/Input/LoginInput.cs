/*
 * Login request with credentials, user ID and country code plus device details, on top of the
 * shared ExtendedInput fields.
 */
namespace Renvetro.RESTService.Input
{
    public class LoginInput : Objects.ExtendedInput
    {
        public string UserName { get; set; }
        public string Password { get; set; }
        public string UserID { get; set; }
        public string CountryCode { get; set; }
        public Objects.PADevice Device { get; set; }        
        public LoginInput() : base()
        {
        }
    }
        
}
