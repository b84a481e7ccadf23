using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Collections.Generic;
using System.Windows.Controls.Primitives;
using System.Windows.Data;

namespace CalviVia {
    /// <summary>
    /// Adorner with resize handles and a row of small icons below the element. Delete is always
    /// shown. Mute is added for modules, and lock for container modules.
    /// </summary>
    public class ResizingAdorner : Adorner {
        private Ellipse bottomRight;
        private Ellipse centerRight;
        private Ellipse DragHandle;
        private Point origCursorLocation;
        private Size sizeAtPress;

        private const double CornerRadius = 6;
        private const double StrokeThickness = 3;

        private VisualCollection visualChildren;

        public ResizingAdorner(FrameworkElement adornedElement)
            : base(adornedElement) {
            visualChildren = new VisualCollection(this);
            littleIcons = new List<UIElement>();

            // The adorned element's DataContext must be a CugViewModel, because the Click and
            // binding setup below dereferences it.
            CugViewModel m = adornedElement.DataContext as CugViewModel;

            AdornerIcon c = new AdornerIcon((Geometry)FindResource("IconDelete"));
            this.littleIcons.Add(c);
            c.Click += m.DoDelete;

            if (adornedElement is Elsavex.Controls.Module) {
                // We only want mute and locked for modules

                c = new AdornerIcon((Geometry)FindResource("IconMute"));
                this.littleIcons.Add(c);
                c.Click += (adornedElement as Elsavex.Controls.Module).ToggleMute;
                var binding = new System.Windows.Data.Binding("Muted") {
                    Source = m
                };
                c.SetBinding(AdornerIcon.SwitchedOnProperty, binding);

                if (m.isContainer()) {
                    c = new AdornerIcon((Geometry)FindResource("IconLock"));
                    this.littleIcons.Add(c);
                    c.Click += (adornedElement as Elsavex.Controls.Module).ToggleLocked;
                    binding = new System.Windows.Data.Binding("Locked") {
                        Source = m
                    };
                    c.SetBinding(AdornerIcon.SwitchedOnProperty, binding);
                }
            }

            // Icons must be visual children to be rendered and arranged through GetVisualChild.
            foreach (var icon in littleIcons) {
                visualChildren.Add(icon);
            }


            if (adornedElement.IsLoaded) {
                // The element has already finished loading, so we're good to go.
                BuildHandles();
            }
            else {
                // Still need to wait for the element to finish loading.
                adornedElement.Loaded += AdornedElementOnLoaded;
            }
        }


        private void AdornedElementOnLoaded(object sender, RoutedEventArgs args) {
            BuildHandles();
        }

        private double clientWidth;
        private double clientHeight;

        /// <summary>
        /// A diagonal corner handle is built only when both width and height can vary. A right
        /// handle is built when only width can vary. No handle is built when width is fixed.
        /// clientWidth/clientHeight hold the element's explicit size for drags to add to.
        /// </summary>
        private void BuildHandles() {
            var fe = AdornedElement as FrameworkElement;
            clientWidth = fe.Width;
            clientHeight = fe.Height;

            if (fe.MinWidth != fe.MaxWidth) {
                if (fe.MinHeight != fe.MaxHeight) {
                    // two way
                    BuildAdornerCorner(ref this.bottomRight, Cursors.SizeNWSE);

                }
                else {
                    BuildAdornerCorner(ref this.centerRight, Cursors.SizeWE);
                }
            }
            MinHeight = fe.MinHeight;
        }

        /// <summary>
        /// Both handles share this handler, and e.Source tells which one was grabbed. Capture keeps
        /// move and up events coming after the pointer leaves the small ellipse. Handled stops the
        /// press from reaching the element underneath.
        /// </summary>
        private void handle_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e) {
            DragHandle = (e.Source as Ellipse);
            DragHandle.CaptureMouse();
            origCursorLocation = e.GetPosition(this);
            sizeAtPress = new Size(clientWidth, clientHeight);
            e.Handled = true;
        }

        protected override void OnPreviewMouseMove(MouseEventArgs e) {
            base.OnPreviewMouseMove(e);

            if (DragHandle == null)
                return;

            Point cursorLocation = e.GetPosition(this);
            double xchange = cursorLocation.X - origCursorLocation.X;
            double ychange = cursorLocation.Y - origCursorLocation.Y;

            // The anchor is reset on every move so each change is incremental. Moving from x=10 to
            // 13 and then to 15 adds +3 and then +2.
            origCursorLocation = cursorLocation;

            FrameworkElement fe = AdornedElement as FrameworkElement;

            double newWidth = clientWidth + xchange;
            newWidth = Math.Max(newWidth, fe.MinWidth);
            fe.Width = clientWidth = newWidth;


            // Width changes for either handle, but height only changes for the corner handle.
            if (DragHandle == bottomRight) {
                double newHeight = clientHeight + ychange;
                newHeight = Math.Max(newHeight, fe.MinHeight);
                fe.Height = clientHeight = newHeight;
            }
        }

        /// <summary>
        /// Any button-up ends an active drag, which the model records as one resize when the size
        /// changed. The event is marked handled only when a drag was in progress.
        /// </summary>
        protected override void OnPreviewMouseUp(MouseButtonEventArgs e) {
            base.OnPreviewMouseUp(e);

            if (DragHandle == null)
                return;
            DragHandle.ReleaseMouseCapture();
            DragHandle = null;
            if (!sizeAtPress.Equals(new Size(clientWidth, clientHeight)))
                ((AdornedElement as FrameworkElement).DataContext as CugViewModel).ResizeEnded();
            e.Handled = true;
        }

        void HandleCenterRight(object sender, DragDeltaEventArgs args) {
            FrameworkElement fe = AdornedElement as FrameworkElement;
            Thumb hitThumb = sender as Thumb;

            if (fe == null || hitThumb == null)
                return;

            // Ensure that the Width and Height are properly initialized after the resize.
            EnforceSize(fe);

            // Change the size by the amount the user drags the mouse, as long as it's larger 
            // than the width or height of an adorner, respectively.
            double w = Math.Max(fe.Width + args.HorizontalChange, fe.MinWidth);
            w = Math.Min(w, fe.MaxWidth);
            fe.Width = w;
        }

        void HandleBottomLeft(object sender, DragDeltaEventArgs args) {
            FrameworkElement fe = AdornedElement as FrameworkElement;
            Thumb hitThumb = sender as Thumb;

            if (fe == null || hitThumb == null)
                return;

            // Ensure that the Width and Height are properly initialized after the resize.
            EnforceSize(fe);

            // Change the size by the amount the user drags the mouse, as long as it's larger 
            // than the width or height of an adorner, respectively.
            fe.Width = Math.Max(fe.Width - args.HorizontalChange, hitThumb.DesiredSize.Width);
            fe.Height = Math.Max(args.VerticalChange + fe.Height, hitThumb.DesiredSize.Height);
        }

        void HandleTopRight(object sender, DragDeltaEventArgs args) {
            FrameworkElement fe = AdornedElement as FrameworkElement;
            Thumb hitThumb = sender as Thumb;

            if (fe == null || hitThumb == null)
                return;

            // Ensure that the Width and Height are properly initialized after the resize.
            EnforceSize(fe);

            // Change the size by the amount the user drags the mouse, as long as it's larger 
            // than the width or height of an adorner, respectively.
            fe.Width = Math.Max(fe.Width + args.HorizontalChange, hitThumb.DesiredSize.Width);
            fe.Height = Math.Max(fe.Height - args.VerticalChange, hitThumb.DesiredSize.Height);
        }

        void HandleTopLeft(object sender, DragDeltaEventArgs args) {
            FrameworkElement fe = AdornedElement as FrameworkElement;
            Thumb hitThumb = sender as Thumb;

            if (fe == null || hitThumb == null)
                return;

            // Ensure that the Width and Height are properly initialized after the resize.
            EnforceSize(fe);

            // Change the size by the amount the user drags the mouse, as long as it's larger 
            // than the width or height of an adorner, respectively.
            fe.Width = Math.Max(fe.Width - args.HorizontalChange, hitThumb.DesiredSize.Width);
            fe.Height = Math.Max(fe.Height - args.VerticalChange, hitThumb.DesiredSize.Height);
        }

        private List<UIElement> littleIcons;

        // Override the VisualChildrenCount and GetVisualChild properties to interface with 
        // the adorner's visual collection.
        protected override int VisualChildrenCount { get { return visualChildren.Count; } }
        protected override Visual GetVisualChild(int index) { return visualChildren[index]; }

        /// <summary>
        /// The extra 15 units of height make room below the element for the 12-high icon row.
        /// </summary>
        protected override Size MeasureOverride(Size constraint) {
            Size ret = base.MeasureOverride(constraint);
            return new Size(ret.Width, ret.Height + 15);
        }

        protected override Size ArrangeOverride(Size finalSize) {
            // Enforce that the custor resizer thumbs are always in the correct location.
            double clientWidth = finalSize.Width;
            double clientHeight = finalSize.Height;

            // With default alignment, the 18-wide ellipse is centred in a slot starting at width/2
            // + 11. For width 100 the slot spans 61..161, which puts the handle's centre at 111,
            // 11 units past the right edge.
            double xcoord = clientWidth / 2 + CornerRadius + 5;
            if (centerRight != null) {
                double ycoord = 0;
                centerRight.Arrange(new Rect(xcoord, ycoord, clientWidth, clientHeight));
            }
            if (bottomRight != null) {
                double ycoord = clientHeight / 2 + CornerRadius + 5;
                // 0.7071 is cos 45°. It pulls the corner handle back one radius along the diagonal
                // towards the element's corner.
                xcoord -= CornerRadius * 0.7071;
                ycoord -= CornerRadius * 0.7071;

                bottomRight.Arrange(new Rect(xcoord, ycoord, clientWidth, clientHeight));
            }

            xcoord = 0;
            // Icons run left to right 14 units apart (12 wide plus a 2 gap), with their bottoms
            // aligned to the arranged height, inside the added strip.
            foreach (var li in littleIcons) {
                double ycoord = clientHeight - li.DesiredSize.Height;
                li.Arrange(new Rect(xcoord, ycoord, li.DesiredSize.Width, li.DesiredSize.Height));
                clientWidth = Math.Max(clientWidth, xcoord + li.DesiredSize.Width);
                clientHeight = Math.Max(clientHeight, ycoord + li.DesiredSize.Height);
                xcoord += 14;
            }

            return finalSize;
        }

        /// <summary>
        /// Builds a handle only once. The ref parameter lets it fill either field, and calling it
        /// again for an existing handle does nothing.
        /// </summary>
        void BuildAdornerCorner(ref Ellipse cornerThumb, Cursor customizedCursor) {
            if (cornerThumb != null)
                return;

            cornerThumb = new System.Windows.Shapes.Ellipse();
            cornerThumb.Stroke = new SolidColorBrush(System.Windows.Media.Colors.Orange);

            var stripeBrush = new LinearGradientBrush();
            // Absolute mapping repeating every 1.5 units gives fine diagonal stripes, about half
            // orange and half transparent.
            stripeBrush.MappingMode = BrushMappingMode.Absolute;
            stripeBrush.SpreadMethod = GradientSpreadMethod.Repeat;
            stripeBrush.StartPoint = new Point(0, 0);
            stripeBrush.EndPoint = new Point(1.5, 1.5);
            stripeBrush.GradientStops.Add(new GradientStop(Colors.Orange, 0));
            stripeBrush.GradientStops.Add(new GradientStop(Colors.Orange, 0.526));
            stripeBrush.GradientStops.Add(new GradientStop(Colors.Transparent, 0.544));
            stripeBrush.GradientStops.Add(new GradientStop(Colors.Transparent, 1));

            cornerThumb.Fill = stripeBrush;
            cornerThumb.StrokeThickness = StrokeThickness;

            // Diameter is 3 × 6 = 18.
            cornerThumb.Width = cornerThumb.Height = CornerRadius * 3;
            cornerThumb.Cursor = customizedCursor;

            this.visualChildren.Add(cornerThumb);

            // Add handlers for resizing.
            cornerThumb.PreviewMouseLeftButtonDown += handle_PreviewMouseLeftButtonDown;
        }

        /// <summary>
        /// A NaN Width/Height means auto size, so the desired size is substituted to keep later
        /// arithmetic from producing NaN. Double.Equals matches NaN where == would not.
        /// </summary>
        private void EnforceSize(FrameworkElement adornedElement) {
            if (adornedElement.Width.Equals(Double.NaN)) {
                adornedElement.Width = adornedElement.DesiredSize.Width;
            }

            if (adornedElement.Height.Equals(Double.NaN)) {
                adornedElement.Height = adornedElement.DesiredSize.Height;
            }
        }
    }
}
