using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using System.IO;

namespace CalviVia.Dialogs
{
    /// <summary>
    /// Interaction logic for dlgExportWaves.xaml
    /// </summary>
    public partial class dlgExportWaves : Window
    {
        public dlgExportWaves()
        {   
            InitializeComponent();
        }

        private void DoExport(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult closes a window opened with ShowDialog, which then returns
            // true.
            this.DialogResult = true;
        }

        private void DoBrowse(object sender, RoutedEventArgs e)
        {
            var dialog = new FolderBrowserDialog();
            // Starts browsing at the typed path's parent: C:\Out\Synth opens at C:\Out. An empty
            // box starts at the dialog's default.
            if (PluginFolder.Text != "")
                dialog.SelectedPath = Path.GetDirectoryName(PluginFolder.Text);
            if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                PluginFolder.Text = dialog.SelectedPath;
            }
        }
    }
}
