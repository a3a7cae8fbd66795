/*
 * Check response with server settings; MaxDateTime starts at DateTime.MaxValue.
 */
using System;

namespace Renvetro.RESTService.Result
{
    public class CheckResult : Objects.ExtendedStatusResult
    {
        public DateTime MaxDateTime { get; set; }
        public CheckResult()
        {
            MaxDateTime = DateTime.MaxValue;
        }
    }
}
