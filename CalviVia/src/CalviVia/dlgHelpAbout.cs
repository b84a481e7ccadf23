/*
 * Code-behind for an About window: the constructor fills two text blocks from the version strings
 * passed in, always adding a 64-bit note to the version line, and the button closes the window.
 */
namespace CalviVia
{
    using System;
    using System.Windows;
    using System.Windows.Controls;

    /// <summary>
    /// Interaction logic for dlgHelpAbout.xaml
    /// </summary>
    public partial class dlgHelpAbout : Window
    {
        public dlgHelpAbout(string VersionString, string VersionNmber, bool isStoreApp)
        {
            InitializeComponent();
            VersionNumber.Text = "SynthEdit " + VersionNmber;
            VersionText.Text = "Version: " + VersionString;
            VersionText.Text += " (64-bit)";
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
