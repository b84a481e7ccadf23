using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using CalviVia;

namespace Elsavex.Controls
{
    /// <summary>
    /// A line between two plugs, drawn through its nodes as straight segments or a cardinal spline,
    /// with an arrow head at the end plug. Its Canvas.Left/Top are its top-left corner; nodePoints
    /// are in canvas coordinates, the first and last at the plugs, and follow the plugs as they move.
    /// </summary>
    public class Connector : FrameworkElement
    {
        const double arrowHeadSize = 6.0;
        const double margin = 8.0;

        public List<Point> nodePoints = new List<Point>();
        readonly Plug_base plug1;
        readonly Plug_base plug2;
        bool curvey = true;
        bool emphasized;
        Geometry geometry;

        static readonly DependencyPropertyDescriptor connectionPointDescriptor =
            DependencyPropertyDescriptor.FromProperty(Plug.ConnectionPointProperty, typeof(Plug));

        public Connector(LineViewModel line, Plug_base from, Plug_base to)
        {
            DataContext = line;
            plug1 = from;
            plug2 = to;
            nodePoints.Add(EndPoint(from));
            nodePoints.Add(EndPoint(to));
            Cursor = Cursors.Hand;

            line.DoCloseEvent += Line_DoCloseEvent;
            // Plugs move their connection point after layout; junctions move with layout.
            foreach (var p in new[] { from, to })
                if (p is Plug)
                    connectionPointDescriptor.AddValueChanged(p, OnPlugMoved);
            LayoutUpdated += OnPlugMoved;
            Redraw();
        }

        /// <summary>
        /// Where a line meets the plug or junction, in canvas coordinates.
        /// </summary>
        internal static Point EndPoint(Plug_base p)
        {
            var node = p as NodeControl;
            return node != null ? node.ConectionPoint() : p.ConnectionPoint;
        }

        void OnPlugMoved(object sender, EventArgs e)
        {
            Point start = EndPoint(plug1), end = EndPoint(plug2);
            if (start == nodePoints[0] && end == nodePoints[nodePoints.Count - 1])
                return;
            nodePoints[0] = start;
            nodePoints[nodePoints.Count - 1] = end;
            Redraw();
        }

        void Line_DoCloseEvent(object sender, EventArgs e)
        {
            (DataContext as LineViewModel).DoCloseEvent -= Line_DoCloseEvent;
            LayoutUpdated -= OnPlugMoved;
            foreach (var p in new[] { plug1, plug2 })
            {
                if (p is Plug plug)
                {
                    connectionPointDescriptor.RemoveValueChanged(plug, OnPlugMoved);
                    plug.connections.Remove(this);
                }
                (p as NodeControl)?.connections.Remove(this);
            }
            RemoveAdorners();
            (Parent as Canvas)?.Children.Remove(this);
        }

        /// <summary>
        /// Takes the line-editing adorner off, if it is shown.
        /// </summary>
        internal void RemoveAdorners()
        {
            var layer = AdornerLayer.GetAdornerLayer(this);
            foreach (var adorner in layer?.GetAdorners(this) ?? new Adorner[0])
                layer.Remove(adorner);
        }

        public bool isCurvey
        {
            get { return curvey; }
            set { curvey = value; Redraw(); }
        }

        public bool Emphasized
        {
            get { return emphasized; }
            set { emphasized = value; InvalidateVisual(); }
        }

        /// <summary>
        /// Bezier points through the given points (Catmull-Rom): each segment's start, its two control
        /// points, and the last point at the end, so 3 points per segment plus 1.
        /// </summary>
        public static PointCollection cardinalSpline(List<Point> points)
        {
            var spline = new PointCollection();
            for (int i = 0; i < points.Count - 1; i++)
            {
                Point before = points[Math.Max(i - 1, 0)], start = points[i], end = points[i + 1], after = points[Math.Min(i + 2, points.Count - 1)];
                spline.Add(start);
                spline.Add(start + (end - before) / 6);
                spline.Add(end - (after - start) / 6);
            }
            spline.Add(points[points.Count - 1]);
            return spline;
        }

        static Point Bezier(Point p0, Point p1, Point p2, Point p3, double t)
        {
            double u = 1 - t;
            return new Point(u * u * u * p0.X + 3 * u * u * t * p1.X + 3 * u * t * t * p2.X + t * t * t * p3.X,
                u * u * u * p0.Y + 3 * u * u * t * p1.Y + 3 * u * t * t * p2.Y + t * t * t * p3.Y);
        }

        /// <summary>
        /// Where an arrow head of the given size, its tip at p3, meets the curve p0..p3: returns how
        /// far along the curve from p0 that is, as the curve parameter (0 at p0, 1 at p3), and the
        /// point itself in arrowBase.
        /// </summary>
        public double CalcArrowHead(Point p0, Point p1, Point p2, Point p3, double size, out Point arrowBase)
        {
            double t = 1;
            arrowBase = p3;
            for (int step = 1; step <= 100 && (arrowBase - p3).Length < size; ++step)
            {
                t = 1 - step / 100.0;
                arrowBase = Bezier(p0, p1, p2, p3, t);
            }
            return t;
        }

        static Point Lerp(Point a, Point b, double t)
        {
            return a + (b - a) * t;
        }

        /// <summary>
        /// Cuts the spline's last segment (or its first, fromStart) at the curve parameter that
        /// CalcArrowHead gave for it, keeping the part away from that end.
        /// </summary>
        public void ShortenSpline(PointCollection spline, double t, bool fromStart)
        {
            int n = spline.Count;
            int[] at = fromStart ? new[] { 3, 2, 1, 0 } : new[] { n - 4, n - 3, n - 2, n - 1 };
            Point a = Lerp(spline[at[0]], spline[at[1]], t), b = Lerp(spline[at[1]], spline[at[2]], t), c = Lerp(spline[at[2]], spline[at[3]], t);
            Point d = Lerp(a, b, t), e = Lerp(b, c, t);
            spline[at[1]] = a;
            spline[at[2]] = d;
            spline[at[3]] = Lerp(d, e, t);
        }

        public void InsertNode(int index, Point p)
        {
            nodePoints.Insert(index, p);
        }

        public void DeleteNode(int index)
        {
            nodePoints.RemoveAt(index);
        }

        public void OffsetNode(int index, Vector offset)
        {
            nodePoints[index] += offset;
        }

        /// <summary>
        /// Rebuilds the line from its nodes and moves the connector over it.
        /// </summary>
        public void Redraw()
        {
            var line = new PathFigure { StartPoint = nodePoints[0], IsFilled = false };
            Point tip = nodePoints[nodePoints.Count - 1], arrowBase;
            if (curvey)
            {
                var spline = cardinalSpline(nodePoints);
                int n = spline.Count;
                CalcArrowHead(spline[n - 4], spline[n - 3], spline[n - 2], spline[n - 1], arrowHeadSize, out arrowBase);
                for (int i = 1; i < n; i += 3)
                    line.Segments.Add(new BezierSegment(spline[i], spline[i + 1], spline[i + 2], true));
            }
            else
            {
                for (int i = 1; i < nodePoints.Count; i++)
                    line.Segments.Add(new LineSegment(nodePoints[i], true));
                Vector back = nodePoints[nodePoints.Count - 2] - tip;
                arrowBase = back.Length > 0 ? tip + back * (arrowHeadSize / back.Length) : tip;
            }

            // The arrow head: a triangle from its base to the tip, as wide as it is long.
            Vector along = tip - arrowBase;
            var across = new Vector(-along.Y, along.X) * 0.5;
            var arrow = new PathFigure(arrowBase + across, new PathSegment[] { new LineSegment(tip, true), new LineSegment(arrowBase - across, true) }, true);
            geometry = new PathGeometry(new[] { line, arrow });

            Rect bounds = geometry.Bounds;
            bounds.Inflate(margin, margin);
            Canvas.SetLeft(this, bounds.Left);
            Canvas.SetTop(this, bounds.Top);
            Width = bounds.Width;
            Height = bounds.Height;
            InvalidateVisual();
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            Brush brush = LineBrushConverter.plugColors[(DataContext as LineViewModel).Datatype()];
            drawingContext.PushTransform(new TranslateTransform(-Canvas.GetLeft(this), -Canvas.GetTop(this)));
            // A wide transparent stroke first, so the line is easy to click.
            drawingContext.DrawGeometry(null, new Pen(Brushes.Transparent, 6), geometry);
            drawingContext.DrawGeometry(brush, new Pen(brush, emphasized ? 3 : 1.5), geometry);
            drawingContext.Pop();
        }
    }
}
