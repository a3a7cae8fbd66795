/*
 * Request carrying the app version alongside the shared ExtendedInput device and language fields.
 */
namespace Renvetro.RESTService.Input
{
    public class ClientVersionInput : Objects.ExtendedInput
    {
        public string AppVersion { get; set; }     
      
        public ClientVersionInput() : base()
        {
        }
    }
}
