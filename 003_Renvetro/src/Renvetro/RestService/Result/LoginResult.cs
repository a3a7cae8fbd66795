/*
 * Login response with the user's identity, country, device ID, login and account flags, tags and
 * an info link, matching fields such as IsLoginRequired, IsFreeAccount and InfoLink in
 * ApplicationSettings.
 */
using System.Collections.Generic;
using Renvetro.Data;


namespace Renvetro.RESTService.Result
{
    public class LoginResult : Objects.ExtendedStatusResult
    {
        public string UserID { get; set; }
        public string FriendlyName { get; set; }
        public string CountryCode { get; set; }
        public string DeviceID { get; set; }
        public bool IsLoginRequired { get; set; }
        public List<Tag> Tags { get; set; }
        public bool IsFreeAccount { get; set; }
        public Link InfoLink { get; set; }  
        public LoginResult()
        {        
        }
    }
}
