/*
 * Fills the About window's labels once, at construction, from AppCore, the assembly version and
 * LicenseProcessing.IsFreeEdition; OK closes the window.
 */
using Avalonia.Controls;
using Avalonia.Interactivity;

namespace Dorbevo
{
    internal partial class winAbout : Window
    {
        public winAbout()
        {
            InitializeComponent();
            Title = "About " + AppCore.ProductName;
            lblProduct.Text = AppCore.ProductName;
            // The version comes from the running assembly's metadata, not from a setting.
            lblVersion.Text = "Version " + typeof(winAbout).Assembly.GetName().Version + ", built " + AppCore.InstalledCopyBuildDate;
            lblEdition.Text = LicenseProcessing.IsFreeEdition ? "Free Edition" : "Premium Edition";
            lblCompany.Text = "Copyright " + AppCore.CompanyName;
        }

        private void cmdOK_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
