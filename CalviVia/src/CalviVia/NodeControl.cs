/*
 * A WPF node drawn on a DragCanvas for a CugViewModel. Its canvas position is bound two-way to the
 * model's Left and Top, and its selection is bound one-way. Its circle background comes from
 * NodeBrushConverter, fed by the model's selection and the node's own Emphasize value. Model
 * events drive it: a close event unhooks the node and takes it off its canvas, and document-object
 * events make the parent DragCanvas attach line plugs, complete a line or restack the node.
 * Hovering near the centre emphasises the node, a plain left press shows a resize adorner, and
 * clearing Selected removes that adorner.
 */
#pragma warning disable 1591

using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;

namespace CalviVia {
    
    
    /// <summary>
    /// NodeControl
    /// </summary>
    public class NodeControl : global::System.Windows.Controls.UserControl, global::Elsavex.Controls.MyCanvasControl, global::Elsavex.Controls.Plug_base, global::System.Windows.Markup.IComponentConnector {
        
        /// <summary>
        /// Assigned by Connect for connection id 1; HitTestCore tests points against this border.
        /// </summary>
        internal global::System.Windows.Controls.Border GrabBorder;

        /// <summary>
        /// Makes InitializeComponent load the XAML at most once.
        /// </summary>
        private bool _contentLoaded;

        /// <summary>
        /// Returns the node's centre in canvas coordinates; for example, Left 100 with ActualWidth
        /// 40 gives x = 120. Until the node is loaded and parented it returns (-1000, -1000). A
        /// parent that is not a Canvas makes the cast throw instead of taking the fallback.
        /// </summary>
        public System.Windows.Point ConectionPoint()
        {
            var canvas = (System.Windows.Controls.Canvas)Parent;

            if (IsLoaded && canvas != null)
            return new System.Windows.Point(
                System.Windows.Controls.Canvas.GetLeft(this) + (ActualWidth/2),
                System.Windows.Controls.Canvas.GetTop(this) + (ActualHeight/2)
                );

            return new System.Windows.Point(-1000, -1000);
        }

        public bool isUiPlug()
        {
            return false; 
        }

        /// <summary>
        /// Appends to the end of the list without checking for duplicates, so connectors keep the
        /// order in which they were added.
        /// </summary>
        public void AddConnector(Elsavex.Controls.Connector c)
        {
            connections.AddLast(c);
        }

        public bool canAcceptConnection()
        {
            return true;
        }

        /// <summary>
        /// The point is in this control's own coordinates. A squared distance under 25 means within
        /// 5 pixels of the centre. On a 40×40 node the centre is (20,20): (23,23) gives 9+9=18 and
        /// counts as near, while (24,24) gives 32 and does not.
        /// </summary>
        public bool MouseNearHole(System.Windows.Point p)
        {
            var distanceFromHole = p - new System.Windows.Point(ActualWidth/2, ActualHeight/2);
            return (distanceFromHole.LengthSquared < 25.0);
        }
        
        /// <summary>
        /// Created in the constructor; filled only through AddConnector.
        /// </summary>
        public LinkedList<Elsavex.Controls.Connector> connections;

        /// <summary>
        /// Handle() is read from the CugViewModel in DataContext on every access; any other
        /// DataContext makes the cast yield null and the call throw.
        /// </summary>
        public int ModuleId => (DataContext as CugViewModel).Handle();

        /// <summary>
        /// Registers the three dependency properties once per type. Selected defaults to false and
        /// removes the adorner when it changes. Emphasize defaults to 0 and CircleBackground
        /// defaults to a white brush; both affect rendering.
        /// </summary>
        static NodeControl()
        {
            var selprops = new FrameworkPropertyMetadata(false);
            selprops.AffectsRender = false;
            selprops.PropertyChangedCallback += OnSelectedPropertyChanged;
            SelectedProperty = DependencyProperty.Register("Selected", typeof(bool), typeof(NodeControl), selprops);

            var emphProps = new FrameworkPropertyMetadata((double)0);
            emphProps.AffectsRender = true;
            EmphasizeProperty = DependencyProperty.Register("Emphasize", typeof(double), typeof(NodeControl), emphProps);

            var backProps = new FrameworkPropertyMetadata(Brushes.White);
            backProps.AffectsRender = true;
            CircleBackgroundProperty = DependencyProperty.Register("CircleBackground", typeof(Brush), typeof(NodeControl), backProps);
        }

        /// <summary>
        /// The DataContext and the connections list are set before the bindings and
        /// InitializeComponent, so handlers and bindings never see them unset.
        /// </summary>
        public NodeControl(CugViewModel model)
        {
            DataContext = model;
            connections = new LinkedList<Elsavex.Controls.Connector>();

        
            model.DoCloseEvent += model_DoCloseEvent;
            model.DoDocObEvent += model_DoModelEvent;


            // The binding is two-way so that moving the node on the canvas writes the new Left and
            // Top back into the model.
            var posbinding = new Binding("Left");
            posbinding.Source = model;
            posbinding.Mode = BindingMode.TwoWay;
            SetBinding(Canvas.LeftProperty, posbinding);

            posbinding = new Binding("Top");
            posbinding.Source = model;
            posbinding.Mode = BindingMode.TwoWay;
            SetBinding(Canvas.TopProperty, posbinding);

            posbinding = new Binding("Selected");
            posbinding.Source = model;
            posbinding.Mode = BindingMode.OneWay;
            SetBinding(SelectedProperty, posbinding);

            // The converter receives its values in the order they are added: the model's Selected
            // first, then this node's Emphasize.
            var multi = new MultiBinding();
            multi.Converter = new NodeBrushConverter();
            posbinding = new Binding("Selected");
            posbinding.Source = model;
            posbinding.Mode = BindingMode.OneWay;
            multi.Bindings.Add(posbinding);
            posbinding = new Binding("Emphasize");
            posbinding.Source = this;
            posbinding.Mode = BindingMode.OneWay;
            multi.Bindings.Add(posbinding);

            SetBinding(CircleBackgroundProperty, multi);

            InitializeComponent();
        }
        
        /// <summary>
        /// When the model closes, the node closes as well.
        /// </summary>
        void model_DoCloseEvent(object sender, EventArgs e)
        {
            Close();
        }
        
        public void Close()
        {
            // Bindings and model events are dropped before the node leaves the canvas. Parent must
            // be a Canvas or null.
            BindingOperations.ClearAllBindings(this);
            (DataContext as CugViewModel).DoCloseEvent -= model_DoCloseEvent;
            (DataContext as CugViewModel).DoDocObEvent -= model_DoModelEvent;

            if (Parent != null)
                (Parent as System.Windows.Controls.Canvas).Children.Remove(this);
        }

        /// <summary>
        /// Acts only while the node sits in a DragCanvas. The event args are cast to
        /// DocObEventArgs, and action_ is read as a tag_action. Actions not listed below are
        /// ignored.
        /// </summary>
        void model_DoModelEvent(object sender, EventArgs e)
        {
            var docobEArgs = e as DocObEventArgs;
            var myCanvas = Parent as Elsavex.Controls.DragCanvas;

            if (myCanvas == null)
                return;

            switch ((DocObViewModel.tag_action)docobEArgs.action_)
            {
                case DocObViewModel.tag_action.eventSetPlug1:// change in plug1
                    myCanvas.SetLinePlug1(this);
                    break;
                case DocObViewModel.tag_action.eventSetPlug2:// change in plug 2
                    myCanvas.SetLinePlug2(this);
                    break;
                case DocObViewModel.tag_action.eventCompleteLine:// line complete
                    myCanvas.CompleteLine(docobEArgs.obj_ as LineViewModel);
                    break;
                // Removing the node and adding it again moves it to the end of Children, so it is
                // drawn above earlier siblings that share its ZIndex; sending it to back instead
                // inserts it at index 0.
                case DocObViewModel.tag_action.evenSendToFront:// line and modules send to front
                {
                    myCanvas.Children.Remove(this);
                    myCanvas.Children.Add(this);
                    break;
                }
                case DocObViewModel.tag_action.evenSendToBack:// line and modules send to back
                {
                    myCanvas.Children.Remove(this);
                    myCanvas.Children.Insert(0, this);
                    break;
                }
                    case DocObViewModel.tag_action.eventShowAdorner:
                        ShowAdorner();
                        break;
            }
        } // model_DoModelEvent

        /// <summary>
        /// This is a preview (tunnelling) event, so the adorner appears on any left press inside
        /// the node before child elements handle the press.
        /// </summary>
        protected override void OnPreviewMouseLeftButtonDown(System.Windows.Input.MouseButtonEventArgs e)
        {
            base.OnPreviewMouseLeftButtonDown(e);
            ShowAdorner();
        }

        /// <summary>
        /// A press with Shift or Ctrl held adds no adorner. Otherwise a ResizingAdorner is added
        /// only when the node has none, so repeated presses never stack adorners.
        /// </summary>
        public void ShowAdorner()
        {
            if ((Keyboard.Modifiers & ModifierKeys.Shift) == 0 &&
                (Keyboard.Modifiers & ModifierKeys.Control) == 0) 
            {
                var al = AdornerLayer.GetAdornerLayer(this);
                if (al.GetAdorners(this) == null)
                    al.Add(new ResizingAdorner(this));
            }
        }

        /// <summary>
        /// When Selected becomes false, only the first adorner on the node is removed. ShowAdorner
        /// never adds a second one, so this clears it.
        /// </summary>
        private static void OnSelectedPropertyChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            var c = (NodeControl)obj;

            if (!c.Selected)
            {
                var al = AdornerLayer.GetAdornerLayer(c);
                var adorners = al.GetAdorners(c);
                if (adorners != null)
                {
                    var ad = adorners[0];
                    al.Remove(ad);
                }
            }
        }

        public bool Selected
        {
            get { return (bool)GetValue(SelectedProperty); }
            set { SetValue(SelectedProperty, value); }
        }
        public static readonly DependencyProperty SelectedProperty;

        public double Emphasized
        {
            get { return (double)GetValue(EmphasizeProperty); }
            set { SetValue(EmphasizeProperty, value); }
        }
        public static readonly DependencyProperty EmphasizeProperty;

        public static readonly DependencyProperty CircleBackgroundProperty;

        /// <summary>
        /// Only points that land on GrabBorder's visuals count as hitting this node. Anywhere else
        /// the method returns null, so the point is not reported as a hit on this control.
        /// </summary>
        protected sealed override HitTestResult HitTestCore(PointHitTestParameters hitTestParameters)
        {
            if (hitTestParameters == null)
            {
                throw new ArgumentNullException("hitTestParameters");
            }

            var result = VisualTreeHelper.HitTest(GrabBorder, hitTestParameters.HitPoint);
            if ((result != null) && (result.VisualHit != null))
            {
                return new PointHitTestResult(this, hitTestParameters.HitPoint);
            }
            return null;
        }

        /// <summary>
        /// While this node is being dragged, Emphasized keeps its value; otherwise it is 1 within 5
        /// pixels of the centre and 0 elsewhere.
        /// </summary>
        protected override void OnMouseMove(MouseEventArgs e)
        {
            if (Elsavex.Controls.DragCanvas.ElementBeingDragged != this)
            {
                if (MouseNearHole(e.GetPosition(this)))
                        Emphasized = 1.0;
                else
                        Emphasized = 0.0;
            }    

            base.OnMouseMove(e);
        }

        /// <summary>
        /// Leaving the node clears the emphasis unless the node is the one being dragged.
        /// </summary>
        protected override void OnMouseLeave(MouseEventArgs e)
        {
            if (Elsavex.Controls.DragCanvas.ElementBeingDragged != this)
                Emphasized = 0.0;

            base.OnMouseLeave(e);
        }
        
        /// <summary>
        /// A stored value, separate from the centre that ConectionPoint() computes.
        /// </summary>
        public System.Windows.Point ConnectionPoint { get; set; }

        public void emphasizeLines( bool andOutsideLines = false)
        {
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
            global::System.Uri resourceLocater = new global::System.Uri("/SynthEdit;component/nodecontrol.xaml", global::System.UriKind.Relative);
            
            #line 1 "..\..\NodeControl.xaml"
            global::System.Windows.Application.LoadComponent(this, resourceLocater);
            
            #line default
            #line hidden
        }
        
        /// <summary>
        /// Id 1 stores the GrabBorder; any other id marks the content as loaded.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Never)]
        void global::System.Windows.Markup.IComponentConnector.Connect(int connectionId, object target) {
            if (connectionId == 1) {
                this.GrabBorder = ((global::System.Windows.Controls.Border)(target));
                return;
            }
            this._contentLoaded = true;
        }
    }
}
