/*
 * SQLite row for a depot, keyed by an integer ID, with a name up to 256 characters.
 */
using SQLite;
using ValnoFen.MarkupExtention.TranslateDB;

namespace Renvetro.ORM
{
    [Table("Depot")]
    public class Depot
    {
        [PrimaryKey]
        public int ID { get; set; }
        [MaxLength(256)]
        public string Name { get; set; }
        [Ignore]
        public static string TableName => "Depot";
    }         
}
