using System;
using System.Windows;
using System.Windows.Controls;

namespace CalviVia.Dialogs
{
    public partial class dlgAssignParameterIndexes : Window
    {
        /// <summary>
        /// Convert.ToInt32 throws on non-numeric text, so IndexParameters and Close are then
        /// skipped.
        /// </summary>
        public dlgAssignParameterIndexes()
        {
            this.InitializeComponent();
        }


        void DoAssignIndexes(object sender, RoutedEventArgs e)
        {
            int startIndex = Convert.ToInt32(ParameterNumber.Text);
            (this.DataContext as CugViewModel).IndexParameters(startIndex);
            Close();
        }

    }

    
}
