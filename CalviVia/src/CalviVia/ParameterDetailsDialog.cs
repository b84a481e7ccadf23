/*
 * A WPF window listing a module's parameters in ModuleParameters, where clicking a column header
 * sorts the list and shows an up or down arrow. PropertiesPane shows it, then sets its DataContext
 * and ItemsSource, and hooks PropertiesPaneClosed to the pane's DataContextChanged so the window
 * closes when the pane's data changes. Menu items write an enum value's Id into the owning
 * parameter's HostCommand. File-browse buttons ask the MainWindow for a path and store it as the
 * plug's default. Two buttons open modeless shuffle and index-assignment dialogs over the same
 * module.
 */
#pragma warning disable 1591

namespace CalviVia {
    public class ParameterDetailsDialog : global::System.Windows.Window, global::System.Windows.Markup.IComponentConnector, global::System.Windows.Markup.IStyleConnector {
        /// <summary>
        /// Together with _lastDirection this is the sort state: the header clicked last and its
        /// direction, null until the first click.
        /// </summary>
        private global::System.Windows.Controls.GridViewColumnHeader _lastHeaderClicked;
        private global::System.ComponentModel.ListSortDirection _lastDirection;
        /// <summary>
        /// Assigned by Connect for connection id 3; its ItemsSource is set by the code that shows
        /// this window.
        /// </summary>
        internal global::System.Windows.Controls.ListView ModuleParameters;
        private bool _contentLoaded;

        public ParameterDetailsDialog() {
            this.InitializeComponent();
        }
        
        /// <summary>
        /// The signature matches DependencyPropertyChangedEventHandler so it can hook
        /// DataContextChanged; any change at all closes the window.
        /// </summary>
        public void PropertiesPaneClosed(object sender, global::System.Windows.DependencyPropertyChangedEventArgs e) {
            this.Close();
        }
        
        /// <summary>
        /// The clicked item's DataContext must be an EnumValue, and its MenuOwner a
        /// ParameterViewModel that receives the value's Id as HostCommand.
        /// </summary>
        private void OnMidiMenuItemClick(object sender, global::System.Windows.RoutedEventArgs e) {
            global::SynthEditCli.EnumValue evalue = (sender as global::System.Windows.FrameworkElement).DataContext as SynthEditCli.EnumValue;
            (evalue.MenuOwner as global::SynthEditCli.ParameterViewModel).HostCommand = evalue.Id;
        }
        
        private void DoFileBrowse(object sender, global::System.Windows.RoutedEventArgs e) {
            global::SynthEditCli.PlugViewModel pvm = (sender as global::System.Windows.FrameworkElement).DataContext as SynthEditCli.PlugViewModel;
            // The owner is the MainWindow, which supplies FileDialog; a window has no visual
            // parent, so the walk up the visual tree only runs when there is no such owner.
            global::System.Windows.DependencyObject mypar = this;
            global::Elsavex.Application.MainWindow superparent = this.Owner as global::Elsavex.Application.MainWindow;
            while (superparent == null && mypar != null) {
                mypar = global::System.Windows.Media.VisualTreeHelper.GetParent(mypar);
                superparent = mypar as global::Elsavex.Application.MainWindow;
            }
            // The current default is the dialog's starting value and is replaced only when
            // FileDialog returns true. The call is made on superparent without a check, so a
            // MainWindow must have been found.
            string s = pvm.DefaultValue;
            if (superparent.FileDialog(true, pvm.FileExtension, ref s))
                pvm.DefaultValue = s;
        }
        
        private void Button_ShuffleDialog(object sender, global::System.Windows.RoutedEventArgs e) {
            global::CalviVia.Dialogs.dlgShuffleParameters dlg = new global::CalviVia.Dialogs.dlgShuffleParameters();
            dlg.Owner = this;
            // redraw parameter pane
            dlg.DataContext = this.DataContext;
            // Clearing DataContext and then restoring it makes every binding in this window detach
            // and read its values from the module again.
            object module = DataContext;
            this.DataContext = null;
            this.DataContext = module;
            dlg.Show();
        }
        
        private void AssignIndexes(object sender, global::System.Windows.RoutedEventArgs e) {
            global::CalviVia.Dialogs.dlgAssignParameterIndexes dlg = new CalviVia.Dialogs.dlgAssignParameterIndexes();
            dlg.Owner = this;
            // redraw parameter pane
            dlg.DataContext = this.DataContext;
            // The same clear-and-restore as in Button_ShuffleDialog, so the bindings re-read the
            // module.
            object module = DataContext;
            this.DataContext = null;
            this.DataContext = module;
            dlg.Show();
        }
        
        /// <summary>
        /// When ItemsSource is itself a collection view, such as the ListCollectionView from
        /// PropertiesPane, GetDefaultView returns that view. Clearing it therefore replaces any
        /// sorts set up earlier with this single key.
        /// </summary>
        private void Sort(string sortBy, global::System.ComponentModel.ListSortDirection direction) {
            global::System.ComponentModel.ICollectionView dataView = global::System.Windows.Data.CollectionViewSource.GetDefaultView(this.ModuleParameters.ItemsSource);
            
            dataView.SortDescriptions.Clear();
            global::System.ComponentModel.SortDescription sd = new global::System.ComponentModel.SortDescription(sortBy, direction);
            dataView.SortDescriptions.Add(sd);
            dataView.Refresh();
        }
        
        /// <summary>
        /// ButtonBase.ClickEvent bubbles here from the ListView handler and the header style
        /// setter. OriginalSource limits this to column headers. The Padding header is the filler
        /// beyond the last column and has no Column to sort by. A handled click goes no further, so
        /// one click sorts once.
        /// </summary>
        private void GridViewColumnHeader_Click(object sender, global::System.Windows.RoutedEventArgs e) {
            global::System.Windows.Controls.GridViewColumnHeader headerClicked = e.OriginalSource as global::System.Windows.Controls.GridViewColumnHeader;
            if (((headerClicked != null) 
                        && (headerClicked.Role != global::System.Windows.Controls.GridViewColumnHeaderRole.Padding))) {
                global::System.ComponentModel.ListSortDirection direction;
                // Toggling works per header. Clicking A sorts ascending, clicking A again sorts
                // descending, and a third click sorts ascending again; clicking B after that
                // starts B at ascending.
                if ((headerClicked != this._lastHeaderClicked)) {
                    direction = global::System.ComponentModel.ListSortDirection.Ascending;
                }
                else {
                    if ((this._lastDirection == global::System.ComponentModel.ListSortDirection.Ascending)) {
                        direction = global::System.ComponentModel.ListSortDirection.Descending;
                    }
                    else {
                        direction = global::System.ComponentModel.ListSortDirection.Ascending;
                    }
                }
                // The header's text is used as the property name to sort by, so each sortable
                // header must be a string naming a property of the items.
                string sortBy = (headerClicked.Column.Header as string);
                this.Sort(sortBy, direction);
                if ((direction == global::System.ComponentModel.ListSortDirection.Ascending)) {
                    headerClicked.Column.HeaderTemplate = (this.Resources["HeaderTemplateArrowUp"] as global::System.Windows.DataTemplate);
                }
                else {
                    headerClicked.Column.HeaderTemplate = (this.Resources["HeaderTemplateArrowDown"] as global::System.Windows.DataTemplate);
                }
                // Only the newly sorted column keeps an arrow; the previous column's header
                // template is cleared.
                if (((this._lastHeaderClicked != null) 
                            && (this._lastHeaderClicked != headerClicked))) {
                    this._lastHeaderClicked.Column.HeaderTemplate = null;
                }
                this._lastHeaderClicked = headerClicked;
                this._lastDirection = direction;
                e.Handled = true;
            }
        }
        
        /// <summary>
        /// InitializeComponent
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        public void InitializeComponent() {
            if (_contentLoaded) {
                return;
            }
            _contentLoaded = true;
            global::System.Uri resourceLocater = new global::System.Uri("/SynthEdit;component/dialogs/parameterdetailsdialog.xaml", global::System.UriKind.Relative);
            
            #line 1 "..\..\dialogs\ParameterDetailsDialog.xaml"
            global::System.Windows.Application.LoadComponent(this, resourceLocater);
            
            #line default
            #line hidden
        }
        
        /// <summary>
        /// Ids 1 and 2 wire the two dialog buttons. Id 3 stores the ListView and listens for
        /// bubbling ButtonBase clicks on it, which the column headers raise. Any other id marks the
        /// content as loaded.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Never)]
        void global::System.Windows.Markup.IComponentConnector.Connect(int connectionId, object target) {
            switch (connectionId)
            {
            case 1:
            
            #line 224 "..\..\dialogs\ParameterDetailsDialog.xaml"
            ((global::System.Windows.Controls.Button)(target)).Click += this.Button_ShuffleDialog;
            
            #line default
            #line hidden
            return;
            case 2:
            
            #line 231 "..\..\dialogs\ParameterDetailsDialog.xaml"
            ((global::System.Windows.Controls.Button)(target)).Click += this.AssignIndexes;
            
            #line default
            #line hidden
            return;
            case 3:
            this.ModuleParameters = ((global::System.Windows.Controls.ListView)(target));
            
            #line 259 "..\..\dialogs\ParameterDetailsDialog.xaml"
            this.ModuleParameters.AddHandler(global::System.Windows.Controls.Primitives.ButtonBase.ClickEvent, new global::System.Windows.RoutedEventHandler(this.GridViewColumnHeader_Click));
            
            #line default
            #line hidden
            return;
            }
            this._contentLoaded = true;
        }
        
        /// <summary>
        /// Id 4 adds the header-click handler to a style through an EventSetter. Id 5 adds the
        /// menu-item click handler to another style.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Never)]
        void global::System.Windows.Markup.IStyleConnector.Connect(int connectionId, object target) {
            global::System.Windows.EventSetter setter;
            switch (connectionId)
            {
            case 4:
            setter = new global::System.Windows.EventSetter();
            setter.Event = global::System.Windows.Controls.Primitives.ButtonBase.ClickEvent;
            setter.Handler = new global::System.Windows.RoutedEventHandler(this.GridViewColumnHeader_Click);
            ((global::System.Windows.Style)(target)).Setters.Add(setter);
            
            #line default
            #line hidden
            break;
            case 5:
            setter = new global::System.Windows.EventSetter();
            setter.Event = global::System.Windows.Controls.MenuItem.ClickEvent;
            setter.Handler = new global::System.Windows.RoutedEventHandler(this.OnMidiMenuItemClick);
            ((global::System.Windows.Style)(target)).Setters.Add(setter);
            
            #line default
            #line hidden
            break;
            }
        }
    }
}
