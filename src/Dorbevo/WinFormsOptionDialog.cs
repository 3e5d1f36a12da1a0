using System;
using Avalonia.Controls;

namespace Dorbevo
{
    /// <summary>
    /// Lets the Options menu open a Windows Forms option dialog like its Avalonia ones: when this
    /// small, invisible window is shown as a dialog, it shows the form modally, takes its result
    /// and closes.
    /// </summary>
    internal class WinFormsOptionDialog : Window, IDialogWindow
    {
        public WinFormsOptionDialog(System.Windows.Forms.Form form)
        {
            Form = form;
            Title = form.Text;
            Width = 1;
            Height = 1;
            Opacity = 0;
            ShowInTaskbar = false;
            SystemDecorations = SystemDecorations.None;
        }

        public System.Windows.Forms.Form Form { get; }

        public DialogResult DialogResult { get; set; } = DialogResult.Cancel;

        protected override void OnOpened(EventArgs e)
        {
            base.OnOpened(e);
            Avalonia.Threading.Dispatcher.UIThread.Post(() =>
            {
                using (Form)
                {
                    Form.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
                    DialogResult = Form.ShowDialog() == System.Windows.Forms.DialogResult.OK ? DialogResult.OK : DialogResult.Cancel;
                }
                Close();
            });
        }
    }
}
