/*
 * Lets the user maintain an ordered list of string replacements in a dialog, where they can add,
 * edit, delete and reorder entries and then commit them on OK. The view model owns the working
 * list. Each handler changes that list directly and then reassigns the grid's DataContext (null,
 * then the view model) so the grid shows the change, and recomputes which buttons are enabled from
 * the current selection. Add and edit open a child item dialog modally and apply its
 * NewStringReplacement only when that dialog returns OK. OK copies the list into
 * FormCustomStringReplacements.StringReplacements, and the window size is restored on open and
 * saved on close.
 */
using Avalonia.Controls;
using Avalonia.Interactivity;
using System;
using System.Threading.Tasks;
using AvaloniaMVVM.ViewModels;
using DynamicData;

namespace Dorbevo
{
    internal partial class winCustomStringReplacements : Window, IDialogWindow
    {
        #region Variables

        /// <summary>
        /// Starts as Cancel so that closing the window any way other than through OK reports Cancel
        /// to the caller.
        /// </summary>
        public DialogResult DialogResult { get; set; } = DialogResult.Cancel;

        private readonly CustomStringReplacementsViewModel _viewModel;
        
        private const string PostConversionText = "Post-conversion";
        private const string PreConversionText = "Pre-conversion";

        #endregion

        #region Constructors

        public winCustomStringReplacements()
        {
            InitializeComponent();

            // In the designer the constructor stops after loading the layout, so no view model is
            // created and the button-state methods, which read _viewModel, are not called.
            if (global::Avalonia.Controls.Design.IsDesignMode)
            {
                return;
            }

            Title = "Custom String Replacements";

            _viewModel = new CustomStringReplacementsViewModel();
            grdReplacements.DataContext = _viewModel;   //For some reason binding the DataGrid.ItemsSource doesn't work, but this way does.

            // With SelectedIndex at -1, Edit, Delete, Up and Down all come out disabled.
            EnableOrDisableEditAndDeleteAbility();
            EnableUpDownButtons();
        }

        #endregion

        #region winCustomStringReplacements_Opened

        protected override void OnOpened(EventArgs e)
        {
            base.OnOpened(e);

            if (global::Avalonia.Controls.Design.IsDesignMode)
            {
                return;
            }

            // Skipped in the designer, like the constructor, so the size service only touches real
            // windows.
            WindowSizeService.RestoreWindowSize(this);
        }

        #endregion

        #region winCustomStringReplacements_Closing
        
        protected override void OnClosing(WindowClosingEventArgs e)
        {
            base.OnClosing(e);
            // Runs for every close, whether through OK, Cancel or the window frame, so the size is
            // saved whatever the dialog result.
            WindowSizeService.SaveWindowSize(this);
        }

        #endregion

        #region EnableUpDownButtons

        private void EnableUpDownButtons()
        {
            // Up needs a row above the selection and Down a row below it: with 3 items, index 0
            // enables only Down, index 2 only Up, index 1 both, and -1 (no selection) neither.
            cmdUp.IsEnabled = (grdReplacements.SelectedIndex > 0);
            cmdDown.IsEnabled = (grdReplacements.SelectedIndex > -1 && grdReplacements.SelectedIndex < _viewModel._stringReplacementList.Count - 1);
        }

        #endregion

        #region cmdDown_Click

        private async void cmdDown_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (grdReplacements.SelectedItem != null)
                {
                    StringReplacement iStringReplacement = grdReplacements.SelectedItem as StringReplacement;
                    int index = grdReplacements.SelectedIndex;
                    // Removing first shifts later items back by one, so inserting at index + 1
                    // moves the item one slot down: with A,B,C and B at index 1, removing gives
                    // A,C and inserting at 2 gives A,C,B. Down is only enabled above the last row,
                    // so index + 1 never passes Count.
                    _viewModel._stringReplacementList.RemoveAt(index);
                    _viewModel._stringReplacementList.Insert(index + 1, iStringReplacement);

                    grdReplacements.DataContext = null; //Set it to null first to allow updates to the grid.
                    grdReplacements.DataContext = _viewModel;

                    // The item count is unchanged by a move, so only the move buttons need
                    // recomputing.
                    EnableUpDownButtons();
                }
            }
            catch
            {
            }
        }

        #endregion

        #region cmdUp_Click

        private async void cmdUp_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (grdReplacements.SelectedItem != null)
                {
                    StringReplacement iStringReplacement = grdReplacements.SelectedItem as StringReplacement;
                    int index = grdReplacements.SelectedIndex;
                    // With A,B,C and B at index 1, removing gives A,C and inserting at 0 gives
                    // B,A,C; Up is only enabled from index 1 upward, so index - 1 is not negative.
                    _viewModel._stringReplacementList.RemoveAt(index);
                    _viewModel._stringReplacementList.Insert(index - 1, iStringReplacement);

                    grdReplacements.DataContext = null; //Set it to null first to allow updates to the grid.
                    grdReplacements.DataContext = _viewModel;

                    EnableUpDownButtons();
                }
            }
            catch
            {
            }
        }

        #endregion

        #region EnableOrDisableEditAndDeleteAbility

        private void EnableOrDisableEditAndDeleteAbility()
        {
            cmdEdit.IsEnabled = grdReplacements.SelectedIndex > -1;
            cmdDelete.IsEnabled = grdReplacements.SelectedIndex > -1;
        }

        #endregion

        #region cmdAdd_Click

        private async void cmdAdd_Click(object sender, RoutedEventArgs e)
        {
            // The new entry starts empty and inactive; the item dialog returns the edited result
            // as NewStringReplacement, which is appended to the end of the list only on OK.
            StringReplacement iNewStringReplacement = new StringReplacement("", "", IsRegex: true, MatchCase: true, MatchWholeWord: true, IsIncludeComments: true, IsIncludeStringLiterals: false, IsActive: false, IsPreConversion: false);

            winCustomStringReplacementItem frmCustomStringReplacementItem = new winCustomStringReplacementItem(iNewStringReplacement);
            await frmCustomStringReplacementItem.ShowDialog(this);

            if (frmCustomStringReplacementItem.DialogResult == DialogResult.OK)
            {
                _viewModel._stringReplacementList.Add(frmCustomStringReplacementItem.NewStringReplacement);

                grdReplacements.DataContext = null; //Set it to null first to allow updates to the grid.
                grdReplacements.DataContext = _viewModel;
                                
                // The list grew, so every button's enabled state is recomputed.
                EnableOrDisableEditAndDeleteAbility();
                EnableUpDownButtons();
            }
        }

        #endregion

        #region cmdEdit_Click

        private async void cmdEdit_Click(object sender, RoutedEventArgs e)
        {
            // Shares the same edit path as a double-tap on the grid.
            await EditCustomReplacement();
        }

        #endregion

        #region grdReplacements_DoubleTapped

        private async void grdReplacements_DoubleTapped(object sender, Avalonia.Input.TappedEventArgs e)
        {
            await EditCustomReplacement();
        }

        #endregion

        #region EditCustomReplacement

        private async Task EditCustomReplacement()
        {
            if (grdReplacements.SelectedItem != null)
            {
                // The item dialog receives the existing entry; on OK its NewStringReplacement
                // takes that entry's place in the list, and on any other result the list is left
                // as it was.
                StringReplacement iExistingStringReplacement = grdReplacements.SelectedItem as StringReplacement;

                winCustomStringReplacementItem frmCustomStringReplacementItem = new winCustomStringReplacementItem(iExistingStringReplacement);
                await frmCustomStringReplacementItem.ShowDialog(this);

                if (frmCustomStringReplacementItem.DialogResult == DialogResult.OK)
                {
                    _viewModel._stringReplacementList.Replace(iExistingStringReplacement, frmCustomStringReplacementItem.NewStringReplacement);

                    grdReplacements.DataContext = null; //Set it to null first to allow updates to the grid.
                    grdReplacements.DataContext = _viewModel;
                }
            }
        }

        #endregion

        #region cmdDelete_Click

        private void cmdDelete_Click(object sender, RoutedEventArgs e)
        {
            if (grdReplacements.SelectedItem != null)
            {
                // Removes the selected entry by reference rather than by index.
                _viewModel._stringReplacementList.Remove(grdReplacements.SelectedItem as StringReplacement);

                grdReplacements.DataContext = null; //Set it to null first to allow updates to the grid.
                grdReplacements.DataContext = _viewModel;

                EnableOrDisableEditAndDeleteAbility();
                EnableUpDownButtons();
            }
        }

        #endregion

        #region grdReplacements_SelectionChanged

        private void grdReplacements_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Each selection change re-derives all four button states from the new SelectedIndex.
            EnableOrDisableEditAndDeleteAbility();
            EnableUpDownButtons();
        }

        #endregion

        #region cmdOK_Click

        public void cmdOK_Click(object sender, RoutedEventArgs e)
        {
            // A new List is built, so the committed replacements are a separate list from the view
            // model's, keeping the grid's order.
            FormCustomStringReplacements.StringReplacements = new System.Collections.Generic.List<StringReplacement>(_viewModel._stringReplacementList);
            this.DialogResult = DialogResult.OK;
            this.Close();
        }

        #endregion

        #region cmdCancel_Click

        public void cmdCancel_Click(object sender, RoutedEventArgs e)
        {
            // Leaves DialogResult at Cancel and saves nothing, so every change made in this dialog is
            // discarded.
            this.Close();
        }

        #endregion

        #region linkHelp_Click

        public void linkHelp_Click(object sender, RoutedEventArgs e)
        {
            // Opens the help topic for this key, then marks the link as visited.
            AppCore.DisplayHelpViaWeb("custom-string-replacements");
            
            linkHelp.IsVisited = true;
        }

        #endregion
    }
}
