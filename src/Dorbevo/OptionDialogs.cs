using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.LogicalTree;

namespace Dorbevo
{
    internal enum DialogResult { OK, Cancel }

    /// <summary>
    /// An option dialog tells its opener whether it was closed with OK.
    /// </summary>
    internal interface IDialogWindow
    {
        DialogResult DialogResult { get; set; }
    }

    internal class FindTermInOptionsResult
    {
        public FindTermInOptionsResult(string dialogTitle, int tabIndex)
        {
            DialogTitle = dialogTitle;
            TabIndex = tabIndex;
        }

        public string DialogTitle { get; }
        public int TabIndex { get; }
    }

    /// <summary>
    /// The option dialogs that the Options menu lists, by name. A dialog whose options change
    /// the converted code re-converts the snippet when it is closed with OK.
    /// </summary>
    internal static class OptionDialogs
    {
        private sealed class Entry
        {
            public string Name;
            public Func<int, Window> Create;
            public bool SnippetConversionContingent;
        }

        private static readonly List<Entry> _dialogs = new List<Entry>
        {
            new Entry { Name = "Miscellaneous Options", Create = tab => new WinFormsOptionDialog(new frmMiscOptions()), SnippetConversionContingent = true },
            new Entry { Name = "Custom String Replacements", Create = tab => new winCustomStringReplacements(), SnippetConversionContingent = true },
            new Entry { Name = "Type and Member Replacements", Create = tab => new winTypeAndMemberReplacements(), SnippetConversionContingent = true },
            new Entry { Name = "Diagnostic Options", Create = tab => new winDiagnostics(), SnippetConversionContingent = false },
        };

        public static IEnumerable<string> Names => _dialogs.Select(d => d.Name);

        /// <summary>
        /// The dialogs' titles are their names.
        /// </summary>
        public static IEnumerable<string> Titles => Names;

        /// <summary>
        /// A new dialog, opened at the given tab (-1 for its first); null for an unknown name.
        /// </summary>
        public static Window CreateDialog(string name, int tabIndex)
        {
            Entry entry = _dialogs.FirstOrDefault(d => d.Name == name);
            return entry?.Create(tabIndex);
        }

        public static Window OpenOptionDialog(string title, int tabIndex)
        {
            return CreateDialog(title, tabIndex);
        }

        public static bool IsSnippetConversionContingent(string name)
        {
            return _dialogs.Any(d => d.Name == name && d.SnippetConversionContingent);
        }
    }

    internal static class winOptionDialogs
    {
        /// <summary>
        /// Looks for the term in the texts of the dialog's controls; tabIndex is the index of the
        /// tab that holds the first match, or -1 when the dialog has no tabs.
        /// </summary>
        public static bool FindTextInOptionDialog(string term, Window dialog, out int tabIndex)
        {
            tabIndex = -1;
            if (dialog is WinFormsOptionDialog hosted)
                return ContainsText(hosted.Form, term);
            foreach (ILogical item in dialog.GetLogicalDescendants())
            {
                string text = item is ContentControl content && content.Content is string s ? s
                    : item is TextBlock block ? block.Text
                    : item is HeaderedContentControl headered ? headered.Header as string
                    : null;
                if (text != null && text.IndexOf(term) > -1)
                {
                    TabItem tab = item as TabItem ?? item.GetLogicalAncestors().OfType<TabItem>().FirstOrDefault();
                    if (tab != null && tab.Parent is TabControl tabs)
                        tabIndex = tabs.Items.IndexOf(tab);
                    return true;
                }
            }
            return false;
        }

        private static bool ContainsText(System.Windows.Forms.Control control, string term)
        {
            if (!(control is System.Windows.Forms.TextBoxBase) && control.Text.IndexOf(term) > -1)
                return true;
            foreach (System.Windows.Forms.Control child in control.Controls)
            {
                if (ContainsText(child, term))
                    return true;
            }
            return false;
        }
    }

    internal static class OptionsValidator
    {
        /// <summary>
        /// True, after telling the user, when a stored option is outside what its dialog allows.
        /// </summary>
        public static async Task<bool> AbortForIncompleteOptions()
        {
            if (!Options.General.UseTabs && (Options.General.NumberOfSpaces < 2 || Options.General.NumberOfSpaces > 8))
            {
                await MessageDialogs.ShowMessage(Program.MainWindow, "The number of spaces for indentation must be from 2 to 8 - correct it in the Miscellaneous Options.");
                return true;
            }
            return false;
        }
    }
}
