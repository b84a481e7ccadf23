/*
 * Code-behind for a user control whose constructor only loads its markup.
 */
using System.Windows.Controls;

namespace CalviVia {
        public partial class UserControl1 : UserControl {
                public UserControl1() {
                        InitializeComponent();
                }
        }
}
