// Stand-in for the device's screen (MAUI cannot be had on this machine; there is no renderer): walks the visible
// page's element tree to find elements by x:Name (or AutomationId) and to write as text what the page shows.
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Internals;

namespace Microsoft.Maui.Hosting
{
    /// <summary>The element tree of one page as the screen sees it (runs on the UI thread).</summary>
    internal sealed class ScreenTree
    {
        readonly Page page;
        readonly Dictionary<object, string> names = new Dictionary<object, string>(ReferenceEqualityComparer.Instance);
        readonly List<INameScope> scopes = new List<INameScope>();

        public ScreenTree(Page page)
        {
            this.page = page;
            if (page != null)
                CollectScopes(page);
        }

        /// <summary>
        /// The element registered under the name: in the page's scope first, then in the scopes of rows and cells;
        /// else the element whose AutomationId is the name (elements made in code have no x:Name).
        /// </summary>
        public object Find(string name)
        {
            foreach (var scope in scopes)
            {
                var found = scope.FindByName(name);
                if (found != null)
                    return found;
            }
            return page == null ? null : Descendants(page).FirstOrDefault(e => e.AutomationId == name);
        }

        static IEnumerable<Element> Descendants(Element element) => ChildrenOf(element).SelectMany(child => Descendants(child).Prepend(child));

        public string Render()
        {
            var text = new StringBuilder();
            if (page == null)
            {
                text.AppendLine("=== (no page shown) ===");
                return text.ToString();
            }
            var title = string.IsNullOrEmpty(page.Title) ? string.Empty : $" \"{page.Title}\"";
            text.AppendLine($"=== {page.GetType().Name}{title} ===");
            Write(text, page, 0);
            return text.ToString();
        }

        /// <summary>The children the screen walks: list rows for list views, section cells for tables, else the logical children.</summary>
        public static IEnumerable<Element> ChildrenOf(Element element)
        {
            if (element is IListRows list)
                return list.Rows;
            return element.LogicalChildren;
        }

        void CollectScopes(Element element)
        {
            AddScope(NameScope.GetNameScope(element));
            if (element is View && element.Parent is Cell cell)
                AddScope(NameScope.GetNameScope(cell));
            foreach (var child in ChildrenOf(element))
                CollectScopes(child);
        }

        void AddScope(INameScope scope)
        {
            if (scope == null || scopes.Contains(scope))
                return;
            scopes.Add(scope);
            if (scope is NameScope known)
            {
                foreach (var pair in known.Names)
                    names.TryAdd(pair.Value, pair.Key);
            }
        }

        void Write(StringBuilder text, Element element, int depth)
        {
            if (element is VisualElement visual && !visual.IsVisible)
                return;
            int childDepth = depth;
            if (!names.TryGetValue(element, out var name))
                name = element.AutomationId;
            var value = ValueOf(element);
            if (element != page && (name != null || !string.IsNullOrEmpty(value)))
            {
                text.Append(' ', depth * 2);
                text.Append(name != null ? $"{name} ({element.GetType().Name})" : $"({element.GetType().Name})");
                if (!string.IsNullOrEmpty(value))
                    text.Append(": ").Append(value);
                if ((element is VisualElement v && !v.IsEnabled) || (element is Cell c && !c.IsEnabled))
                    text.Append(" (disabled)");
                text.AppendLine();
                childDepth = depth + 1;
            }

            if (element is IListRows list)
            {
                var rows = list.Rows;
                for (int i = 0; i < rows.Count; i++)
                {
                    text.Append(' ', childDepth * 2);
                    text.AppendLine($"[{i}] {string.Join(" | ", RowTexts(rows[i]))}");
                }
                return;
            }
            if (element is TableView table)
            {
                foreach (var section in table.Root)
                {
                    text.Append(' ', childDepth * 2);
                    text.AppendLine($"-- {section.Title} --");
                    foreach (var cell in section)
                        Write(text, cell, childDepth + 1);
                }
                return;
            }
            foreach (var child in ChildrenOf(element))
                Write(text, child, childDepth);
        }

        /// <summary>The texts a row shows, in tree order.</summary>
        static IEnumerable<string> RowTexts(Element element)
        {
            if (element is VisualElement visual && !visual.IsVisible)
                yield break;
            var value = element is Image ? null : ValueOf(element);
            if (!string.IsNullOrEmpty(value))
                yield return value;
            foreach (var child in ChildrenOf(element))
            {
                foreach (var text in RowTexts(child))
                    yield return text;
            }
        }

        /// <summary>What an element shows as text (its text, value or state), or null.</summary>
        static string ValueOf(Element element)
        {
            string value = element switch
            {
                Label label => label.Text,
                Button button => $"[{button.Text}]",
                ImageButton imageButton => $"[{FileOf(imageButton.Source)}]",
                Entry entry => EntryText(entry),
                Switch toggle => toggle.IsToggled ? "on" : "off",
                Picker picker => (picker.SelectedIndex >= 0 ? picker.Items[picker.SelectedIndex] : "-") + $" [{picker.Items.Count} items]",
                DatePicker datePicker => datePicker.Date.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture),
                TimePicker timePicker => timePicker.Time.ToString(@"hh\:mm", CultureInfo.InvariantCulture),
                ActivityIndicator indicator => indicator.IsRunning ? "running" : "idle",
                Image image => FileOf(image.Source),
                WebView webView => HtmlText((webView.Source as HtmlWebViewSource)?.Html),
                SwitchCell switchCell => $"{switchCell.Text}: {(switchCell.On ? "on" : "off")}",
                EntryCell entryCell => $"{entryCell.Label}: \"{entryCell.Text}\"",
                IListRows list => $"{list.Rows.Count} rows",
                _ => null,
            };
            if (element is View view && !(element is Button) && !(element is ImageButton))
            {
                var taps = view.GestureRecognizers.OfType<TapGestureRecognizer>().Select(t => t.NumberOfTapsRequired).ToList();
                if (taps.Count > 0)
                    value = (value == null ? string.Empty : value + " ") + string.Join(" ", taps.Select(n => n == 1 ? "[tap]" : $"[tap x{n}]"));
            }
            return value;
        }

        static string EntryText(Entry entry)
        {
            var text = entry.Text ?? string.Empty;
            if (entry.IsPassword)
                text = new string('*', text.Length);
            var shown = $"\"{text}\"";
            if (text.Length == 0 && !string.IsNullOrEmpty(entry.Placeholder))
                shown += $" ({entry.Placeholder})";
            return shown;
        }

        static string FileOf(ImageSource source) => source is FileImageSource file ? file.File : source?.ToString();

        static string HtmlText(string html)
        {
            if (string.IsNullOrEmpty(html))
                return null;
            var text = Regex.Replace(html, @"<head>.*?</head>", string.Empty, RegexOptions.Singleline | RegexOptions.IgnoreCase);
            text = Regex.Replace(text, @"</td>\s*<td[^>]*>", ": ", RegexOptions.IgnoreCase);
            text = Regex.Replace(text, @"</tr>|<br\s*/?>|</p>", "; ", RegexOptions.IgnoreCase);
            text = Regex.Replace(text, @"<[^>]*>", string.Empty);
            text = Regex.Replace(WebUtility.HtmlDecode(text), @"\s+", " ").Trim();
            return text.TrimEnd(';', ' ');
        }
    }
}
