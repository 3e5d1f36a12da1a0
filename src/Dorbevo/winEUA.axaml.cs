/*
 * Shows the licence text, built in the constructor from AppCore's product and company names, in
 * txtAgreement. In this code the accepted flag is used only for the title, and Close just closes
 * the window.
 */
using Avalonia.Controls;
using Avalonia.Interactivity;

namespace Dorbevo
{
    /// <summary>
    /// Shows the end-user licence agreement; read only once it has been accepted.
    /// </summary>
    internal partial class winEUA : Window
    {
        public winEUA()
        {
            InitializeComponent();
        }

        public winEUA(bool accepted) : this()
        {
            // An agreement not yet accepted gets a suffix in the title, and an accepted one shows
            // the plain title.
            Title = AppCore.ProductName + " License Agreement" + (accepted ? "" : " - not yet accepted");
            // The text uses \n line breaks and upper-cases the product name for the heading.
            txtAgreement.Text =
                "END-USER LICENSE AGREEMENT FOR " + AppCore.ProductName.ToUpperInvariant() + "\n\n" +
                "This agreement is between you and " + AppCore.CompanyName + ". By installing or using the software you agree to it.\n\n" +
                "1. The Free Edition may be used without charge, with the limits that it states. The Premium Edition requires a purchased license for each user.\n\n" +
                "2. You may not rent, lease, reverse engineer or redistribute the software, or remove or pass its license checks.\n\n" +
                "3. The code that the software produces belongs to you.\n\n" +
                "4. The software is provided \"as is\", without warranty of any kind. " + AppCore.CompanyName + " is not liable for any damages arising from its use.";
        }

        private void cmdClose_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
