/*
 * Searches every option dialog for a typed term and lists the dialogs that contain it, so the user
 * can open one at the tab where the term was found. Find rebuilds the list from FindTermInOptions,
 * which opens each dialog fresh and checks its title, then its contents. Open or a double tap
 * reads the selected item's title and tab index back and shows that dialog modally over the main
 * window. Titles of dialogs closed with OK build up in a set exposed to the caller.
 */
using Avalonia.Controls;
using Avalonia.Interactivity;
using Avalonia.Input;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Dorbevo
{
    internal partial class winFindInOptionDialogs : Window
    {
        /// <summary>
        /// Grows across every Open during this window's lifetime, and holds each title once however
        /// often that dialog is saved.
        /// </summary>
        private readonly HashSet<string> _savedOptionsDialogs = new();

        public winFindInOptionDialogs()
        {
            InitializeComponent();

            if (Design.IsDesignMode)
                return;

            cmdFind.IsEnabled = false; // must start as false
            cmdOpen.IsEnabled = false;
        }

        protected override void OnOpened(EventArgs e)
        {
            base.OnOpened(e);
            txtFindTerm.Focus();
        }


        public HashSet<string> SavedOptionDialogs => _savedOptionsDialogs;

        private async void cmdFind_Click(object _self, RoutedEventArgs e)
        {
            lsbOptionDialogs.Items.Clear();
            var result = FindTermInOptions(txtFindTerm.Text);
            foreach (var item in result)
            {
                ListBoxItem optionsItem = new();
                optionsItem.Content = item.DialogTitle;
                // The tab index rides in Tag so OpenOptionsDialog can reopen at the same tab; -1
                // marks a match in the title.
                optionsItem.Tag = item.TabIndex;
                lsbOptionDialogs.Items.Add(optionsItem);
            }

            // Clearing Items drops the old selection, so Open stays disabled until a new result is
            // picked.
            cmdOpen.IsEnabled = false;
            if (result.Count == 0)
                await MessageDialogs.ShowMessage(this, "No results were found.");
        }


        private static IReadOnlyList<FindTermInOptionsResult> FindTermInOptions(string findTerm)
        {
            var results = new List<FindTermInOptionsResult>();
            foreach (string optionsTitle in OptionDialogs.Titles)
            {
                var optionForm = OptionDialogs.OpenOptionDialog(optionsTitle, -1); // must open fresh since the objects can be loaded yet not visible
                                                                                   // tab index must be specified otherwise tiwInfo could open and its data would be lost
                if (optionForm is not null)
                {
                    // IndexOf here is case-sensitive. A title match records -1 and skips searching
                    // the dialog's contents.
                    if (optionForm.Title.IndexOf(findTerm) > -1)
                        results.Add(new(optionsTitle, -1));
                    else if (winOptionDialogs.FindTextInOptionDialog(findTerm, optionForm, out int tabIndex))
                        results.Add(new(optionsTitle, tabIndex));
                }
            }
            return results;
        }


        private void lsbOptionDialogs_SelectionChanged(object _self, SelectionChangedEventArgs e)
        {
            cmdOpen.IsEnabled = lsbOptionDialogs.SelectedItems.Count == 1;
        }


        private async void cmdOpen_Click(object _self, RoutedEventArgs e)
        {
            await OpenOptionsDialog();
        }


        private async void lsbOptionDialogs_DoubleTapped(object _self, TappedEventArgs e)
        {
            await OpenOptionsDialog();
        }


        private async Task OpenOptionsDialog()
        {
            if (lsbOptionDialogs.SelectedItems.Count == 1)
            {
                int tabIndex = (int)(((ListBoxItem)lsbOptionDialogs.SelectedItems[0])!).Tag!;
                // Content holds the title set in cmdFind_Click, and it serves as the key for
                // reopening the dialog.
                string optionsTitle = ((ListBoxItem)lsbOptionDialogs.SelectedItems[0])!.Content!.ToString()!;
                Window? optionForm = OptionDialogs.OpenOptionDialog(optionsTitle, tabIndex);
                if (optionForm is not null)
                {
                    await optionForm.ShowDialog((Window)Program.MainWindow);
                    // Only an OK result counts as saved, so cancelled dialogs are not recorded.
                    if (((IDialogWindow)optionForm).DialogResult == DialogResult.OK)
                        _savedOptionsDialogs.Add(optionsTitle);
                }
            }
        }


        public void cmdClose_Click(object _self, RoutedEventArgs e)
        {
            Close();
        }


        private void txtFindTerm_TextChanged(object _self, TextChangedEventArgs e)
        {
            // Trim keeps Find disabled for whitespace-only input, though the untrimmed text is
            // what gets searched.
            cmdFind.IsEnabled = txtFindTerm.Text.Trim().Length > 0;
        }
    }
}
