using System;
using System.Windows;
using System.Windows.Controls;

namespace CalviVia.Dialogs
{
    public partial class dlgAssignParameterIndexes : Window
    {
        /// <summary>
        /// Text that is not a number assigns nothing and leaves the dialog open.
        /// </summary>
        public dlgAssignParameterIndexes()
        {
            this.InitializeComponent();
        }


        void DoAssignIndexes(object sender, RoutedEventArgs e)
        {
            if (!int.TryParse(ParameterNumber.Text, out int startIndex))
                return;
            (this.DataContext as CugViewModel).IndexParameters(startIndex);
            Close();
        }

    }

    
}
