/*
 * Sends the entered registration code to LicenseProcessing.Register and shows the answer it
 * returns. The dialog closes only on acceptance, so a rejected code can be corrected and tried
 * again.
 */
using Avalonia.Controls;
using Avalonia.Interactivity;

namespace Dorbevo
{
    /// <summary>
    /// Takes a registration code and asks the licence server; Proceed is set only when the server
    /// accepts it.
    /// </summary>
    internal partial class winRegDetails : Window
    {
        public bool Proceed { get; private set; }

        public winRegDetails()
        {
            InitializeComponent();
        }

        private async void cmdOK_Click(object sender, RoutedEventArgs e)
        {
            string code = txtRegistrationCode.Text ?? "";
            // A blank or whitespace-only code never reaches Register.
            if (code.Trim().Length == 0)
            {
                await MessageDialogs.ShowMessage(this, "Enter the registration code that you received with your purchase.");
                return;
            }

            string answer = LicenseProcessing.Register(code, out bool accepted);
            // The answer is shown whether or not the code was accepted.
            await MessageDialogs.ShowMessage(this, answer);
            Proceed = accepted;
            if (accepted)
                Close();
        }

        private void cmdCancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
