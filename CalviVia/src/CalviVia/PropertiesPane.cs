/*
 * A WPF user control that shows a module's plugs and parameters, together with two value
 * converters used by its bindings. Its DataContext is expected to be a CugViewModel. The Details
 * button opens a ParameterDetailsDialog owned by the MainWindow found up the visual tree. The
 * dialog closes when this pane's DataContext changes, and it is fed a filtered, sorted view of the
 * parameters. Menu-item and file-browse handlers work like the dialog's: they set a parameter's
 * HostCommand, or store a chosen path as a plug's default.
 */
#pragma warning disable 1591

namespace CalviVia {
    public class PropertiesPane : global::System.Windows.Controls.UserControl, global::System.Windows.Markup.IComponentConnector, global::System.Windows.Markup.IStyleConnector {
        /// <summary>
        /// These three fields are assigned by Connect for ids 1, 2 and 4.
        /// </summary>
        internal global::System.Windows.Controls.Grid MainGrid;
        internal global::System.Windows.Controls.ListView ModulePlugs;
        internal global::System.Windows.Controls.ListView ModuleParameters;
        private bool _contentLoaded;

        public PropertiesPane() {
            this.InitializeComponent();
        }

        /// <summary>
        /// The clicked item's DataContext must be an EnumValue whose MenuOwner is a
        /// ParameterViewModel.
        /// </summary>
        private void OnMidiMenuItemClick(object sender, global::System.Windows.RoutedEventArgs e) {
            global::SynthEditCli.EnumValue evalue = (sender as global::System.Windows.FrameworkElement).DataContext as SynthEditCli.EnumValue;
            (evalue.MenuOwner as global::SynthEditCli.ParameterViewModel).HostCommand = evalue.Id;
        }

        /// <summary>
        /// Walks up visual parents until it reaches a MainWindow or runs out of parents. This
        /// control sits inside the window's visual tree, so no Owner is checked first.
        /// </summary>
        private void DoFileBrowse(object sender, global::System.Windows.RoutedEventArgs e) {
            global::SynthEditCli.PlugViewModel pvm = (sender as global::System.Windows.FrameworkElement).DataContext as SynthEditCli.PlugViewModel;
            global::System.Windows.DependencyObject mypar = this;
            global::Elsavex.Application.MainWindow superparent = null;
            while (superparent == null && mypar != null) {
                mypar = global::System.Windows.Media.VisualTreeHelper.GetParent(mypar);
                superparent = mypar as global::Elsavex.Application.MainWindow;
            }
            // The current default seeds the dialog and is overwritten only when FileDialog returns
            // true.
            string s = pvm.DefaultValue;
            if (superparent.FileDialog(true, pvm.FileExtension, ref s))
                pvm.DefaultValue = s;
        }

        private void DetailsButton_Click(object sender, global::System.Windows.RoutedEventArgs e) {
            // open parameter dialog
            if (this.DataContext != null) {
                var dlg = new ParameterDetailsDialog();

                global::System.Windows.DependencyObject mypar = this;
                global::Elsavex.Application.MainWindow superparent = null;
                // If no MainWindow ancestor exists, Owner is set to null and the dialog has no
                // owner.
                while (superparent == null && mypar != null) {
                    mypar = global::System.Windows.Media.VisualTreeHelper.GetParent(mypar);
                    superparent = mypar as global::Elsavex.Application.MainWindow;
                }
                dlg.Owner = superparent;

                // The dialog closes on the next DataContext change of this pane. Each click adds
                // another subscription.
                this.DataContextChanged += dlg.PropertiesPaneClosed;
                // The dialog is shown before its DataContext and ItemsSource are set; its bindings
                // pick them up when they are assigned.
                dlg.Show();

                // DataContext must be a CugViewModel, because its Parameters are read below
                // without a null check.
                CugViewModel cvm = (this.DataContext as CugViewModel);
                dlg.DataContext = this.DataContext;

                // A new view over Parameters, filtered by FilterParameterDetails and sorted by
                // VstParameterIndex with Name as the tie-breaker. Indexes 2, 0, 0 with names B, Z,
                // A come out as (0,A), (0,Z), (2,B).
                global::System.Windows.Data.ListCollectionView lcv = new global::System.Windows.Data.ListCollectionView(cvm.Parameters);
                lcv.Filter = new global::System.Predicate<object>(global::CalviVia.PropertiesPaneHelper.FilterParameterDetails);
                lcv.SortDescriptions.Add(new global::System.ComponentModel.SortDescription("VstParameterIndex", global::System.ComponentModel.ListSortDirection.Ascending));
                lcv.SortDescriptions.Add(new global::System.ComponentModel.SortDescription("Name", global::System.ComponentModel.ListSortDirection.Ascending));
                dlg.ModuleParameters.ItemsSource = lcv;
            }
        }

        /// <summary>
        /// InitializeComponent
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        public void InitializeComponent() {
            if ((this._contentLoaded == true)) {
                return;
            }
            this._contentLoaded = true;
            global::System.Uri resourceLocater = new global::System.Uri("/SynthEdit;component/propertiespane.xaml", global::System.UriKind.Relative);
            
            #line 1 "..\..\PropertiesPane.xaml"
            global::System.Windows.Application.LoadComponent(this, resourceLocater);
            
            #line default
            #line hidden
        }

        /// <summary>
        /// Builds a delegate of the given type bound to this instance, looking the method up by its
        /// name.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        internal global::System.Delegate _CreateDelegate(global::System.Type delegateType, string handler) {
            return global::System.Delegate.CreateDelegate(delegateType, this, handler);
        }

        /// <summary>
        /// Ids 1, 2 and 4 store the named elements, and id 9 wires the Details button. Any other id
        /// marks the content as loaded.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Never)]
        void global::System.Windows.Markup.IComponentConnector.Connect(int connectionId, object target) {
            switch (connectionId)
            {
            case 1:
                this.MainGrid = ((global::System.Windows.Controls.Grid)(target));
                return;

            case 2:
                this.ModulePlugs = ((global::System.Windows.Controls.ListView)(target));
                return;

            case 4:
                this.ModuleParameters = ((global::System.Windows.Controls.ListView)(target));
                return;

            case 9:
            
            #line 436 "..\..\PropertiesPane.xaml"
            ((global::System.Windows.Controls.Button)(target)).Click += this.DetailsButton_Click;
            
            #line default
            #line hidden
            return;
            }
            this._contentLoaded = true;
        }

        /// <summary>
        /// Id 3 hooks DoFileBrowse directly on a button. Ids 5 to 8 each add a menu-item click
        /// setter to a style, and all of them point at OnMidiMenuItemClick.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Never)]
        void global::System.Windows.Markup.IStyleConnector.Connect(int connectionId, object target) {
            global::System.Windows.EventSetter eventSetter;
            switch (connectionId)
            {
            case 3:
            ((global::System.Windows.Controls.Button)(target)).Click += new global::System.Windows.RoutedEventHandler(this.DoFileBrowse);
            
            #line default
            #line hidden
            break;
            case 5:
            eventSetter = new global::System.Windows.EventSetter();
            eventSetter.Event = global::System.Windows.Controls.MenuItem.ClickEvent;
            eventSetter.Handler = new global::System.Windows.RoutedEventHandler(this.OnMidiMenuItemClick);
            ((global::System.Windows.Style)(target)).Setters.Add(eventSetter);
            
            #line default
            #line hidden
            break;
            case 6:
            eventSetter = new global::System.Windows.EventSetter();
            eventSetter.Event = global::System.Windows.Controls.MenuItem.ClickEvent;
            eventSetter.Handler = new global::System.Windows.RoutedEventHandler(this.OnMidiMenuItemClick);
            ((global::System.Windows.Style)(target)).Setters.Add(eventSetter);
            
            #line default
            #line hidden
            break;
            case 7:
            eventSetter = new global::System.Windows.EventSetter();
            eventSetter.Event = global::System.Windows.Controls.MenuItem.ClickEvent;
            eventSetter.Handler = new global::System.Windows.RoutedEventHandler(this.OnMidiMenuItemClick);
            ((global::System.Windows.Style)(target)).Setters.Add(eventSetter);
            
            #line default
            #line hidden
            break;
            case 8:
            eventSetter = new global::System.Windows.EventSetter();
            eventSetter.Event = global::System.Windows.Controls.MenuItem.ClickEvent;
            eventSetter.Handler = new global::System.Windows.RoutedEventHandler(this.OnMidiMenuItemClick);
            ((global::System.Windows.Style)(target)).Setters.Add(eventSetter);
            
            #line default
            #line hidden
            break;
            }
        }
    }

    /// <summary>
    /// The incoming value must be a double: 200 becomes 120, and null becomes NaN. ConvertBack
    /// always returns NaN.
    /// </summary>
    public class ControlHeightConverter : global::System.Windows.Data.IValueConverter {
        public object Convert(object value, global::System.Type targetType, object parameter, global::System.Globalization.CultureInfo culture) {
            if (value != null) {
                var width = (double)value;
                return width*0.6;
            }
            return global::System.Double.NaN;
        }

        public object ConvertBack(object value, global::System.Type typeTarget, object param, global::System.Globalization.CultureInfo culture) {
            return global::System.Double.NaN;
        }
    }

    /// <summary>
    /// Only the exact string "1" maps to true; "0", "true", null and non-strings map to false.
    /// ConvertBack expects a bool, so "2" becomes false and comes back as "0".
    /// </summary>
    public class StringToBoolConverter : global::System.Windows.Data.IValueConverter {
        public object Convert(object value, global::System.Type typeTarget, object param, global::System.Globalization.CultureInfo culture) {
            return (value as string == "1");
        }

        public object ConvertBack(object value, global::System.Type typeTarget, object param, global::System.Globalization.CultureInfo culture) {
            if ((bool)value)
                return "1";
            else
                return "0";
        }
    }
}
