/*
 * Shows one patch module as a vertical stack of Plug children, optionally ended by a plugin
 * control as the last child, and draws an outline around them. The constructor binds canvas
 * position, Selected and Muted to a CugViewModel and subscribes to its close and document events.
 * OnVisualParentChanged adds Width/Height bindings on the axes the plugin says it can resize.
 * Loaded adds a floating name TextBlock to the parent Canvas, and Unloaded removes it and lets go
 * of the model. MeasureOverride and ArrangeOverride stack the children, and each arrange queues
 * DoOnMoved to place the header and the plug connection points in canvas coordinates. OnRender
 * walks down the left side of the children and back up the right side to build the outline and its
 * fill.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Documents;
using System.Collections.Generic;
using System.Windows.Input;
using System.Windows.Data;
using System.Windows.Threading;
using SynthEditCli;
using CalviVia;
using SynthEdit.Win;

namespace Elsavex.Controls
{
    /// <summary>
    /// A WPF StackPanel that shows one module on the patch canvas: its plugs, an optional plugin
    /// control, a floating name header and the module outline drawn around them.
    /// </summary>
    public class Module : StackPanel, MyCanvasControl
    {
        /// <summary>
        /// Both properties are registered in the static constructor with AffectsRender, so any
        /// change to Selected or Muted makes OnRender redraw the outline and fill.
        /// </summary>
        public static readonly DependencyProperty SelectedProperty;
        public static readonly DependencyProperty MutedProperty;

        public const double outlineThickness = 1;

        static Module()
        {
            // Both properties default to false. Only Selected gets a change callback, which
            // removes the resize adorner when the module is unselected.
            FrameworkPropertyMetadata m = new FrameworkPropertyMetadata(false);
            m.AffectsRender = true;
            m.PropertyChangedCallback += new PropertyChangedCallback(OnSelectedPropertyChanged);
            SelectedProperty = DependencyProperty.Register("Selected", typeof(bool), typeof(Module), m);

            // Muted has no change callback, so AffectsRender alone triggers the redraw that
            // switches the fill to gray.
            m = new FrameworkPropertyMetadata(false);
            m.AffectsRender = true;
            MutedProperty = DependencyProperty.Register("Muted", typeof(bool), typeof(Module), m);
        }

        /// <summary>
        /// The model becomes the DataContext, and later handlers cast it back to CugViewModel.
        /// FindResource throws if no "Normal" style is in scope.
        /// </summary>
        public Module(CugViewModel model)
        {
            DataContext = model;

            // Unloaded removes the model events and bindings. Loaded puts them back when it finds
            // the Left binding gone.
            this.Loaded += Module_Loaded;
            this.Unloaded += Module_Unloaded;
            this.Style = (Style)FindResource("Normal");

            // These delegates keep the module reachable from the model until Unloaded removes
            // them. Removing them with new delegate instances works because delegate equality
            // compares target and method.
            model.DoCloseEvent += new EventHandler(model_DoCloseEvent);
            model.DoDocObEvent += new EventHandler(model_DoModelEvent);

            // Left and Top are TwoWay, so moving the control on the canvas writes the new position
            // back to the model. Selected and Muted are OneWay, so the control never writes them
            // back.
            var binding = new Binding("Left");
            binding.Source = model;
            binding.Mode = BindingMode.TwoWay;
            SetBinding(Canvas.LeftProperty, binding);

            binding = new Binding("Top");
            binding.Source = model;
            binding.Mode = BindingMode.TwoWay;
            SetBinding(Canvas.TopProperty, binding);

            binding = new Binding("Selected");
            binding.Source = model;
            binding.Mode = BindingMode.OneWay;
            SetBinding(SelectedProperty, binding);

            binding = new Binding("Muted");
            binding.Source = model;
            binding.Mode = BindingMode.OneWay;
            SetBinding(MutedProperty, binding);
        }

        /// <summary>
        /// Acts only when the control has a visual parent and at least one child.
        /// </summary>
        protected override void OnVisualParentChanged(DependencyObject oldParent)
        {
            // Only when in the visual tree.
            if ((VisualTreeHelper.GetParent(this) != null) && (Children.Count > 0))
            {
                // Only the last child is tried as the plugin. If it does not implement
                // ILegacyGuiModule, no size bindings are added.
                var plugin = Children[Children.Count - 1] as ILegacyGuiModule;
                if (plugin != null)
                {
                    bool canResizeH = false, canResizeV = false;
                    // Only the axes the plugin reports as resizable get a TwoWay binding to the
                    // model. The other axis keeps the size MeasureOverride computes.
                    plugin.CalcResizeability(ref canResizeH, ref canResizeV);

                    if (canResizeH)
                    {
                        var binding = new Binding("Width");
                        binding.Source = DataContext;
                        binding.Mode = BindingMode.TwoWay;
                        SetBinding(FrameworkElement.WidthProperty, binding);
                    }

                    if (canResizeV)
                    {
                        var binding = new Binding("Height");
                        binding.Source = DataContext;
                        binding.Mode = BindingMode.TwoWay;
                        SetBinding(FrameworkElement.HeightProperty, binding);
                    }

                    // Set to default width/height if plugin has no hints & hasn't been resized.
                    var model = DataContext as CugViewModel;

                    // A model Width and Height of both 0 is read as never sized. A default size is
                    // seeded only in that case, and only if at least one axis is resizable.
                    if (model != null && model.Width == 0 && model.Height == 0 && (canResizeH || canResizeV))
                    {
                        // M11 and M22 of the device transform are the DPI scale factors, for
                        // example 1.25 at 120 DPI. They are passed to the plugin so it can report
                        // its default size for that scale.
                        var src = PresentationSource.FromVisual(this);
                        var scaleX = src.CompositionTarget.TransformToDevice.M11;
                        var scaleY = src.CompositionTarget.TransformToDevice.M22;

                        Size pluginSize = plugin.GetDefaultSize(scaleX, scaleY);

                        // Height of all plugs.
                        double y = (Children.Count - 1) * Plug.plugHeight;
                        // Every child except the last is counted as one plug height. The 12 added
                        // to the width matches the 12 pixels the layout code keeps beside the
                        // plugin. Example: three children and a plugin default of 100x50 give a
                        // width of 112 and a height of 2*plugHeight+50.
                        Size size = new Size(pluginSize.Width + 12.0, y + pluginSize.Height);

                        // Only resizable axes are written to the model, and the bindings set above
                        // then resize the control.
                        if (canResizeH)
                            model.Width = size.Width;
                        if (canResizeV)
                            model.Height = size.Height;
                    }
                }
            }

            base.OnVisualParentChanged(oldParent);
        }

        /// <summary>
        /// Bindings are cleared first so the removed control no longer follows or writes to the
        /// model's position.
        /// </summary>
        public void Close()
        {
            BindingOperations.ClearAllBindings(this);
            if (Parent != null)
            {
                (Parent as Canvas).Children.Remove(this);
            }
        }

        // Handle ViewModel-Gui message.
        private void model_DoModelEvent(object sender, EventArgs e)
        {
            // Events are ignored unless the parent is a DragCanvas. action_ is compared with
            // DocObToGuiEvent values cast to int, and any other value does nothing.
            DocObEventArgs ea = e as DocObEventArgs;
            var dc = Parent as DragCanvas;
            if (dc == null)
                return;

            switch (ea.action_)
            {
                case (int)DocObToGuiEvent.plugHighlightOn:
                    {
                        // The logical children are searched for the Plug whose PlugIdx_ equals the
                        // index in hint_. The first match is used, and no match does nothing.
                        var plugIdx = ea.hint_.ToInt32(); // Plug idx to highlight
                        foreach (var child in LogicalTreeHelper.GetChildren(this))
                        {
                            var plugUi = child as Plug;
                            if (plugUi != null)
                            {
                                if (plugUi.PlugIdx_ == plugIdx)
                                {
                                    dc.SetLinePlug1(plugUi);
                                    break;
                                }
                            }
                        }
                    }
                    break;

                // Same lookup as the highlight case, but the matched plug goes to the canvas's
                // SetLinePlug2.
                case (int)DocObToGuiEvent.plugDisplayAs2:
                    {
                        var plugIdx = ea.hint_.ToInt32(); // Plug idx to highlight
                        foreach (var child in LogicalTreeHelper.GetChildren(this))
                        {
                            var plugUi = child as Plug;
                            if (plugUi != null)
                            {
                                if (plugUi.PlugIdx_ == plugIdx)
                                {
                                    dc.SetLinePlug2(plugUi);
                                    break;
                                }
                            }
                        }
                    }
                    break;

                // Turning the highlight off calls emphasizeLines(false) on the matched plug only.
                // The canvas is not called.
                case (int)DocObToGuiEvent.plugHighlightOff:
                    {
                        var plugIdx = ea.hint_.ToInt32(); // Plug idx to highlight
                        foreach (var child in LogicalTreeHelper.GetChildren(this))
                        {
                            var plugUi = child as Plug;
                            if (plugUi != null)
                            {
                                if (plugUi.PlugIdx_ == plugIdx)
                                {
                                    plugUi.emphasizeLines(false);
                                    break;
                                }
                            }
                        }
                    }
                    break;

                // If obj_ is not a LineViewModel, the as-cast passes null to CompleteLine.
                case (int)DocObToGuiEvent.completeLine:
                    dc.CompleteLine(ea.obj_ as LineViewModel);
                    break;

                // Removing and re-adding puts the module last in the canvas's Children, so it
                // draws above siblings with the same ZIndex. moveToBack inserts at index 0, so the
                // module draws beneath them.
                case (int)DocObToGuiEvent.moveToTop:
                    dc.Children.Remove(this);
                    dc.Children.Add(this);
                    break;

                case (int)DocObToGuiEvent.moveToBack:
                    {
                        dc.Children.Remove(this);
                        dc.Children.Insert(0, this);
                        break;
                    }

                // The adorner is shown only if ShowAdorner's modifier-key check passes.
                case (int)DocObToGuiEvent.showAdorners:
                    {
                        ShowAdorner();
                        break;
                    }
            }
        }

        // Show name of module when loaded.
        public FrameworkElement floatingHeader_;

        /// <summary>
        /// Each Loaded creates a new header TextBlock. It goes in at index 0 of the parent Canvas
        /// with ZIndex 1, so it draws above modules at the default ZIndex 0. Because it is not
        /// hit-test visible, clicks pass through it to the module.
        /// </summary>
        private void Module_Loaded(object sender, RoutedEventArgs ev)
        {
            floatingHeader_ = new TextBlock() ;
            floatingHeader_.DataContext = this.DataContext;
            floatingHeader_.IsHitTestVisible = false;
            (Parent as Canvas).Children.Insert(0, floatingHeader_);
            Canvas.SetZIndex(floatingHeader_, 1); // Draw Header above modules

            var binding = new Binding("Name");
            binding.Source = DataContext;
            binding.Mode = BindingMode.OneWay;
            floatingHeader_.SetBinding(TextBlock.TextProperty, binding);

            // Unloaded lets go of the model; a module loaded again (its view shown again) takes
            // back the events and bindings that the constructor and OnVisualParentChanged gave it.
            var model = DataContext as CugViewModel;
            // The Canvas.Left binding acts as a marker. It is set by the constructor and cleared
            // by Unloaded, so this block runs only on a reload. The resizeability check repeats
            // the binding part of OnVisualParentChanged but seeds no default size. If there is no
            // last child, or it is not ILegacyGuiModule, both flags stay false.
            if (!BindingOperations.IsDataBound(this, Canvas.LeftProperty))
            {
                model.DoCloseEvent += new EventHandler(model_DoCloseEvent);
                model.DoDocObEvent += new EventHandler(model_DoModelEvent);
                SetBinding(Canvas.LeftProperty, new Binding("Left") { Source = model, Mode = BindingMode.TwoWay });
                SetBinding(Canvas.TopProperty, new Binding("Top") { Source = model, Mode = BindingMode.TwoWay });
                SetBinding(SelectedProperty, new Binding("Selected") { Source = model, Mode = BindingMode.OneWay });
                SetBinding(MutedProperty, new Binding("Muted") { Source = model, Mode = BindingMode.OneWay });
                bool canResizeH = false, canResizeV = false;
                (Children.Count > 0 ? Children[Children.Count - 1] as ILegacyGuiModule : null)?.CalcResizeability(ref canResizeH, ref canResizeV);
                if (canResizeH)
                    SetBinding(WidthProperty, new Binding("Width") { Source = model, Mode = BindingMode.TwoWay });
                if (canResizeV)
                    SetBinding(HeightProperty, new Binding("Height") { Source = model, Mode = BindingMode.TwoWay });
            }
        }

        /// <summary>
        /// The header is unbound and removed only while it still has a parent. Clearing this
        /// control's bindings also removes the Left binding that Module_Loaded checks for.
        /// </summary>
        private void Module_Unloaded(object sender, RoutedEventArgs e)
        {
            if (floatingHeader_.Parent != null)
            {
                BindingOperations.ClearAllBindings(floatingHeader_);
                (floatingHeader_.Parent as Canvas).Children.Remove(floatingHeader_);
            }

            (DataContext as CugViewModel).DoCloseEvent -= new EventHandler(model_DoCloseEvent);
            (DataContext as CugViewModel).DoDocObEvent -= new EventHandler(model_DoModelEvent);
            BindingOperations.ClearAllBindings(this);
        }

        /// <summary>
        /// A close request from the model removes the control from its canvas through Close.
        /// </summary>
        public void model_DoCloseEvent(object sender, EventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Each pass resets MinHeight, MaxHeight and MinWidth and rebuilds them from the current
        /// children. The width starts at 24, so a narrow stack still measures at least 26 after the
        /// 2px outline allowance.
        /// </summary>
        protected override Size MeasureOverride(Size availableSize)
        {
            double availableW = availableSize.Width;
            double availableH = availableSize.Height;

            Size measuredSize = new Size(24, 0);
            this.MinHeight = 0;
            this.MaxHeight = double.PositiveInfinity;
            this.MinWidth = 0;

            double maxHeight = 0;

            // Find Plugin control, it may or may not be last child.
            FrameworkElement plugin = null;
            // The last child is the plugin unless it is a Plug. In a module with only plugs,
            // plugin stays null.
            if (this.Children.Count > 0)
            {
                plugin = Children[Children.Count - 1] as FrameworkElement;
                if (plugin is Plug)
                    plugin = null;
            }

            // Width available to plugin if it exists.
            var availablePlugW = Math.Max(0, availableW - 2);

            // Calculate the desired size of Each child (in order) until no more size is available.
            var enumerator = LogicalTreeHelper.GetChildren(this);
            // Children are measured top to bottom. Each one reduces the height left for the rest,
            // heights are summed and the width is the widest child.
            foreach (var obj in enumerator)
            {
                FrameworkElement element = obj as FrameworkElement;

                double measuredW;
                if (element == plugin)
                {
                    // The plugin is measured 12px narrower than the space available, and 12 is
                    // added back. Example: availableW 200 gives 198, then 186 for the plugin. A
                    // desired width of 100 gives 112. A desired width of 180 would give 192, which
                    // exceeds 186, so the width is clamped to max(MinWidth, 186).
                    var plugAvailW = Math.Max(0, availablePlugW - 12);
                    double plugAvailH = availableH;

                    element.Measure(new Size(plugAvailW, plugAvailH));

                    measuredW = element.DesiredSize.Width + 12; // +12 so it would use 24 width if could.
                    if (plugAvailW < measuredW)
                        measuredW = Math.Max(element.MinWidth, plugAvailW);
                }
                else
                {
                    element.Measure(new Size(availableW, availableH));

                    measuredW = element.DesiredSize.Width;
                }
                measuredSize.Height += element.DesiredSize.Height;
                availableH -= element.DesiredSize.Height;

                // MinHeight sums the children's minimums and maxHeight sums their maximums, which
                // is infinite if any child is unbounded. MinWidth takes the widest minimum.
                MinHeight += element.MinHeight;
                maxHeight += element.MaxHeight;
                measuredSize.Width = Math.Max(measuredSize.Width, measuredW);
                MinWidth = Math.Max(MinWidth, element.MinWidth);
            }

            // Each module outline is clipped if width&height 0. So add extra width for outline.
            // There is already 24px width available for outline if their is a plugin.
            measuredSize.Width += 2;// 1px margin each side.
            MinWidth += 2;

            // Modules with only plugs snap to a multiple of 12 minus 1 and are fixed at that
            // width. Example: a measured 30 becomes 31, rounds up to 36 and ends at 35. A measured
            // 36 becomes 37, rounds up to 48 and ends at 47.
            if (plugin == null)
            {
                // Round up width to next 12 pixel boundary.
                int w = (int)measuredSize.Width + 1;
                w = 12 * ((w + 12 - 1) / 12);
                measuredSize.Width = w - 1;

                MinWidth = MaxWidth = measuredSize.Width;
            }
            else
            {
                // A plugin whose MinWidth equals its MaxWidth pins the module width. Otherwise the
                // width stays free for the Width binding.
                if (plugin.MinWidth == plugin.MaxWidth) // a fixed width module.
                {
                    MinWidth = MaxWidth = measuredSize.Width;
                }
            }

            MaxHeight = maxHeight;

            // Add Height for plug connection points.
            if (measuredSize.Height == 0)
            { // No plugs or controls.
                // A module with no measured height still gets one plug height, so it has a visible
                // body that can be connected, and its height is fixed at that.
                measuredSize.Height = Plug.plugHeight; // so we can connect to it.
                MinHeight = MaxHeight = measuredSize.Height;
            }

            return measuredSize;
        }

        /// <summary>
        /// Children are re-arranged only when the final size differs from the current actual size.
        /// Either way, DoOnMoved is queued at Loaded priority so it runs after this layout pass,
        /// when ActualWidth and the header's ActualWidth are current.
        /// </summary>
        protected override Size ArrangeOverride(Size finalSize)
        {
            if (ActualHeight != finalSize.Height || ActualWidth != finalSize.Width)
            {   // Size change so re-arrange child controls into available Width/Height

                double availableH = finalSize.Height;
                // Plugs and other non-plugin children are arranged 1px narrower than the final
                // width.
                double availableW = finalSize.Width - 1;

                // Find Plugin control, it may or may not be last child.
                UIElement plugin = null;
                if (this.Children.Count > 0)
                {
                    plugin = Children[Children.Count - 1];
                    if (plugin is Plug)
                        plugin = null;
                }

                // Starting position of new child element.
                double accumY = 0;

                var enumerator = LogicalTreeHelper.GetChildren(this);
                foreach (var obj in enumerator)
                {
                    FrameworkElement child = obj as FrameworkElement;

                    double measuredH;
                    Rect rect;
                    if (child == plugin)
                    {
                        // The plugin height is capped by the remaining height and its MaxHeight.
                        // It is re-measured in a box that starts at x 7 and is 14px narrower than
                        // the module, then centered in it. Example: width 150 gives a 136 box, and
                        // a desired width of 100 lands at x 25.
                        double h = Math.Min(availableH, child.MaxHeight);
                        double left = 7;
                        double availPlugW = finalSize.Width - 2 - 12;
                        child.Measure(new Size(availPlugW, h));
                        // Center/zoom. We need available size so wpf knows how to center, controls like Border would stretch fill everything otherwise.
                        double w = Math.Min(availPlugW, child.DesiredSize.Width);

                        rect = new Rect(left + (availPlugW - w) * 0.5, accumY, w, h);
                        measuredH = h;
                    }
                    else
                    {
                        // Non-plugin children keep their measured height and take the full
                        // arranged width.
                        measuredH = child.DesiredSize.Height;
                        rect = new Rect(0, accumY, availableW, measuredH);
                    }

                    child.Arrange(rect);

                    availableH -= measuredH;
                    accumY += measuredH;
                }

            }

            // Update floating header location.
            Dispatcher.BeginInvoke(DispatcherPriority.Loaded, new Action(DoOnMoved));

            return finalSize;
        }

        // Locate header & plugs onto module extents.
        private void DoOnMoved()
        {
            // # Header location
            // Position header above module, centered horizontally.
            double headerX = Canvas.GetLeft(this) + (ActualWidth - floatingHeader_.ActualWidth) * 0.5;
            // The header sits 18px above the module, centered on it. Example: a module at Left 100
            // and 120 wide with a 40-wide header puts the header at x 140.
            double headerY = Canvas.GetTop(this) - 18;

            Canvas.SetTop(floatingHeader_,  headerY);
            Canvas.SetLeft(floatingHeader_, headerX);

            // Input points sit 6px inside the left edge and output points 6px inside the right
            // edge. The first point is plugHeight-6 below the top. y advances one plugHeight per
            // logical child of any kind. A NaN canvas Left or Top stops plug placement, but only
            // after the header has been placed.
            double y = Canvas.GetTop(this) + (Plug.plugHeight - 6);
            double x = Canvas.GetLeft(this);
            double farEdgeX = x + ActualWidth - 6;
            x += 6;

            // if already sized then setting position doesnt change/send notification
            if (double.IsNaN(y) || double.IsNaN(x))
                return;

            // # Plugs location
            var enumerator = LogicalTreeHelper.GetChildren(this);
            foreach (var obj in enumerator)
            {
                FrameworkElement child = (obj as FrameworkElement);
                Plug plug = child as Plug;
                if (plug != null)
                {
                    Point conPoint;
                    if (plug.isInput)
                        conPoint = new Point(x, y); // Top Left
                    else
                    {
                        conPoint = new Point(farEdgeX, y); // Top Right
                    }
                    // The point is assigned only when it differs from the plug's current one.
                    if (conPoint != plug.ConnectionPoint)
                        plug.ConnectionPoint = conPoint;
                }

                y += Plug.plugHeight;
            }
        }

        /// <summary>
        /// Setting either wrapper gives a local value, which replaces the OneWay binding to the
        /// model.
        /// </summary>
        public bool Selected
        {
            get { return (bool)GetValue(SelectedProperty); }
            set { SetValue(SelectedProperty, value); }
        }

        public bool Muted
        {
            get { return (bool)GetValue(MutedProperty); }
            set { SetValue(MutedProperty, value); }
        }

        /// <summary>
        /// The model toggles its own state, and the OneWay Muted binding brings the change back to
        /// trigger the redraw. Marking the event handled stops it from routing further.
        /// </summary>
        public void ToggleMute(object sender, RoutedEventArgs e)
        {
            var model = DataContext as CugViewModel;
            model.ToggleMute();
            e.Handled = true;
        }

        /// <summary>
        /// Same pattern as ToggleMute, for the model's locked state.
        /// </summary>
        public void ToggleLocked(object sender, RoutedEventArgs e)
        {
            var model = DataContext as CugViewModel;
            model.ToggleLocked();
            e.Handled = true;
        }

        /// <summary>
        /// Acts only when neither Shift nor Control is held. A ResizingAdorner is added only when
        /// the module has no adorners yet.
        /// </summary>
        public void ShowAdorner()
        {
            if (((Keyboard.Modifiers & ModifierKeys.Shift) == 0) &&
                ((Keyboard.Modifiers & ModifierKeys.Control) == 0))
            {
                AdornerLayer layer = AdornerLayer.GetAdornerLayer(this);

                if (layer.GetAdorners(this) == null)
                {
                    layer.Add(new ResizingAdorner(this));
                    AddToolTips();
                }
            }
        }

        /* Handle Selected Property event */
        private static void OnSelectedPropertyChanged(DependencyObject obj,
            DependencyPropertyChangedEventArgs args)
        {
            // On deselection, the first adorner on the module, which is the one ShowAdorner adds,
            // is removed from its layer. Nothing happens on selection.
            Module m = (Module)obj;
            if (!m.Selected)
            {
                // remove adorner when it gets unselected
                AdornerLayer layer = AdornerLayer.GetAdornerLayer(m);
                Adorner[] adorners = layer.GetAdorners(m);
                if (adorners != null)
                {
                    var adorner = adorners[0];
                    layer.Remove(adorner);
                    m.RemoveToolTips();
                    
                }
            }
        }

        private void AddToolTips()
        {
        }

        private void RemoveToolTips()
        {
        }

        /// <summary>
        /// The outline is a single figure. It runs down the left side child by child, across the
        /// bottom, then back up the right side in reverse order to the top. Coordinates are offset
        /// by 0.5 so the 1px pen falls on pixel boundaries. Inputs bulge 7.998px out to the left,
        /// outputs bulge out to the right, and non-input plugs at the top or bottom get rounded 6px
        /// corners.
        /// </summary>
        protected override void OnRender(DrawingContext drawingContext)
        {
            double yOffset = -0.5;
            double accumH = yOffset;

            // w is the x of the right side: the render width minus a 6px margin and 1px, plus 0.5.
            // Example: a width of 119 gives w 112.5.
            double w = RenderSize.Width - 6 - 1 + 0.5;

            var figure = new PathFigure();
            var geometry = new PathGeometry();

            LinkedList<FrameworkElement> reverseContainers = new LinkedList<FrameworkElement>();


            UIElementCollection kids = this.Children;
            
            // A plugin that reports IsVisable as false is removed from Children here, before len
            // is read, so the outline leaves it out.
            if (kids.Count > 0)
            {
                var plugin = kids[kids.Count - 1] as ILegacyGuiModule;
                if (plugin != null)
                {
                    if (!plugin.IsVisable())
                    {
                        kids.RemoveAt(kids.Count - 1);
                    }
                }
            }
            double h = 0;

            int i = 0;
            int len = Children.Count;
            // This start point is replaced when the first child is a non-input plug, so the figure
            // begins after the rounded top-left corner.
            figure.StartPoint = new Point(6.5, accumH);
            bool fadeable = false;
            bool uiModConn = false;

            // Each child is pushed to the front of reverseContainers so the right-side pass runs
            // bottom to top. accumH comes from the child's arranged position. Zero-height
            // children, which are plugs not in the patch, draw nothing here but still advance i
            // and are still queued.
            foreach (var obj in kids)
            {
                var element = obj as FrameworkElement;
                // First or last?
                bool isFirst = i == 0;
                bool isLast = i == len - 1;
                reverseContainers.AddFirst(element);

                h = element.ActualHeight;
                accumH = (element.TranslatePoint(new Point(0, 0), this).Y) - 0.5;

                if (h == 0)
                {
                    i++; // plugs that are not in patch.
                    continue;
                }

                // One pixel is added to a non-plug last child so the outline covers its full
                // height.
                if (!(element is Plug) && isLast)
                { // Plugin container panel is taller than it should be, so we cut that off for connector design.
                    h += 1;
                }

                // uiModConn records any UI plug and fadeable records any other plug. Both together
                // select the gradient fill and fade overlay.
                if (element is Plug)
                {
                    if (((PlugViewModel)element.DataContext).isUiPlug())
                        uiModConn = true;
                    else
                        fadeable = true;
                }

                // Draw left side of the module.
                if (element is Plug && (element as Plug).isInput)
                {
                    // An input plug's left edge is a Bezier that bulges 7.998px left across the
                    // plug height and ends on the edge at the plug's bottom.
                    var bez = new BezierSegment(new Point(6.5 - 7.998, accumH),
                        new Point(6.5 - 7.998, accumH + h), new Point(6.5, accumH + h), true);
                    bez.IsSmoothJoin = true;
                    figure.Segments.Add(bez);
                }
                else if (element is Plug && (isLast || isFirst))
                {
                    // A first non-input plug adds a rounded top-left corner starting at x 12.5. A
                    // last one adds the rounded bottom-left corner. A plug that is neither draws
                    // straight lines.
                    if (isFirst)
                    {
                        figure.StartPoint = new Point(6.5 + 6, yOffset);
                        var bez = new BezierSegment(new Point(6.5 + 2.689296, yOffset),
                            new Point(6.5, yOffset + 6 - (6 - 2.689296)), new Point(6.5, yOffset + 6), true);
                        figure.Segments.Add(bez);
                    }
                    else
                    {
                        figure.Segments.Add(new LineSegment(new Point(6.5, accumH + 6), true));
                    }

                    if (isLast)
                    {
                        BezierSegment bez = new BezierSegment(new Point(6.5, accumH + 6 + (6 - 2.689296)),
                            new Point(6.5 + 2.689296, accumH + h), new Point(6.5 + 6, accumH + h), true);
                        figure.Segments.Add(bez);
                    }
                    else
                    {
                        figure.Segments.Add(new LineSegment(new Point(6.5, accumH + h), true));
                    }
                }
                else
                {
                    figure.Segments.Add(new LineSegment(new Point(6.5, accumH + h), true));
                }

                i++;

            }

            // With no children, the outline is a one-plug-high body: a left bulge, a bottom line,
            // a right bulge and a top line back to the start.
            if (reverseContainers.Count == 0)
            { // No plugs or controls.
                h = Plug.plugHeight;
                double x = 6.5 + 6;
                figure.StartPoint = new Point(x, yOffset);
                BezierSegment bez = new BezierSegment(new Point(x - 7.998, yOffset),
                    new Point(x - 7.998, yOffset + h), new Point(x, yOffset + h), true);
                figure.Segments.Add(bez);

                double innerx = w - 6;
                figure.Segments.Add(new LineSegment(new Point(innerx - 0, accumH + h), true));
                accumH = yOffset;
                bez = new BezierSegment(new Point(innerx + 7.998, accumH + h),
                    new Point(innerx + 7.998, accumH), new Point(innerx, accumH), true);
                bez.IsSmoothJoin = true;
                figure.Segments.Add(bez);
                figure.Segments.Add(new LineSegment(new Point(6.5 + 6, yOffset), true));
            }
            else
            {
                // The first entry is the bottom child. The bottom edge stops 6px short of w when
                // that child is an input plug, leaving room for the rounded bottom-right corner
                // drawn next.
                var first = reverseContainers.First.Value;

                if (first is Plug && (first as Plug).isInput)
                {
                    figure.Segments.Add(new LineSegment(new Point(w - 6, accumH + h), true));
                }
                else
                {
                    figure.Segments.Add(new LineSegment(new Point(w, accumH + h), true));
                }
            }


            // Draw plugs & plugin container right to left.
            i--;
            // i is decremented so it indexes the last child, then counts down as the right side is
            // drawn upward. Outputs bulge 7.998px out to the right, input plugs at the top or
            // bottom get rounded corners, and everything else is a straight line up to the child's
            // top.
            foreach (FrameworkElement e in reverseContainers)
            {
                bool first = i == 0;
                bool last = i == len - 1;

                h = e.ActualHeight;

                accumH = ((e.TranslatePoint(new Point(0, 0), this).Y) - 0.5);

                if (e is Plug)
                {
                    if ((e as Plug).isInput == false)
                    {
                        var bez = new BezierSegment(new Point(w + 7.998, accumH + h),
                            new Point(w + 7.998, accumH), new Point(w, accumH), true);
                        bez.IsSmoothJoin = true;
                        figure.Segments.Add(bez);
                    }
                    else if (last || first)
                    {
                        if (last)
                        {
                            var bez = new BezierSegment(new Point(w - 6 + (6 - 2.689296), accumH + h),
                                new Point(w, accumH + 6 + (6 - 2.689296)), new Point(w, accumH + 6), true);
                            figure.Segments.Add(bez);
                        }
                        else if (first)
                        {
                            figure.Segments.Add(new LineSegment(new Point(w, accumH + 6), true));
                        }

                        if (first )
                        {
                            var bez = new BezierSegment(new Point(w, yOffset + 6 - (6 - 2.689296)),
                                new Point(w - 6 + (6 - 2.689296), yOffset),
                                new Point(w - 6, yOffset), true);
                            figure.Segments.Add(bez);
                        }
                        else
                        {
                            figure.Segments.Add(new LineSegment(new Point(w, accumH), true));
                        }
                    }
                    else
                    {
                        figure.Segments.Add(new LineSegment(new Point(w, accumH), true));
                    }
                }
                else
                {
                    figure.Segments.Add(new LineSegment(new Point(w, accumH), true));
                }

                i--;
            }

            // The closing line meets the start point: x 12.5 when the first child is an output
            // plug, otherwise x 6.5.
            if (reverseContainers.Count > 0)
            {
                // Top Left of First GUI Plugin.
                var firstChild = this.Children[0];
                if (firstChild is Plug && (firstChild as Plug).isInput == false)
                {
                    figure.Segments.Add(new LineSegment(new Point(6.5 + 6, yOffset), true));
                }
                else
                {
                    figure.Segments.Add(new LineSegment(new Point(6.5, yOffset), true));
                }
            }

            geometry.Figures.Add(figure);
            // The geometry is frozen before it is drawn three times: shadow, body and overlay.
            geometry.Freeze();

            // The shadow is the same geometry shifted by (3,3) with no pen. It is drawn first so
            // the body covers it.
            drawingContext.PushTransform(new TranslateTransform(3, 3));
            drawingContext.DrawGeometry((Brush)FindResource("ModuleShadowBrush"), null, geometry);
            drawingContext.Pop();

            Brush fillBrush = this.Background;

            // Fill precedence: Muted uses gray, mixed UI and non-UI plugs use a vertical gradient,
            // only UI plugs use guiModuleFillBrush, and otherwise moduleFillBrush is used.
            if (Muted)
            {
                fillBrush = Brushes.Gray;
            }
            else if (fadeable && uiModConn)
            {
                Color plugColor = (Color)FindResource("moduleColor");
                Color uiPlugColor = (Color)FindResource("guiModuleColor");

                // The gradient runs top to bottom across RenderSize.Height. The first plug sets
                // the color at 0, and each change of plug kind adds two stops 0.01 either side of
                // that plug's top. Example: with height 100, a UI plug first and a normal plug
                // whose top is at y 20, the stops are UI at 0, UI at 0.185 and normal at 0.205.
                LinearGradientBrush gradBrush = new LinearGradientBrush();
                double lastStop = 0; // can only go forward in stop & 0-1.
                gradBrush.StartPoint = new Point(0, 0);
                gradBrush.EndPoint = new Point(0, 1);
                Color stopColor = Colors.White;

                Color last = stopColor;
                foreach (var obj in kids)
                {
                    var element = obj as FrameworkElement;
                    accumH = (element.TranslatePoint(new Point(0, 0), this).Y) - 0.5;
                    if (element is Plug)
                    {
                        if (((PlugViewModel)element.DataContext).isUiPlug())
                            stopColor = uiPlugColor;
                        else
                            stopColor = plugColor;

                        if (gradBrush.GradientStops.Count == 0)
                        { // Starter
                            gradBrush.GradientStops.Add(new GradientStop(stopColor, 0));
                            last = stopColor;                            
                        }

                        lastStop = (accumH)/RenderSize.Height;
                        if (last != stopColor)
                        {
                            gradBrush.GradientStops.Add(new GradientStop(last, lastStop - 0.01));
                            gradBrush.GradientStops.Add(new GradientStop(stopColor, lastStop + 0.01));
                            last = stopColor;
                        }
                    }
                }
                fillBrush = gradBrush;
            }
            else if (uiModConn)
            {
                fillBrush = (Brush)FindResource("guiModuleFillBrush");
            }
            else
            {
                fillBrush = (Brush)FindResource("moduleFillBrush");
            }

            Brush fadeOverlay = null;
            Pen outlinePen;
            // A selected module gets the highlighted pen and the selected overlay. Otherwise it
            // gets the normal pen, plus the fade overlay only for mixed modules.
            if (Selected)
            {
                outlinePen = (Pen)FindResource("moduleOutlinePenHighlighed");
                fadeOverlay = (Brush)FindResource("ModuleSelectedBrush");
            }
            else
            {
                outlinePen = (Pen)FindResource("moduleOutlinePen");
                if (fadeable && uiModConn)
                {
                    fadeOverlay = (Brush)FindResource("ModuleFadeOverlayBrush");
                }
            }

            // The fill and outline are drawn in one call. The optional overlay then covers the
            // same geometry with no pen.
            drawingContext.DrawGeometry(fillBrush, outlinePen, geometry);

            if (fadeOverlay != null)
            {
                drawingContext.DrawGeometry(fadeOverlay, null, geometry);
            }
        }
    }
}
