/*
 * Avalonia dialog where the user turns two diagnostic recording settings on or off and sees the
 * last text recorded for each. The constructor reads both flags from General_Functions. It checks
 * the matching boxes or disables the related label and text box, and loads each saved file into
 * its text box only when its flag is set and the file exists. OK writes the checkbox states back
 * to the shared flags and sets DialogResult to OK. Cancel just closes, leaving the flags untouched
 * and the result at Cancel.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Interactivity;
using Avalonia.Input;
using System;
using System.IO;

namespace Dorbevo
{
    partial class winDiagnostics : Window, IDialogWindow
    {
        /// <summary>
        /// Starts as Cancel, so closing the window any way other than OK reports Cancel.
        /// </summary>
        public DialogResult DialogResult { get; set; } = DialogResult.Cancel;
        public winDiagnostics()
        {
            InitializeComponent();

            // In the designer preview this returns before any settings or files are read.
            if (Design.IsDesignMode)
            {
                return;
            }

            this.Title = "Diagnostic Options";

            if (General_Functions._Process_By_File_And_Record_Time)
                chkRecordProcessByFileAndTime.IsChecked = true;
            else
            {
                lblFilesProcessed.IsEnabled = false;
                txtLastConversionProcess.IsEnabled = false;
            }
            if (General_Functions._Record_Last_Cancelled_Conversion_Lines_Parsed)
                chkRecordLastLinesParsed.IsChecked = true;
            else
            {
                lblLastLinesParsed.IsEnabled = false;
                txtLastCancelledConversionLinesParsed.IsEnabled = false;
            }

            // The saved text is shown only while its flag is on; with the flag off the box stays
            // empty even if the file exists.
            if (General_Functions._Record_Last_Cancelled_Conversion_Lines_Parsed && System.IO.File.Exists(General_Functions._Last_Cancelled_Conversion_File_Name))
            {
                String Last_Conversion_Lines_Parsed;
                Dorbevo.FileIO.ReadOrImportTextFile(General_Functions._Last_Cancelled_Conversion_File_Name, out Last_Conversion_Lines_Parsed);
                txtLastCancelledConversionLinesParsed.Text = Last_Conversion_Lines_Parsed;
            }

            if (General_Functions._Process_By_File_And_Record_Time && System.IO.File.Exists(General_Functions._Last_Conversion_Process_File_Name))
            {
                String Last_Converted_Files_Process_Info;
                Dorbevo.FileIO.ReadOrImportTextFile(General_Functions._Last_Conversion_Process_File_Name, out Last_Converted_Files_Process_Info);
                txtLastConversionProcess.Text = Last_Converted_Files_Process_Info;
            }
        }

        private void cmdCancel_Click(object? sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void cmdOK_Click(object? sender, RoutedEventArgs e)
        {
            General_Functions._Process_By_File_And_Record_Time = chkRecordProcessByFileAndTime.IsChecked!.Value;
            General_Functions._Record_Last_Cancelled_Conversion_Lines_Parsed = chkRecordLastLinesParsed.IsChecked!.Value;
            DialogResult = DialogResult.OK;
            this.Close();
        }

        /// <summary>
        /// Keeps the label and text box enabled in step with the box as the user toggles it,
        /// matching the state the constructor set up.
        /// </summary>
        private void chkRecordProcessByFileAndTime_CheckedChanged(object? sender, RoutedEventArgs e)
        {
            lblFilesProcessed.IsEnabled = chkRecordProcessByFileAndTime.IsChecked!.Value;
            txtLastConversionProcess.IsEnabled = chkRecordProcessByFileAndTime.IsChecked!.Value;
        }

        private void chkRecordLastLinesParsed_CheckedChanged(object? sender, RoutedEventArgs e)
        {
            lblLastLinesParsed.IsEnabled = chkRecordLastLinesParsed.IsChecked!.Value;
            txtLastCancelledConversionLinesParsed.IsEnabled = chkRecordLastLinesParsed.IsChecked!.Value;
        }

        public void linkHelp_Click(object sender, RoutedEventArgs e)
        {
            // Opens the help topic for this dialog and marks the link as visited.
            AppCore.DisplayHelpViaWeb("diagnostic-options");
            linkHelp.IsVisited = true;
        }
    }
}
