/*
 * Maps the TextLabel SQLite table, where each row pairs a unique control key with its display
 * text.
 */
using SQLite;

namespace ValnoFen.MarkupExtention.TranslateDB
{
    [Table("TextLabel")]
    public class TextLabel
    {
        [PrimaryKey, MaxLength(256)]
        public string Control { get; set; }

        [MaxLength(256)]
        public string Text { get; set; }

        [Ignore]
        public static string TableName => "TextLabel";
    }
}
