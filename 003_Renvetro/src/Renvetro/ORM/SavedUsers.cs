/*
 * SQLite row remembering a user's login, user ID, country and display name, keyed by UserName so
 * each user name has at most one row; Common.CreateTables creates the table.
 */
using SQLite;

namespace Renvetro.ORM
{
    [Table("SavedUser")]
    public class SavedUser
    {
        [PrimaryKey]
        [MaxLength(128)]
        public string UserName { get; set; }
        [MaxLength(128)]
        public string Password { get; set; }
        [MaxLength(64)]
        public string UserID { get; set; }
        [MaxLength(64)]
        public string CountryCode { get; set; }
        [MaxLength(256)]
        public string CountryName { get; set; }
        [MaxLength(256)]
        public string FriendlyName { get; set; }
        [Ignore]
        public static string TableName => "SavedUser";
    }    
}
