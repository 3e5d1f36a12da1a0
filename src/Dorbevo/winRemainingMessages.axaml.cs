using Avalonia.Controls;
using Avalonia.Interactivity;
using AvaloniaMVVM.ViewModels;

namespace Dorbevo
{
    /// <summary>
    /// Lists the conversion messages that remain in a conversion's output files.
    /// </summary>
    internal partial class winRemainingMessages : Window
    {
        public winRemainingMessages()
        {
            InitializeComponent();
        }

        public winRemainingMessages(RemainingMessagesViewModel viewModel) : this()
        {
            DataContext = viewModel;
        }

        private void cmdClose_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
