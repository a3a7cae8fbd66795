/*
 * Tracks client failover: whether it is active, since when, and the URL pool index it started
 * from, -1 meaning none.
 */
using System;
using Renvetro.Data;



namespace Renvetro.Helpers
{
    public class ClientFailOver
    {
        public bool IsActiv { get; set; }
        public DateTime? Time { get; set; }
        public int StartURLPoolIndex { get; set; } = -1;

        public void ResetValues()
        {
            IsActiv = false;
            Time = null;
            StartURLPoolIndex = -1;
        }
    }

}
