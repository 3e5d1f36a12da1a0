/*
 * Edits one StringReplacement. The second constructor copies an existing entry into the controls.
 * OK validates the input, builds a new entry from the controls and sets DialogResult to OK before
 * closing. Cancel, or closing the window any other way, leaves DialogResult at Cancel and
 * NewStringReplacement null, so callers must check the result first.
 */
using System;
using Avalonia.Controls;
using Avalonia.Interactivity;

namespace Dorbevo
{
    /// <summary>
    /// Edits one custom string replacement; NewStringReplacement holds the edited entry once the
    /// dialog is closed with OK.
    /// </summary>
    internal partial class winCustomStringReplacementItem : Window, IDialogWindow
    {
        public DialogResult DialogResult { get; set; } = DialogResult.Cancel;

        public StringReplacement NewStringReplacement { get; private set; }

        public winCustomStringReplacementItem()
        {
            InitializeComponent();
        }

        public winCustomStringReplacementItem(StringReplacement replacement) : this()
        {
            txtFindTerm.Text = replacement.FindTerm;
            txtReplacementTerm.Text = replacement.ReplacementTerm;
            chkActive.IsChecked = replacement.IsActive;
            chkRegex.IsChecked = replacement.IsRegex;
            chkMatchCase.IsChecked = replacement.MatchCase;
            chkMatchWholeWord.IsChecked = replacement.MatchWholeWord;
            chkIncludeComments.IsChecked = replacement.IsIncludeComments;
            chkIncludeStringLiterals.IsChecked = replacement.IsIncludeStringLiterals;
            optPreConversion.IsChecked = replacement.IsPreConversion;
            // The two options are set as opposites so that exactly one conversion phase shows as
            // chosen.
            optPostConversion.IsChecked = !replacement.IsPreConversion;
        }

        private async void cmdOK_Click(object sender, RoutedEventArgs e)
        {
            string find = txtFindTerm.Text ?? "";
            // An empty find term is refused, and the dialog stays open.
            if (find.Length == 0)
            {
                await MessageDialogs.ShowMessage(this, "Enter the term to find.");
                return;
            }
            // With Regex checked, the term is compiled once only to test it; a bad pattern such as
            // "a(" makes the Regex constructor throw ArgumentException, and its message is shown
            // to the user.
            if (chkRegex.IsChecked == true)
            {
                try
                {
                    new System.Text.RegularExpressions.Regex(find);
                }
                catch (ArgumentException ex)
                {
                    await MessageDialogs.ShowMessage(this, "The find term is not a valid regular expression: " + ex.Message);
                    return;
                }
            }
            // Unchecked and indeterminate boxes both count as false through == true, and a blank
            // replacement becomes "".
            NewStringReplacement = new StringReplacement(find, txtReplacementTerm.Text ?? "", IsRegex: chkRegex.IsChecked == true, MatchCase: chkMatchCase.IsChecked == true,
                MatchWholeWord: chkMatchWholeWord.IsChecked == true, IsIncludeComments: chkIncludeComments.IsChecked == true,
                IsIncludeStringLiterals: chkIncludeStringLiterals.IsChecked == true, IsActive: chkActive.IsChecked == true, IsPreConversion: optPreConversion.IsChecked == true);
            DialogResult = DialogResult.OK;
            Close();
        }

        private void cmdCancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
