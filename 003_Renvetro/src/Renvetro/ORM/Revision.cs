/*
 * SQLite row for a revision, keyed by a long ID, with a short version, a description and a date;
 * Common.EmptyRevisionTable clears this table.
 */
using System;
using ProAppsCore.Logging;
using SQLite;

namespace Renvetro.ORM
{
    [Table("Revision")]
    public class Revision
    {
        [PrimaryKey]
        public long ID { get; set; }
        [MaxLength(32)]
        public string Version { get; set; }
        [MaxLength(128)]
        public string Description { get; set; }
        public DateTime Date { get; set; }
        [Ignore]
        public static string TableName => "Revision";

    }
}
