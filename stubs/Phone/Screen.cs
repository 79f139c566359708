// Stands in for the Forms Android renderers: draws the shown page as text, one visible element a
// line, and keeps what is on the screen so commands can find elements by name, text or picture.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading;
using PanCardView;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace PelmeLin.Phone
{
    public sealed partial class Phone
    {
        private readonly ConditionalWeakTable<ImageSource, string> loadedStreams = new ConditionalWeakTable<ImageSource, string>();
        private List<Item> items = new List<Item>();
        private List<(ListView List, string Name, List<(int Group, int Index, Cell Cell)> Rows)> lists = new List<(ListView, string, List<(int, int, Cell)>)>();
        private Dictionary<Element, string> names = new Dictionary<Element, string>();

        /// <summary>An element on the screen: its field name, its text (label/button text, picture file name), its placeholder.</summary>
        private sealed class Item
        {
            public Element Element;
            public string Name, Text, Hint;
        }

        private string Render(bool withNotes = true)
        {
            Refresh();
            items = new List<Item>();
            lists = new List<(ListView, string, List<(int, int, Cell)>)>();
            var lines = new List<string>();
            var leaf = ShownPage;
            if (Closed)
                lines.Add("closed");
            else if (leaf == null)
                lines.Add("page: (none)");
            else
            {
                names = new Dictionary<Element, string>();
                foreach (var page in shown)
                    for (var t = page.GetType(); t != null && t.Assembly != typeof(Page).Assembly; t = t.BaseType)
                        foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                            if (typeof(Element).IsAssignableFrom(f.FieldType) && !f.Name.Contains('<') && f.GetValue(page) is Element e)
                                names.TryAdd(e, f.Name);
                var header = $"page: {leaf.GetType().Name} \"{leaf.Title}\"";
                if (shown.OfType<TabbedPage>().LastOrDefault() is TabbedPage tabs)
                    header += " | tabs: " + string.Join(", ", tabs.Children.Select(c => c == tabs.CurrentPage ? $"[{c.Title}]" : c.Title));
                lines.Add(header);
                var bar = shown.Any(p => p is NavigationPage) && NavigationPage.GetHasNavigationBar(leaf) ? NavigationPage.GetTitleView(leaf) : null;
                if (bar != null)
                {
                    var barLines = new List<string>();
                    Walk(bar, "", barLines);
                    lines.AddRange(barLines.Select(l => "bar: " + l));
                }
                if (leaf is ContentPage content && content.Content != null)
                    Walk(content.Content, "", lines);
            }
            // Open alerts and action sheets are listed as text lines after the page rather than
            // shown as modal dialogs.
            foreach (var dialog in dialogs)
                lines.Add(dialog is AlertArguments a
                    ? $"alert: {a.Title} | {Flat(a.Message)} | buttons: " + string.Join(", ", new[] { a.Accept, a.Cancel }.Where(b => b != null))
                    : dialog is ActionSheetArguments s
                        ? $"sheet: {s.Title} | buttons: " + string.Join(", ", new[] { s.Destruction }.Concat(s.Buttons ?? new string[0]).Append(s.Cancel).Where(b => b != null))
                        : "");
            if (withNotes)
                lock (notes)
                {
                    lines.AddRange(notes);
                    notes.Clear();
                }
            return string.Join(Environment.NewLine, lines);
        }

        private void Walk(Element e, string indent, List<string> lines)
        {
            if (e is VisualElement visual && !visual.IsVisible)
                return;
            names.TryGetValue(e, out var name);
            var prefix = indent + (name == null ? "" : name + ": ");
            var disabled = e is VisualElement v && !v.IsEnabled ? " disabled" : "";
            switch (e)
            {
                case Label label:
                    var text = label.FormattedText != null ? string.Concat(label.FormattedText.Spans.Select(s => s.Text)) : label.Text ?? "";
                    if (text.Length > 0 || name != null)
                        Add(lines, prefix + Flat(text, true), e, name, text);
                    return;
                case Button button:
                    var caption = button.Text?.Trim() is string t && t.Length > 0 ? t : Source(button.ImageSource);
                    Add(lines, $"{prefix}[Button {caption}]{disabled}", e, name, caption);
                    return;
                case ImageButton imageButton:
                    Add(lines, $"{prefix}[ImageButton {Source(imageButton.Source)}]{disabled}", e, name, FileName(imageButton.Source));
                    return;
                case Image image:
                    if (image.Source != null || TapTarget(image) != null)
                        Add(lines, $"{prefix}[Image {Source(image.Source)}]", e, name, FileName(image.Source));
                    return;
                case InputView input:
                    var hint = input switch { SearchBar s => s.Placeholder, Editor ed => ed.Placeholder, Entry en => en.Placeholder, _ => null };
                    if (string.IsNullOrEmpty(hint))
                        hint = input.GetType().GetProperty("Title")?.GetValue(input) as string; // src's CTextBox
                    var kind = input is SearchBar ? "SearchBar" : input is Editor ? "Editor" : "Entry";
                    Add(lines, $"{prefix}{kind} {Flat(input.Text ?? "", true)}" + (string.IsNullOrEmpty(hint) ? "" : $" ({hint})") + disabled, e, name, null, hint);
                    return;
                case ActivityIndicator busy:
                    if (busy.IsRunning)
                        lines.Add(indent + "[busy]");
                    return;
                case ListView list:
                    RenderList(list, name, prefix, indent, lines);
                    return;
                case TableView table:
                    Add(lines, prefix + "table", e, name, null);
                    foreach (var section in table.Root ?? new TableRoot())
                    {
                        lines.Add($"{indent}  -- {section.Title} --");
                        foreach (var cell in section)
                            lines.Add($"{indent}  - {CellLine(cell)}");
                    }
                    return;
                case CardsView cards:
                    Add(lines, $"{prefix}cards {cards.SelectedIndex + 1}/{cards.ItemsSource?.Cast<object>().Count() ?? 0}", e, name, null);
                    indent += "  ";
                    break;
            }
            // Children are drawn in logical order, a Grid's by row then column, with no sizes or
            // positions, where the Android renderers lay each one out on the screen.
            IEnumerable<Element> children = ((IElementController)e).LogicalChildren;
            if (e is Grid)
                children = children.OrderBy(c => Grid.GetRow(c)).ThenBy(c => Grid.GetColumn(c));
            foreach (var child in children.ToList())
                Walk(child, indent, lines);
        }

        /// <summary>The rows of a ListView from its TemplatedItems (real cells), numbered across groups.</summary>
        private void RenderList(ListView list, string name, string prefix, string indent, List<string> lines)
        {
            var rows = new List<(int, int, Cell)>();
            lists.Add((list, name, rows));
            int headerLine = lines.Count;
            Add(lines, prefix + "list", list, name, null);
            var controller = (IListViewController)list;
            if (controller.HeaderElement != null)
                Walk(controller.HeaderElement, indent + "  ", lines);
            var templated = (ITemplatedItemsList<Cell>)list.TemplatedItems;
            void AddRow(int group, int index, Cell cell)
            {
                rows.Add((group, index, cell));
                var background = RowBackground(cell);
                lines.Add($"{indent}  {rows.Count}. {CellLine(cell)}" + (background.A > 0 ? $" [background {background.ToHex()}]" : ""));
            }
            // Every row is built and drawn, where the Android list realises cells only as they
            // scroll into view.
            if (list.IsGroupingEnabled)
                for (int g = 0; g < templated.Count; g++)
                {
                    var group = templated.GetGroup(g);
                    lines.Add($"{indent}  -- {CellLine(group.HeaderContent)} --");
                    for (int i = 0; i < group.Count; i++)
                        AddRow(g, i, group[i]);
                }
            else
                for (int i = 0; i < templated.Count; i++)
                    AddRow(0, i, templated[i]);
            if (controller.FooterElement != null)
                Walk(controller.FooterElement, indent + "  ", lines);
            lines[headerLine] += $" ({rows.Count} rows)";
        }

        /// <summary>A row's colour: its view's, or the content's of the frames it is wrapped in.</summary>
        private static Color RowBackground(Cell cell)
        {
            for (var view = (cell as ViewCell)?.View; view != null; view = (view as ContentView)?.Content)
                if (view.BackgroundColor.A > 0)
                    return view.BackgroundColor;
            return Color.Default;
        }

        /// <summary>A cell's visible elements on one line.</summary>
        private string CellLine(Cell cell)
        {
            var parts = new List<string>();
            switch (cell)
            {
                case ViewCell view when view.View != null:
                    Walk(view.View, "", parts);
                    break;
                case TextCell text:
                    parts.Add(Flat(text.Text ?? "", true));
                    if (!string.IsNullOrEmpty(text.Detail))
                        parts.Add(Flat(text.Detail, true));
                    break;
            }
            return string.Join(" | ", parts.Select(p => p.Trim()));
        }

        private void Add(List<string> lines, string line, Element e, string name, string text, string hint = null)
        {
            lines.Add(line);
            items.Add(new Item { Element = e, Name = name, Text = text, Hint = hint });
        }

        /// <summary>The view whose TapGestureRecognizer a tap on e reaches: e or its nearest such ancestor.</summary>
        private static View TapTarget(Element e)
        {
            for (; e != null && !(e is Page); e = e.Parent)
                if (e is View v && v.GestureRecognizers.OfType<TapGestureRecognizer>().Any())
                    return v;
            return null;
        }

        /// <summary>
        /// Finds the element named, or with that text, placeholder or picture file name (exact, else ignoring case);
        /// "what k" picks the k-th in screen order. With preferOnly, filter only narrows the matches when some pass it.
        /// </summary>
        private string Find(string what, Func<Item, bool> filter, out Item item, bool preferOnly = false)
        {
            item = null;
            var key = what;
            int k = 1;
            var matches = Matches(key, filter, preferOnly);
            var last = what.LastIndexOf(' ');
            if (matches.Count == 0 && last > 0 && int.TryParse(what.Substring(last + 1), out k))
                matches = Matches(key = what.Substring(0, last), filter, preferOnly);
            if (matches.Count == 0)
                return "nothing on the screen is " + key;
            if (k < 1 || k > matches.Count)
                return $"there are {matches.Count} of {key}";
            item = matches[k - 1];
            return null;
        }

        private List<Item> Matches(string key, Func<Item, bool> filter, bool preferOnly)
        {
            foreach (var comparison in new[] { StringComparison.Ordinal, StringComparison.OrdinalIgnoreCase })
            {
                var found = items.Where(i => new[] { i.Name, i.Text?.Trim(), i.Hint }.Any(s => string.Equals(s, key, comparison))).ToList();
                var passing = found.Where(filter).ToList();
                if (passing.Count > 0 || (preferOnly && found.Count > 0))
                    return passing.Count > 0 ? passing : found;
            }
            return new List<Item>();
        }

        /// <summary>
        /// A URI picture is shown as its address and never downloaded, unlike the renderers, which
        /// fetch it; a stream picture is read once for each source and the result is remembered.
        /// </summary>
        private string Source(ImageSource source) => source switch
        {
            null => "(none)",
            FileImageSource f => f.File,
            UriImageSource u => u.Uri?.ToString(),
            StreamImageSource s => loadedStreams.GetValue(s, _ => LoadStream(s)),
            _ => source.GetType().Name
        };

        private static string FileName(ImageSource source) => source switch
        {
            FileImageSource f => Path.GetFileName(f.File ?? ""),
            UriImageSource u when u.Uri != null => Path.GetFileName(u.Uri.AbsolutePath),
            _ => null
        };

        /// <summary>Loads a stream picture once, as a renderer does when its source is set.</summary>
        private static string LoadStream(StreamImageSource source)
        {
            try
            {
                var task = source.Stream(CancellationToken.None);
                // This waits for the stream for up to five seconds on the calling thread, where a
                // renderer loads it asynchronously.
                if (!task.Wait(5000))
                    return "stream (not loaded)";
                using var stream = task.Result;
                var copy = new MemoryStream();
                stream?.CopyTo(copy);
                return $"stream {copy.Length} bytes";
            }
            catch (Exception e)
            {
                return "stream error: " + e.GetBaseException().Message;
            }
        }

        private static string Flat(string text, bool quoted = false)
        {
            text = (text ?? "").Replace("\r", "").Replace("\n", "\\n");
            return quoted ? "\"" + text + "\"" : text;
        }
    }
}
