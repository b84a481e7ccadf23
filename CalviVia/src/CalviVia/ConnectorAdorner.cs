/*
 * Puts editing handles over a Connector: one transparent, hit-testable Path per segment between
 * consecutive nodePoints, and one white Ellipse per interior node. All of them live in
 * visualChildren, with the paths first and the ellipses after. Handles are built once the
 * connector is loaded, and each layout pass of ArrangeOverride places the ellipses on their nodes
 * and rebuilds the path geometry, either as straight lines or as Bezier pieces of a cardinal
 * spline. Pressing an ellipse, or pressing a line (which first inserts a node there), starts a
 * drag that moves nodePoints through OffsetNode with optional grid snapping, until mouse-up
 * releases capture. Indices depend on order: the k-th ellipse stands for nodePoints[k+1] and the
 * k-th path for the segment starting at nodePoints[k].
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using Elsavex.Controls;
using SynthEditCli;

namespace CalviVia
{
    ///<Summary>
    /// Used for editing connecting lines.
    ///</Summary>
    public class ConnectorAdorner : Adorner
    {
        #region Constructor
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="adornedElement">Element to be adorned</param>
        public ConnectorAdorner(FrameworkElement adornedElement)
          : base(adornedElement)
        {

            // Parenting the collection to this adorner makes every visual added to it a visual
            // child of the adorner, which WPF reaches through VisualChildrenCount and
            // GetVisualChild.
            visualChildren = new VisualCollection(this);

            // Call a helper method to initialize the Thumbs
            // with a customized cursors.           
            if (adornedElement.IsLoaded)
            {
                BuildHandles();
            }
            else
            {
                // BuildHandles reads the connector's nodePoints, so an element not yet loaded
                // defers it to its Loaded event.
                adornedElement.Loaded += AdornedElementOnLoaded;
            }
        }
        #endregion //Constructor

        #region Private Methods
        /// <summary>
        /// Event-handler for the adorned connector's Loaded event.
        /// </summary>
        /// <param name="sender">Event's source.</param>
        /// <param name="args">Event's arguments.</param>
        void AdornedElementOnLoaded(object sender, RoutedEventArgs args)
        {
            // Handles are built once; a connector loaded again keeps the ones it has.
            (sender as FrameworkElement).Loaded -= AdornedElementOnLoaded;
            BuildHandles();
        }

        /// <summary>
        /// Creates handle visuals from the current node count: N nodePoints give N-1 line paths and
        /// N-2 ellipses, because the two end nodes get no ellipse. For example, 4 nodes give 3
        /// paths and 2 ellipses. Their geometry is then filled in at once.
        /// </summary>
        void BuildHandles()
        {
            var c = this.AdornedElement as Connector;
            for (int i = 0; i < c.nodePoints.Count - 1; i++ )
            {
                AddLine();                
            }            

            for (int i = 0; i < c.nodePoints.Count - 2; i++)
            {
                AddNode();                
            }

            CalculateLineControlPoints2();
        }

        ///<summary>
        /// Calculates the points in path coordinates.
        ///</summary>
        public void CalculateLineControlPoints2()
        {
            var c = this.AdornedElement as Connector;
            if (!c.isCurvey)
            {
                // Straight mode: the k-th path in the collection draws one line from nodePoints[k]
                // to nodePoints[k+1]; ellipses are skipped by the type test, so i counts paths
                // only.
                int i = 0;
                foreach (FrameworkElement child in visualChildren)
                {
                    if (child is Path)
                    {
                        Path path = child as Path;
                        PathFigure figure = new PathFigure();
                        figure.StartPoint = c.nodePoints[i];

                        LineSegment segment = new LineSegment(c.nodePoints[i + 1], true);
                        segment.IsSmoothJoin = true;

                        figure.Segments.Add(segment);

                        PathGeometry geometry = new PathGeometry();
                        geometry.Figures.Add(figure);

                        path.Data = geometry;
                        i++;
                    }
                }
            }
            else
            {
                // Curve mode: the spline is a chain of cubic Bezier pieces that share end points,
                // so piece k uses spline[3k] to spline[3k+3]. With 3 segments that is points 0 to
                // 9.
                PointCollection spline = Connector.cardinalSpline(c.nodePoints);

                // shorten the end points for arrow heads;
                const double _arrowHeadSize = 6.0;
                Point arrowMaker;
                double dist;

                // Both ends are pulled back by the arrow-head length before the pieces are built.
                // The last four points give the distance to trim at the end, and the first four in
                // reverse order give the distance at the start; only the returned distance is used
                // here.
                dist = c.CalcArrowHead(spline[spline.Count - 4], spline[spline.Count - 3], spline[spline.Count - 2], spline[spline.Count - 1], _arrowHeadSize, out arrowMaker);
                c.ShortenSpline(spline, dist, false);

                dist = c.CalcArrowHead(spline[3], spline[2], spline[1], spline[0], _arrowHeadSize, out arrowMaker);
                c.ShortenSpline(spline, dist, true);

                int i = 0;
                foreach (FrameworkElement child in visualChildren)
                {
                    if (child is Path)
                    {
                        Path path = child as Path;
                        PathFigure figure = new PathFigure();
                        figure.StartPoint = spline[i];

                        BezierSegment segment = new BezierSegment(spline[i + 1], spline[i + 2], spline[i + 3], true);
                        segment.IsSmoothJoin = true;

                        figure.Segments.Add(segment);

                        PathGeometry geometry = new PathGeometry();
                        geometry.Figures.Add(figure);

                        path.Data = geometry;
                        i += 3;
                    }
                }
            }

            // nodePoints are in the parent's coordinates. Shifting each geometry by minus the
            // connector's top-left corner in its parent moves it into the connector's own
            // coordinates, which the adorner shares: a connector at (80,40) maps a node at
            // (100,50) to (20,10).
            Point tlOffset = c.TranslatePoint(new Point(0, 0), c.Parent as UIElement);
            foreach (FrameworkElement child in visualChildren)
            {
                if (child is Path)
                    (child as Path).Data.Transform = new TranslateTransform(-tlOffset.X, -tlOffset.Y);
            }
        }

        ///<summary>
        /// Adds a line.
        ///</summary>
        /// <remarks>Must add line first, then a control-point, to create a new node. </remarks>
        public void AddLine()
        {
            var p = new Path();
            // A transparent stroke is still hit-testable, so the invisible 4-unit line can catch
            // presses that insert nodes and right-clicks that open the menu.
            p.Stroke = Brushes.Transparent;
            p.StrokeThickness = 4;
            p.Cursor = Cursors.Cross;

            // Inserting at the front keeps all paths ahead of the ellipses, which the index
            // counting relies on, and it lets the ellipses draw on top of the lines.
            visualChildren.Insert(0, p);
        }

        ///<summary>
        /// Adds a node.
        ///</summary>
        System.Windows.Shapes.Ellipse AddNode()
        {
            // The new ellipse is appended at the end and returned so a caller can start dragging
            // it at once. Ellipses are placed by their order in ArrangeOverride, not by which node
            // created them.
            Ellipse shape = new Ellipse();
            shape.Fill = new SolidColorBrush(Colors.White);
            shape.Stroke = new SolidColorBrush(Colors.Transparent);
            shape.StrokeThickness = 9;
            double r = 14;
            shape.Width = shape.Height = r;
            shape.Cursor = Cursors.Hand;
            visualChildren.Add(shape);
            // Pressing the ellipse starts a drag of its node through
            // node_PreviewMouseLeftButtonDown.
            shape.PreviewMouseLeftButtonDown += new MouseButtonEventHandler(node_PreviewMouseLeftButtonDown);

            return shape;
        }

        ///<summary>
        /// Handles the PreviewMouseLeftButtonDown event of a node handle.        
        ///</summary>
        void node_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // The node index is found by counting the ellipses before the pressed one, starting at
            // 1 because the first ellipse stands for nodePoints[1]. Pressing the second ellipse
            // gives 2.
            int i = 1;
            foreach (FrameworkElement child in visualChildren)
            {
                if (child is Ellipse)
                {
                    if (e.Source == child)
                        break;
                    i++;
                }                
            }

            dragNodeIndex = i;
            
            DragHandle = e.Source as Ellipse;
            // Capture keeps mouse moves and the button release coming to this handle, and so to
            // the adorner, even after the pointer leaves the small handle.
            DragHandle.CaptureMouse();
            // Record the current Mouse location.
            origCursorLocation = e.GetPosition(this.Parent as AdornerLayer);
            e.Handled = true;
        }

        #endregion //Private Methods

        #region Protected Overrides

        /// <summary>
        /// Pressing a segment with neither Shift nor Control held inserts a node at the press point
        /// and starts dragging it at once. Presses within 6 units of the first or last node are
        /// left alone.
        /// </summary>
        protected override void OnPreviewMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnPreviewMouseLeftButtonDown(e);

            // set to this so we don't start drags
            smallDragSuppression = true;

            if ((Keyboard.Modifiers & ModifierKeys.Shift) == 0 && (Keyboard.Modifiers & ModifierKeys.Control) == 0) 
            {
                Connector c = this.AdornedElement as Connector;
                Canvas canvas = c.Parent as Canvas;
                var mouseAbsPosition = e.GetPosition(canvas);
                // i counts paths from 1, so the k-th path (0-based) gives i = k+1, which is the
                // index the new node takes between nodePoints[k] and nodePoints[k+1].
                int i=1;

                // test this means we clicked a line
                foreach (FrameworkElement v in visualChildren)
                {
                    if (v as Path != null)
                    {
                        if (e.OriginalSource == v)
                        {
                            // Test if in the clicked node in the middle of the line.
                            if ((mouseAbsPosition - c.nodePoints[0]).LengthSquared < 36)
                                return;
                            // Both tests compare the squared distance with 36, meaning closer than
                            // 6 units to an end node, so a press on an end node does not split the
                            // line.
                            if ((mouseAbsPosition - c.nodePoints[c.nodePoints.Count - 1]).LengthSquared < 36)
                                return;


                            // The node is inserted before the visuals are added and
                            // CalculateLineControlPoints2 runs, so the new path has a segment to
                            // draw.
                            c.InsertNode(i, mouseAbsPosition);                            
                            // Relies on order of nodes and lines!
                            AddLine();
                            DragHandle = AddNode();

                            CalculateLineControlPoints2();

                            // Following mouse moves act on the inserted node.
                            dragNodeIndex = i;

                            origCursorLocation = e.GetPosition(this.Parent as AdornerLayer);
                            DragHandle.CaptureMouse();       
     
                            c.Redraw();
                            this.InvalidateArrange();

                            e.Handled = true;
                            break;
                        }
                        else
                            i++;
                    }
                }                
            }
        }

        /// <summary>
        /// This field is shared by every adorner instance. It is set on each press and cleared once
        /// a move leaves the system drag box, so a press with a tiny jitter does not move a node.
        /// </summary>
        static bool smallDragSuppression = true;


        /// <summary>
        /// Moves the dragged node by the pointer's travel since origCursorLocation. Nothing moves
        /// until the pointer has gone past the system's minimum drag distance on at least one axis.
        /// </summary>
        protected override void OnPreviewMouseMove(MouseEventArgs e)
        {
            base.OnPreviewMouseMove(e);

            if (DragHandle == null)
            {
                return;
            }

            var mouseCursor = e.GetPosition(this.Parent as AdornerLayer);
            Vector offset = mouseCursor - origCursorLocation;

            // check for small drags
            if (smallDragSuppression)
            {
                if (Math.Abs(offset.X) < SystemParameters.MinimumHorizontalDragDistance
                    && Math.Abs(offset.Y) < SystemParameters.MinimumVerticalDragDistance)
                {
                    // skip this drag event.
                    return;
                }
                else
                    smallDragSuppression = false;
            }

            Connector c = this.AdornedElement as Connector;
            // With snapping on, the node's integer position plus the offset is truncated to a
            // multiple of 12 and then shifted by 6, so nodes land on 6, 18, 30 and so on. For ax =
            // 30, an offset of 5 gives 35 and then 6 + 24 = 30, so nothing moves. An offset of 10
            // gives 40 and then 6 + 36 = 42, a step of 12. origCursorLocation advances only by the
            // step actually applied, so travel not yet applied keeps accumulating.
            if (Elsavex.Controls.DragCanvas.SnapEnabled)
            {
                int ax = (int)c.nodePoints[dragNodeIndex].X;
                int ay = (int)c.nodePoints[dragNodeIndex].Y;

                if (offset.X != 0)
                {
                    int newX = ax + (int)offset.X;

                    // calc offset        
                    newX = 6 + newX / 12 * 12;

                    if (newX != ax)
                    {
                        offset.X = newX - ax;                     
                        origCursorLocation.X += offset.X; 
                    }
                    else
                        offset.X = 0;
                }

                if (offset.Y != 0)
                {
                    int newY = ay + (int)offset.Y;

                    // calc offset        
                    newY = 6 + newY / 12 * 12;

                    if (newY != ay)
                    {
                        offset.Y = newY - ay;
                        origCursorLocation.Y += offset.Y;
                    }
                    else
                        offset.Y = 0;                    
                }
            }
            else
            {
                // Without snapping the whole offset is applied and the reference point follows the
                // pointer, so each event applies only its own movement.
                origCursorLocation = mouseCursor;
            }


            // move the _node_ not a _ControlPoint_.
            if (offset.Y != 0 || offset.X != 0 )
            {
                // OffsetNode changes the connector's points; InvalidateArrange then runs
                // ArrangeOverride, which moves the ellipses and rebuilds the paths.
                c.OffsetNode(dragNodeIndex, offset);          
                c.Redraw();
                this.InvalidateArrange();
            }
        }


        /// <summary>
        /// Ends a node drag by releasing the handle's capture; with no drag in progress the event
        /// is left alone.
        /// </summary>
        protected override void OnPreviewMouseUp(MouseButtonEventArgs e)
        {
            base.OnPreviewMouseUp(e);

            if (DragHandle == null)
                return;

            DragHandle.ReleaseMouseCapture();
            DragHandle = null;
            e.Handled = true;
        }

        /// <summary>
        /// Capturing the pressed element makes the matching button release, where the menu opens,
        /// come back to the same element.
        /// </summary>
        protected override void OnMouseRightButtonDown(MouseButtonEventArgs e)
        {
            (e.OriginalSource as UIElement).CaptureMouse();
            e.Handled = true;
        }

        protected override void OnMouseRightButtonUp(MouseButtonEventArgs e)
        {
            base.OnMouseRightButtonUp(e);
            var element = (e.OriginalSource as UIElement);
            // The menu opens only when the release reaches the element captured on the press.
            if (element.IsMouseCaptured)
            {
                ContextMenu cm = new ContextMenu();
                MenuItem newItem;
                if (e.OriginalSource is Ellipse)
                {
                    newItem = new MenuItem();
                    newItem.Header = "Delete Node";
                    // Tag values 1 to 5 select the branch taken in OnContextMenuClick.
                    newItem.Tag = 1;
                    // The ellipse itself is kept so the delete action can work out which node it
                    // stands for.
                    newItem.DataContext = e.OriginalSource;
                    cm.Items.Add(newItem);
               }

                newItem = new MenuItem();
                newItem.Header = "Straighten Line";
                newItem.Tag = 2;
                cm.Items.Add(newItem);

                newItem = new MenuItem();
                newItem.Header = "Delete Line";
                newItem.Tag = 3;
                cm.Items.Add(newItem);

                Connector c = this.AdornedElement as Connector;
                newItem = new MenuItem();
                newItem.Header = "Curvey";
                newItem.Tag = 4;
                if (c.isCurvey)
                    newItem.IsChecked = true;
                cm.Items.Add(newItem);

                newItem = new MenuItem();
                newItem.Header = "Straight";
                newItem.Tag = 5;
                if (!c.isCurvey)
                    newItem.IsChecked = true;
                cm.Items.Add(newItem);

                // One handler on the menu catches the Click events that bubble up from all of its
                // items.
                cm.AddHandler(MenuItem.ClickEvent, new RoutedEventHandler(OnContextMenuClick));
                cm.IsOpen = true;
                e.Handled = true;
                
            }
        }

        /// <summary>
        /// Runs the action chosen by the item's Tag: 1 deletes a node, 2 straightens the line, 3
        /// deletes the line through its LineViewModel, and 4 and 5 set the curve mode.
        /// </summary>
        private void OnContextMenuClick(object sender, RoutedEventArgs args)
        {
            var mItem = args.Source as MenuItem;
            int action = (int)mItem.Tag;

            var c = this.AdornedElement as Connector;

            switch ( action )
            {
                case 1:
                    // Finds the clicked ellipse's node index the same way
                    // node_PreviewMouseLeftButtonDown does. After that node is deleted, one
                    // ellipse and the first path are removed; any path will do, since all paths
                    // are redrawn by CalculateLineControlPoints2.
                    int i = 1;
                    foreach (FrameworkElement v in visualChildren)
                    {
                        if (v as Ellipse != null)
                        {
                            if (mItem.DataContext == v)
                            {
                                c.DeleteNode(i);

                                visualChildren.Remove(v);

                                // remove line.
                                foreach (FrameworkElement v2 in visualChildren)
                                {
                                    if (v2 as Path != null)
                                    {
                                        visualChildren.Remove(v2);
                                        break;
                                    }
                                }
                                CalculateLineControlPoints2();
                                c.Redraw();
                                break;
                            }
                            else
                                i++;
                        }
                    }
                    break;
                case 2:
                    // Straighten path
                    bool firstPath = false;
                    // Straightening keeps only the two end nodes: every path after the first
                    // deletes nodePoints[1] once. With 4 nodes that is two deletions, leaving 2
                    // nodes, 1 path and no ellipses. Visuals are collected first and removed after
                    // the loop, so the collection is not changed while it is being enumerated.
                    List<Visual> toDelete = new List<Visual>();

                    foreach (FrameworkElement v in visualChildren)
                    {
                        if (v as Ellipse != null)
                            toDelete.Add(v);
                        if (v as Path != null)
                        {
                            if (firstPath)
                            {
                                c.DeleteNode(1);
                                toDelete.Add(v);
                            }

                            firstPath = true;
                        }
                    }

                    foreach (var visual in toDelete)
                        visualChildren.Remove(visual);

                    CalculateLineControlPoints2();
                    c.Redraw();                    

                    break;
                case 3:
                    {
                        LineViewModel dob = c.DataContext as LineViewModel;
                        dob.DoDelete();
                    }
                    break;

                case 4:
                    c.isCurvey = true;
                    break;

                case 5:
                    c.isCurvey = false;
                    break;

            }

        }


        /// <summary>
        /// Paths get the whole adorner area, since their geometry is already in connector
        /// coordinates. Each ellipse is centred on its node after converting from canvas to
        /// connector coordinates: a node at (100,50) on a connector at left 80, top 40, with a
        /// 14-wide ellipse, gives a box at (13,3).
        /// </summary>
        protected override Size ArrangeOverride(Size finalSize)
        {
            var c = this.AdornedElement as Connector;

            Rect adornedElementRect = new Rect(0, 0, this.ActualWidth, this.ActualHeight);

            foreach (FrameworkElement v in visualChildren)
            {
                if (v as Path != null)
                    v.Arrange(adornedElementRect);
            }

            int i;
            i = 1;
            foreach (FrameworkElement v in visualChildren)
            {
                if (v as Ellipse != null)
                {
                    double newL = c.nodePoints[i].X - Canvas.GetLeft(c) - v.ActualWidth / 2;
                    double newT = c.nodePoints[i].Y - Canvas.GetTop(c) - v.ActualHeight / 2;
                    v.Arrange(new Rect(newL, newT, v.ActualWidth, v.ActualHeight));
                    i++;
                }
            }

            // Geometry is rebuilt on every arrange pass, so a node move followed by
            // InvalidateArrange refreshes the lines.
            CalculateLineControlPoints2();

            return finalSize;
        }
        #endregion //Protected Overrides

        #region Properties
        // Override the VisualChildrenCount and GetVisualChild properties to interface with 
        // the adorner's visual collection.
        protected override int VisualChildrenCount { get { return visualChildren.Count; } }

        protected override Visual GetVisualChild(int index)
        {
            return visualChildren[index];
        }

        #endregion //Properties

        #region Private Data


        /// <summary>
        /// Non-null only while a node drag is in progress; while it is null the move and release
        /// handlers do nothing.
        /// </summary>
        Ellipse DragHandle;
        /// <summary>
        /// Index into the connector's nodePoints of the node being dragged.
        /// </summary>
        int dragNodeIndex;

        /// <summary>
        /// Position of mouse cursor (relative to this.Parent) when a Thumb is clicked.
        /// </summary>
        Point origCursorLocation;

        const double CornerRadius = 6;

        // To store and manage the adorner's visual children.
        VisualCollection visualChildren;

        #endregion //Data

        const double StrokeThickness = 3;
    }
}
