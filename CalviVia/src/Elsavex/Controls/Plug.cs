/*
 * A WPF element that draws one connection socket of a module: a coloured circle near the left edge
 * for inputs or the right edge for outputs, with its label beside it. Its Text is bound one-way to
 * the view model's Name, and a text change after the first layout queues a resize of the parent
 * Module. Mouse movement near the hole sets Emphasize, which changes the drawn circle's radius.
 * Connectors registered through AddConnector are kept in a list so emphasizeLines can highlight
 * them all together.
 */
using SynthEditCli;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;

namespace Elsavex.Controls
{
    public class Plug : FrameworkElement, Plug_base
    {
        public const Double plugHeight = 12.0;
        private const Double fontSize = 10.0;
        /// <summary>
        /// Static, so one value is shared by every Plug instance.
        /// </summary>
        public static Plug_base DraggingLineFromPlug_ = null;
        private static Typeface PlugTypeface = new Typeface("Segoe UI");
        public static readonly DependencyProperty TextProperty;
        public static readonly DependencyProperty EmphasizeProperty;
        public static readonly DependencyProperty ConnectionPointProperty;
        public bool isInput;
        public List<Connector> connections;
        public int UgId_;
        public int PlugIdx_;

        static Plug()
        {
            // Text changes both trigger a re-render and call OnTextChangedStatic, which may resize
            // the parent module.
            var metadata = new FrameworkPropertyMetadata(String.Empty, OnTextChangedStatic);
            metadata.AffectsRender = true;
            TextProperty = DependencyProperty.Register("Text", typeof(string), typeof(Plug), metadata);

            // Emphasize defaults to 0, which gives OnRender its normal circle radius of 3.
            var defaultData = new FrameworkPropertyMetadata(0.0);
            defaultData.AffectsRender = true;
            EmphasizeProperty = DependencyProperty.Register("Emphasize", typeof(double),
                typeof(Plug), defaultData);

            ConnectionPointProperty = DependencyProperty.Register("ConnectionPoint", typeof(Point), typeof(Plug),
            new FrameworkPropertyMetadata(
                    new Point(0.0, 0.0)));
        }

        public Plug(PlugViewModel pvm, int UgId, int PlugIdx)
        {
            this.UgId_ = UgId;
            this.PlugIdx_ = PlugIdx;
            this.connections = new List<Connector>();
            DataContext = pvm;
            // The binding's Source is the view model object itself, not a path through
            // DataContext, so it stays on pvm even if DataContext is later replaced.
            var bind = new Binding("Name") { Source = this.DataContext, Mode = BindingMode.OneWay };
            this.SetBinding(TextProperty, bind);
            this.isInput = pvm.isInput();
            this.ToolTip = pvm.ToolTip;
        }

        public void ResizeModule()
        {
            // Only acts when the direct visual parent is a Module; under any other parent the call
            // does nothing.
            Module module = VisualTreeHelper.GetParent(this) as Module;
            if (module != null)
            {
                // Clearing the width limits lets the module shrink or grow to fit the plug's new
                // text width on the next measure.
                module.MinWidth = 0;
                module.MaxWidth = Double.PositiveInfinity;
                this.InvalidateMeasure();
                module.InvalidateMeasure();
            }
        }

        public void OnTextChanged()
        {
            // A width of 0 means the plug has not been laid out yet, and its first measure will
            // size it anyway. Otherwise the resize is queued at Loaded priority instead of running
            // inside the property-change callback.
            if (ActualWidth != 0)
            {
                this.Dispatcher.BeginInvoke(DispatcherPriority.Loaded, new Action(
                        () => ResizeModule()
                ));
            }
        }

        public static void OnTextChangedStatic(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            (sender as Plug).OnTextChanged();
        }

        public Point ConnectionPoint
        {
            get
            {
                return (Point)GetValue(ConnectionPointProperty);
            }
            set { SetValue(ConnectionPointProperty, value); }
        }

        public string Text
        {
            get { return (string)GetValue(TextProperty); }
        }

        public double Emphasized
        {
            get { return (double)GetValue(EmphasizeProperty); }
            set { SetValue(EmphasizeProperty, value); }
        }

        protected override Size MeasureOverride(Size availableSize)
        {
            // The same typeface and size as OnRender, so the measured width fits the drawn label;
            // for example, text 40 wide gives a 58 by 12 plug.
            var txt = new FormattedText(Text, System.Globalization.CultureInfo.CurrentCulture, this.FlowDirection, PlugTypeface, fontSize, Brushes.Black);
            return new Size(txt.Width + 18, plugHeight);
        }

        public bool MouseNearHole(Point p)
        {
            // The constant fontSize (10) is used here as a distance: an input's hole zone is X <
            // 10, and an output 80 wide has its zone at X > 70.
            if (isInput)
            {
                return p.X < fontSize;
            }
            else
            {
                return p.X > (this.ActualWidth - fontSize);
            }
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            // While any element holds mouse capture, the highlight is left unchanged.
            if (Mouse.Captured == null)
            {
                var pos = e.GetPosition(this);
                if (MouseNearHole(pos))  
                {
                    // Show highlight
                    if( ((PlugViewModel)DataContext).canAcceptConnection() )
                        this.Emphasized = 1f;
                    else
                        this.Emphasized = -1f;
                }
                else
                {
                    this.Emphasized = 0;
                }
            }
            base.OnMouseMove(e);
        }

        protected override void OnMouseLeave(MouseEventArgs e)
        {
            if (Mouse.Captured == null)
                this.Emphasized = 0;

            base.OnMouseLeave(e);
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            double x;
            if (isInput)
                x = 6.5;
            else
                x = this.RenderSize.Width - 6 + 0.5;

            // A transparent rectangle around the hole makes that area hit-testable; with height 12
            // it is 16.8 wide and centred on x.
            drawingContext.DrawRectangle(Brushes.Transparent, null, new Rect(x - this.RenderSize.Height * 0.7, 0, this.RenderSize.Height * 1.4, this.RenderSize.Height));

            PlugViewModel pvm = (PlugViewModel)DataContext;

            int datatype_ = pvm.Datatype();
            // Spare plugs are always coloured as DR_ENUM_U, whatever their real datatype.
            if (pvm.isSpare())
                datatype_ = (int)E_DATATYPE.DR_ENUM_U;

            // Radius is 4 when the hovered plug can accept a connection, 2 when it cannot and 3
            // otherwise.
            var circleRad = 3.0 + (double)GetValue(EmphasizeProperty);
            var y = this.RenderSize.Height * 0.5 - 0.5;
            Brush textColor;
            if (pvm.isUiPlug())
            {
                textColor = Brushes.DarkBlue;
            }
            else
            {
                textColor = Brushes.Black;
            }
            drawingContext.DrawEllipse(LineBrushConverter.plugColors[datatype_], (Pen)FindResource("moduleOutlinePen"), new Point(x, y), circleRad, circleRad);
            var txt = new FormattedText(Text, System.Globalization.CultureInfo.CurrentCulture, this.FlowDirection, PlugTypeface, fontSize, textColor);
            Point p;
            // An input's label starts 11 units from the left edge; an output's label is
            // right-aligned so it ends 5 units before the hole centre at Width - 6.
            if (isInput)
                p = new Point(11, -2);
            else
                p = new Point(this.RenderSize.Width - 6 - 5 - txt.Width, -2);

            drawingContext.DrawText(txt, p);            
        }

        public bool isUiPlug()
        {
            return ((PlugViewModel)DataContext).isUiPlug();
        }

        public void AddConnector(Connector c)
        {
            connections.Add(c);
        }

        public bool canAcceptConnection()
        {
            return ((PlugViewModel)DataContext).canAcceptConnection();
        }

        public int ModuleId 
        {
            get
            {
                return this.UgId_;
            }
        }

        /// <summary>
        /// Marks every registered connector as emphasized; passing true also asks the view model to
        /// highlight its outside lines.
        /// </summary>
        public void emphasizeLines(bool andOutsideLines = false)
        {
            foreach (var con in connections)
            {
                con.Emphasized = true;
            }

            if (andOutsideLines)
            {
                (this.DataContext as PlugViewModel).highlightOutsideLines();
            }
        }
    }
}
