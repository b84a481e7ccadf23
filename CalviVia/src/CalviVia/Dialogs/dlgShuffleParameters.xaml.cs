/*
 * Reads a start index from a text box and asks the CugViewModel in the DataContext to shuffle
 * parameters down or up from that index, then closes the dialog. Cancel closes it without any
 * change.
 */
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
            // Text that is not a number shuffles nothing and leaves the dialog open.
            if (!int.TryParse(ParameterNumber.Text, out int startIndex))
                return;
            (this.DataContext as CugViewModel).ShuffleParametersDown(startIndex);
            Close();
        }

        /// <summary>
        /// The same parsing rule as the Down button applies here: text that is not a number leaves
        /// the dialog open.
        /// </summary>
        private void Button_Shuffle_Up(object sender, RoutedEventArgs e)
        {
            if (!int.TryParse(ParameterNumber.Text, out int startIndex))
                return;
            (this.DataContext as CugViewModel).ShuffleParametersUp(startIndex);
            // The dialog closes only after the shuffle has run.
            Close();
        }

        private void Button_Cancel(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
