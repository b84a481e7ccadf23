using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using CalviVia;

namespace Elsavex.Controls
{
    /// <summary>
    /// The canvas of one structure view. It selects, drags and connects what the engine puts on it
    /// and draws the engine's lines; every change goes through the container's model.
    /// </summary>
    public class DragCanvas : Canvas
    {
        public static bool SnapEnabled = true;
        public static UIElement ElementBeingDragged = null;
        const double gridSize = 12;

        readonly ContainerViewModel container;
        readonly IntPtr frameHandle;
        readonly ApplicationViewModel app;
        Plug_base linePlug1, linePlug2, emphasizedPlug;
        Point dragStart, dragOrigin, dragAt;
        bool dragMoved;
        Line rubberLine;
        Connector selectedConnector;

        public DragCanvas(ContainerViewModel svm, IntPtr frameHandle, ApplicationViewModel app)
        {
            container = svm;
            this.frameHandle = frameHandle;
            this.app = app;
            DataContext = svm;
            Focusable = true;
            Background = Brushes.White;
        }

        public void ActivateFrameWindow()
        {
            if (app != null)
                app.ActivateFrameWindow(frameHandle);
        }

        public void OnFrameScrolled(System.Windows.Forms.ScrollEventArgs e)
        {
            var offset = RenderTransform as TranslateTransform ?? new TranslateTransform();
            if (e.ScrollOrientation == System.Windows.Forms.ScrollOrientation.HorizontalScroll)
                offset.X = -e.NewValue;
            else
                offset.Y = -e.NewValue;
            RenderTransform = offset;
        }

        static double Snap(double v)
        {
            return Math.Round(v / gridSize) * gridSize;
        }

        /// <summary>
        /// The child of this canvas that holds the element, or null.
        /// </summary>
        UIElement ChildOf(object element)
        {
            var d = element as DependencyObject;
            while (d != null && !(d is Visual))
                d = LogicalTreeHelper.GetParent(d);
            while (d != null && VisualTreeHelper.GetParent(d) != this)
                d = VisualTreeHelper.GetParent(d);
            return d as UIElement;
        }

        static int PlugIndex(Plug_base p)
        {
            return p is Plug plug ? plug.PlugIdx_ : 0;
        }

        Plug_base PlugOf(object element)
        {
            return element as Plug ?? (Plug_base)(ChildOf(element) as NodeControl);
        }

        #region Line protocol
        public void SetLinePlug1(Plug_base p)
        {
            linePlug1 = p;
        }

        public void SetLinePlug2(Plug_base p)
        {
            linePlug2 = p;
        }

        /// <summary>
        /// Draws the line between the two plugs given before.
        /// </summary>
        public void CompleteLine(LineViewModel line)
        {
            if (linePlug1 == null || linePlug2 == null)
                return;
            var c = new Connector(line, linePlug1, linePlug2);
            Children.Add(c);
            linePlug1.AddConnector(c);
            linePlug2.AddConnector(c);
            linePlug1 = linePlug2 = null;
        }
        #endregion

        #region Mouse
        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);
            Focus();
            ActivateFrameWindow();
            e.Handled = true;

            var plug = PlugOf(e.OriginalSource);
            if (plug != null && plug.MouseNearHole(e.GetPosition((IInputElement)plug)))
            {
                // Drag a line from the plug's hole.
                Plug.DraggingLineFromPlug_ = plug;
                Point start = Connector.EndPoint(plug);
                rubberLine = new Line { X1 = start.X, Y1 = start.Y, X2 = start.X, Y2 = start.Y, Stroke = Brushes.Gray, StrokeDashArray = { 2, 2 }, IsHitTestVisible = false };
                Children.Add(rubberLine);
                CaptureMouse();
                return;
            }

            var child = ChildOf(e.OriginalSource);
            if (child != selectedConnector)
                RemoveConnectorAdorner();
            if (child is Connector connector)
            {
                selectedConnector = connector;
                if (AdornerLayer.GetAdornerLayer(connector).GetAdorners(connector) == null)
                    AdornerLayer.GetAdornerLayer(connector).Add(new ConnectorAdorner(connector));
                return;
            }

            var model = (child as FrameworkElement)?.DataContext as CugViewModel;
            if (model == null)
            {
                container.ClearSelection();
                return;
            }
            if (e.ClickCount == 2 && model.isContainer())
            {
                model.OpenView();
                return;
            }

            bool extend = (Keyboard.Modifiers & (ModifierKeys.Shift | ModifierKeys.Control)) != 0;
            if (extend || !model.Selected)
                model.Select(extend);
            if (model.Selected && Movable().Any())
            {
                ElementBeingDragged = child;
                dragStart = e.GetPosition(this);
                dragAt = dragOrigin = new Point(model.Left, model.Top);
                dragMoved = false;
                CaptureMouse();
            }
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            Point pos = e.GetPosition(this);
            if (rubberLine != null)
            {
                rubberLine.X2 = pos.X;
                rubberLine.Y2 = pos.Y;
                return;
            }

            var dragged = ElementBeingDragged as FrameworkElement;
            if (dragged == null || dragged.Parent != this)
            {
                EmphasizeLinesOf(PlugOf(e.OriginalSource));
                return;
            }

            Vector moved = pos - dragStart;
            if (!dragMoved && Math.Abs(moved.X) < SystemParameters.MinimumHorizontalDragDistance && Math.Abs(moved.Y) < SystemParameters.MinimumVerticalDragDistance)
                return;
            dragMoved = true;

            // The grabbed element follows the mouse (on the grid when snapping); the rest of the
            // selection moves with it. dragAt is where the grabbed one would be, also when it is locked.
            double x = dragOrigin.X + moved.X, y = dragOrigin.Y + moved.Y;
            if (SnapEnabled)
            {
                x = Snap(x);
                y = Snap(y);
            }
            MoveSelection(x - dragAt.X, y - dragAt.Y);
            dragAt = new Point(x, y);
        }

        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonUp(e);
            if (rubberLine != null)
            {
                var from = Plug.DraggingLineFromPlug_;
                var target = PlugOf(InputHitTest(e.GetPosition(this)));
                ReleaseMouseCapture();
                if (target != null && target != from && target.canAcceptConnection())
                    container.Connect(from.ModuleId, PlugIndex(from), target.ModuleId, PlugIndex(target));
                return;
            }
            ReleaseMouseCapture();
        }

        /// <summary>
        /// Ends a line drag or a move, also when the capture is lost before the button comes up.
        /// </summary>
        protected override void OnLostMouseCapture(MouseEventArgs e)
        {
            base.OnLostMouseCapture(e);
            if (rubberLine != null)
            {
                Children.Remove(rubberLine);
                rubberLine = null;
                Plug.DraggingLineFromPlug_ = null;
            }
            if (ElementBeingDragged != null)
            {
                ElementBeingDragged = null;
                if (dragMoved)
                    container.MoveEnded();
            }
        }

        /// <summary>
        /// Right-click: a module's own menu, or the insert menu on empty canvas.
        /// </summary>
        protected override void OnMouseRightButtonUp(MouseButtonEventArgs e)
        {
            base.OnMouseRightButtonUp(e);
            ActivateFrameWindow();
            var child = ChildOf(e.OriginalSource);
            if (child is Connector)
                return;

            var menu = new ContextMenu { PlacementTarget = this };
            var model = (child as FrameworkElement)?.DataContext as CugViewModel;
            if (model != null)
            {
                model.PopulateContextMenu(menu);
            }
            else
            {
                var insert = Elsavex.Application.MainWindow.insertMenuStructure;
                (insert.Parent as ItemsControl)?.Items.Remove(insert);
                menu.Items.Add(insert);
            }
            menu.IsOpen = true;
            e.Handled = true;
        }
        #endregion

        /// <summary>
        /// The selected modules that are not locked: the ones a drag or nudge moves.
        /// </summary>
        List<CugViewModel> Movable()
        {
            return container.Children.Where(m => m.Selected && !m.Locked).ToList();
        }

        void MoveSelection(double dx, double dy)
        {
            if (dx == 0 && dy == 0)
                return;
            foreach (var m in Movable())
            {
                m.Left += dx;
                m.Top += dy;
            }
        }

        /// <summary>
        /// Moves the selection one step (a grid unit when snapping) in the given direction.
        /// </summary>
        public void DoDragging(double dx, double dy)
        {
            if (!Movable().Any())
                return;
            double step = SnapEnabled ? gridSize : 1;
            MoveSelection(dx * step, dy * step);
            container.MoveEnded();
        }

        void EmphasizeLinesOf(Plug_base plug)
        {
            if (plug == emphasizedPlug)
                return;
            foreach (var c in Children.OfType<Connector>())
                c.Emphasized = false;
            emphasizedPlug = plug;
            plug?.emphasizeLines();
        }

        void RemoveConnectorAdorner()
        {
            selectedConnector?.RemoveAdorners();
            selectedConnector = null;
        }

        /// <summary>
        /// The canvas sits in a window of its own, so its keys go on to the main window, whose
        /// arrow keys and shortcuts act on the focused canvas.
        /// </summary>
        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            base.OnPreviewKeyDown(e);
            var main = System.Windows.Application.Current?.MainWindow;
            if (e.Handled || main == null)
                return;
            foreach (var routedEvent in new[] { Keyboard.PreviewKeyDownEvent, Keyboard.KeyDownEvent })
            {
                var forwarded = new KeyEventArgs(e.KeyboardDevice, e.InputSource, e.Timestamp, e.Key) { RoutedEvent = routedEvent };
                main.RaiseEvent(forwarded);
                e.Handled |= forwarded.Handled;
            }
        }
    }
}
