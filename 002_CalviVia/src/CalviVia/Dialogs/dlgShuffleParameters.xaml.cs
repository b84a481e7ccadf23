using System;
using System.Windows;
using System.Windows.Controls;


namespace CalviVia.Dialogs
{
    /// <summary>
    /// Interaction logic for dlgShuffleParameters.xaml
    /// </summary>
    public partial class dlgShuffleParameters : Window
    {
        public dlgShuffleParameters()
        {
            this.InitializeComponent();
        }

        private void Button_Shuffle_Down(object sender, RoutedEventArgs e)
        {
            // Convert.ToInt32 throws on non-numeric text, so no shuffle runs and Close is skipped.
            int startIndex = Convert.ToInt32(ParameterNumber.Text);
            (this.DataContext as CugViewModel).ShuffleParametersDown(startIndex);
            Close();
        }

        private void Button_Shuffle_Up(object sender, RoutedEventArgs e)
        {
            int startIndex = Convert.ToInt32(ParameterNumber.Text);
            (this.DataContext as CugViewModel).ShuffleParametersUp(startIndex);
            Close();
        }

        /// <summary>
        /// Also reached by Escape, since the Cancel button is IsCancel; no DialogResult is set.
        /// </summary>
        private void Button_Cancel(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
