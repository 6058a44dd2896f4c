/*
 * Shows a modal prompt whose OK button runs the caller's check on the typed text and shows the
 * returned text as the error. Only an empty or null result sets DialogResult, which closes the
 * window.
 */
using System;
using System.Windows;

namespace Melradex.Software.Cad.SheetMetal.DataEditor.Shell
{
    /// <summary>
    /// Asks for one value; OK closes the window only when the check gives no error text.
    /// </summary>
    public partial class InputWindow : Window
    {
        private readonly Func<string, string> validate;

        public InputWindow(string title, string message, string label, Func<string, string> validate)
        {
            InitializeComponent();
            Owner = Application.Current.MainWindow;
            Title = title;
            MessageText.Text = message;
            InputLabel.Content = label;
            this.validate = validate;
        }

        public string Input
        {
            get { return InputBox.Text; }
        }

        private void OkClick(object sender, RoutedEventArgs e)
        {
            // Each press replaces the previous error, and a passing check clears it.
            ErrorText.Text = validate(Input);
            if (string.IsNullOrEmpty(ErrorText.Text))
            {
                DialogResult = true;
            }
        }
    }
}
