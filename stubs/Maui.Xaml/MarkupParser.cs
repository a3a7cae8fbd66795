// Stand-in for the markup-extension syntax of Microsoft.Maui.Controls.Xaml (MAUI cannot be had on this machine):
// parses "{Prefix:Name positional, Name=Value, Name='quoted, with commas', Name={Nested ...}}".
using System;
using System.Collections.Generic;
using System.Text;

namespace Microsoft.Maui.Controls.Xaml
{
    /// <summary>One parsed markup extension; argument values are strings or nested <see cref="MarkupNode"/>s.</summary>
    internal sealed class MarkupNode
    {
        public string TypeName;
        public readonly List<object> Positional = new List<object>();
        public readonly List<KeyValuePair<string, object>> Named = new List<KeyValuePair<string, object>>();

        public object Get(string name)
        {
            foreach (var pair in Named)
            {
                if (string.Equals(pair.Key, name, StringComparison.OrdinalIgnoreCase))
                    return pair.Value;
            }
            return null;
        }
    }

    internal sealed class MarkupParser
    {
        readonly string text;
        int pos;

        MarkupParser(string text)
        {
            this.text = text;
        }

        /// <summary>True for "{...}", false for plain text and the "{}" escape.</summary>
        public static bool IsMarkup(string value)
        {
            return value != null && value.Length > 1 && value[0] == '{' && value[1] != '}';
        }

        /// <summary>Drops the "{}" escape of a literal that starts with a brace.</summary>
        public static string Unescape(string value)
        {
            return value != null && value.StartsWith("{}", StringComparison.Ordinal) ? value.Substring(2) : value;
        }

        public static MarkupNode Parse(string value)
        {
            var parser = new MarkupParser(value);
            var node = parser.ParseNode();
            parser.SkipSpace();
            if (parser.pos != value.Length)
                throw new FormatException($"unexpected text after markup extension: '{value}'");
            return node;
        }

        MarkupNode ParseNode()
        {
            Expect('{');
            SkipSpace();
            int start = pos;
            while (pos < text.Length && !char.IsWhiteSpace(text[pos]) && text[pos] != '}' && text[pos] != ',')
                pos++;
            var node = new MarkupNode { TypeName = text.Substring(start, pos - start) };
            if (node.TypeName.Length == 0)
                throw new FormatException($"markup extension without a name: '{text}'");
            SkipSpace();
            while (pos < text.Length && text[pos] != '}')
            {
                ParseArgument(node);
                SkipSpace();
                if (pos < text.Length && text[pos] == ',')
                {
                    pos++;
                    SkipSpace();
                }
            }
            Expect('}');
            return node;
        }

        void ParseArgument(MarkupNode node)
        {
            if (Peek() == '{' || Peek() == '\'' || Peek() == '"')
            {
                node.Positional.Add(ParseValue());
                return;
            }
            string raw = ReadRaw(true);
            SkipSpace();
            if (Peek() == '=')
            {
                pos++;
                SkipSpace();
                node.Named.Add(new KeyValuePair<string, object>(raw, ParseValue()));
            }
            else
            {
                node.Positional.Add(raw);
            }
        }

        object ParseValue()
        {
            char c = Peek();
            if (c == '{')
            {
                if (pos + 1 < text.Length && text[pos + 1] == '}')
                {
                    pos += 2;
                    return ReadRaw(false);
                }
                return ParseNode();
            }
            if (c == '\'' || c == '"')
                return ReadQuoted(c);
            return ReadRaw(false);
        }

        string ReadQuoted(char quote)
        {
            pos++;
            var sb = new StringBuilder();
            while (pos < text.Length && text[pos] != quote)
            {
                if (text[pos] == '\\' && pos + 1 < text.Length)
                    pos++;
                sb.Append(text[pos++]);
            }
            Expect(quote);
            return sb.ToString();
        }

        /// <summary>Unquoted text up to ',' or '}' (and '=' when a name may follow), escapes removed, trimmed.</summary>
        string ReadRaw(bool stopAtEquals)
        {
            var sb = new StringBuilder();
            while (pos < text.Length)
            {
                char c = text[pos];
                if (c == ',' || c == '}' || (stopAtEquals && c == '='))
                    break;
                if (c == '\\' && pos + 1 < text.Length)
                    c = text[++pos];
                sb.Append(c);
                pos++;
            }
            return sb.ToString().Trim();
        }

        char Peek()
        {
            return pos < text.Length ? text[pos] : '\0';
        }

        void SkipSpace()
        {
            while (pos < text.Length && char.IsWhiteSpace(text[pos]))
                pos++;
        }

        void Expect(char c)
        {
            if (pos >= text.Length || text[pos] != c)
                throw new FormatException($"'{c}' expected at {pos} in markup extension '{text}'");
            pos++;
        }
    }
}
