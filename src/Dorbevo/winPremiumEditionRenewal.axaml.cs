/*
 * Shows a subscription-expired dialog with the latest available build date, the installed build
 * date and a renewal link. The shownAtStartup flag decides whether the bypass checkbox is visible
 * and whether its state is saved to RenewalNotification when the dialog closes.
 */
using Avalonia.Controls;
using Avalonia.Interactivity;
using System;
using static Dorbevo.AppCore;

namespace Dorbevo
{
    /// <summary>
    /// Interaction logic for winPremiumEditionRenewal.xaml
    /// </summary>
    internal partial class winPremiumEditionRenewal : Window
    {
        private readonly bool _shownAtStartup;

        public winPremiumEditionRenewal()
        {
            InitializeComponent();
        }
        public winPremiumEditionRenewal(bool shownAtStartup)  : this()
        {
            Title = ProductName + " Subscription Expired";
            _shownAtStartup = shownAtStartup;
            if(!shownAtStartup)
            {
                // The checkbox is hidden outside startup, and its value is then ignored on close.
                chkBypassRenewalNotification.IsVisible = false;
            }
            lblLatestBuildDate.Content = "The date of the latest available version is " + UpdateChecker.LatestBuildDateText;
            lblBuildDateOfUserVersion.Content = InstalledCopyBuildDate;
            DateTime expirationDate = licenseExpirationDate;
            // A MinValue expiration date is treated as unknown, so the caption omits the date.
            if(expirationDate != DateTime.MinValue)
            {
                lblCaption.Content = "Your one-year subscription license expired " + expirationDate.ToLongDateString() + " - purchase a new license at";
            }
            else
            {
                lblCaption.Content = "Your one-year subscription license has expired - purchase a new license at";
            }
            linkRenewal.Content = _purchaseURL;
        }
        public void cmdClose_Click(object sender, RoutedEventArgs e)
        {
            if(_shownAtStartup)
            {
                // Stored only for the startup case, matching when the checkbox is visible.
                RenewalNotification.BypassDialog = chkBypassRenewalNotification.IsChecked!.Value;
            }
            Close();
        }
        private void linkRenewal_Click(object sender, RoutedEventArgs e)
        {
            linkRenewal.IsVisited = true;
            // Opens the link's displayed text, which the constructor set to the purchase URL.
            UpdateChecker.OpenUrl(linkRenewal.Content.ToString()!);
        }
    }
}
