/*
 * Lets the user step through modules that match a search string and replace the current match with
 * a module picked from a tree. The constructor fills the tree from the application's exported
 * modules and shows each node's Name with its Children below it, using a template built in code.
 * The shared state is currentModuleHandle: Find Next and Find Prev move it through the
 * application's search, and Replace swaps that module for the selected tree item and then moves on
 * to the next match. The dialog is its own DataContext, so the find box binds to FindString.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Interop;
using System.ComponentModel;

namespace CalviVia.Dialogs
{
    public partial class ReplaceDialog : Window, INotifyPropertyChanged
    {
        /// <summary>
        /// The value -1 means there is no current module, and Replace then does nothing.
        /// </summary>
        int currentModuleHandle;
        ApplicationViewModel application;

        private string _findString;
        public string FindString
        {
            get { return _findString; }
            set
            {
                // Notifying the change keeps the find box in step when FindString is set from
                // code.
                _findString = value;
                OnPropertyChanged("FindString");
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public void OnPropertyChanged(string property)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(property));
        }

        public ReplaceDialog(ApplicationViewModel app, int moduleHandle, string searchText)
        {
            this.DataContext = this;
            // This sets the backing field before InitializeComponent, so the bindings it creates
            // read the starting text without raising an event.
            _findString = searchText;
            InitializeComponent();

            currentModuleHandle = moduleHandle;

            application = app;

            modulesTreeView.Style = (Style)FindResource("TreeViewStyle1");

          

            var template = new HierarchicalDataTemplate(typeof(ModuleGroup));
            template.ItemsSource = new System.Windows.Data.Binding("Children");
            var f = new FrameworkElementFactory(typeof(TextBlock));
            f.SetBinding(TextBlock.TextProperty, new System.Windows.Data.Binding("Name"));
            template.VisualTree = f;

            // The root has an empty name and is never shown, because only its Children become the
            // tree's top-level items.
            var tree = new ModuleGroup("");
            tree.Populate(application.ExportModules(false));
            modulesTreeView.ItemsSource = tree.Children;
            modulesTreeView.ItemTemplate = template;

            FindPrevButton.Click += new RoutedEventHandler(FindPrevButton_Click);
            FindNextButton.Click += new RoutedEventHandler(FindNextButton_Click);
            ReplaceButton.Click += new RoutedEventHandler(ReplaceButton_Click);

            this.Loaded += new RoutedEventHandler(ReplaceDialog_Loaded);
        }

        private void ReplaceDialog_Loaded(object sender, RoutedEventArgs e)
        {
            findbox.Focus();
        }



        // On 'Replace' click
        void ReplaceButton_Click(object sender, RoutedEventArgs e)
        {
            // get selected item from TreeView

            var treeItem = modulesTreeView.SelectedItem as ModuleItem;

            // Selecting a group rather than a ModuleItem makes the cast return null, so nothing is
            // replaced.
            if (treeItem != null && currentModuleHandle != -1)
            {
                this.Cursor = Cursors.Wait;

                // The next match is found from the current handle before the replacement runs. If
                // the search returns that same handle, there is only one match, so the handle is
                // set to 0 after the replace.
                int replaceHandle = this.application.FindNextModule(currentModuleHandle, FindString);

                //Replace old with new.
                this.application.ReplaceModule(currentModuleHandle, treeItem.UniqueId);

                // Find the next..
                if (replaceHandle != currentModuleHandle)
                    currentModuleHandle = replaceHandle;
                else
                    currentModuleHandle = 0;
                this.Cursor = null;
            }
        }


        void FindNextButton_Click(object sender, RoutedEventArgs e)
        {
            this.Cursor = Cursors.Wait;
            // The handle is set to whatever the search returns, and the next click continues from
            // there.
            currentModuleHandle = this.application.FindNextModule(currentModuleHandle, FindString);
            this.Cursor = null;
        }

        
        void FindPrevButton_Click(object sender, RoutedEventArgs e)
        {
            this.Cursor = Cursors.Wait;
            currentModuleHandle = application.FindPrevModule(currentModuleHandle, FindString);
            this.Cursor = null;
        }
    }

}
