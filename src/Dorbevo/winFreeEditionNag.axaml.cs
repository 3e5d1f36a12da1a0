/*
 * Shows a dialog that tells the user about a free-edition restriction and offers a purchase link.
 * The parameterized constructor fills the title, labels and link text from shared strings, and
 * clicking the link opens that same link text as a URL.
 */
using Avalonia.Controls;
using Avalonia.Interactivity;
using static Dorbevo.AppCore;
using static Dorbevo.LanguageSpecifics;

namespace Dorbevo
{
    /// <summary>
    /// Interaction logic for winFreeEditionNag.xaml
    /// </summary>
    internal partial class winFreeEditionNag : Window
    {
        public winFreeEditionNag()
        {
            InitializeComponent();
        }
        /// <summary>
        /// Chains to the parameterless constructor so the controls exist before their content is
        /// set.
        /// </summary>
        public winFreeEditionNag(string freeEditionRestriction) : this()
        {
            Title = ProductName + " " + FreeEditionTitle();
            lblPurchase.Content = PurchasingToConvertMoreThan_Times() + ":";
            linkPurchasePage.Content = _purchaseURL;
            lblMessage.Content = freeEditionRestriction;
        }
        public void cmdClose_Click(object? sender, RoutedEventArgs e)
        {
            Close();
        }
        private void linkPurchasePage_Click(object sender, RoutedEventArgs e)
        {
            linkPurchasePage.IsVisited = true;
            // The link's displayed text doubles as the URL opened, so changing its Content changes
            // the destination.
            UpdateChecker.OpenUrl(linkPurchasePage.Content.ToString()!);
        }
    }
}
