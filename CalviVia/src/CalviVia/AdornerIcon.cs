using System.Windows;
using System.Windows.Media;

namespace CalviVia
{
/// <summary>
/// Fixed 12×12 icon drawn from a geometry. It turns red while SwitchedOn and raises a bubbling
/// Click when the left button is pressed and then released on it.
/// </summary>
public class AdornerIcon : FrameworkElement
{
    const double IconSize = 12;
    Geometry geometry;

    public AdornerIcon(Geometry g)
    {
        geometry = g;
    }

    public static readonly DependencyProperty SwitchedOnProperty =
                DependencyProperty.Register("SwitchedOn", typeof(bool),
                typeof(AdornerIcon),
                new FrameworkPropertyMetadata(false) { AffectsRender = true });

    public bool SwitchedOn
    {
        get { return (bool)GetValue(SwitchedOnProperty); }
        set { SetValue(SwitchedOnProperty, value); }
    }

    public static readonly RoutedEvent ClickEvent =
            EventManager.RegisterRoutedEvent("Click", RoutingStrategy.Bubble,
            typeof(RoutedEventHandler), typeof(AdornerIcon));

    public event RoutedEventHandler Click
    {
        add { AddHandler(ClickEvent, value); }
        remove { RemoveHandler(ClickEvent, value); }
    }

    protected override Size MeasureOverride(Size availableSize)
    {
        return new Size(IconSize, IconSize);
    }

    protected override void OnRender(DrawingContext drawingContext)
    {
        drawingContext.DrawRectangle(Brushes.Beige, null, new Rect(0, 0, ActualWidth, ActualHeight));

        Pen pen = null;
        if (SwitchedOn)
        {
            pen = new Pen(Brushes.Red, 1.5);          
        }
        else
        {
            pen = new Pen(Brushes.Black, 1.5);           
        }

        Rect bounds = geometry.GetRenderBounds(pen);

        // Centres the stroked bounds in the icon and subtracts bounds.X/Y so geometry away from
        // the origin is moved back. For example, a 12-wide icon with bounds X=2, Width=8 gives
        // 0.5*(12-8)-2 = 0.
        double actualX = 0.5 * (ActualWidth - bounds.Width) - bounds.X;
        double actualY = 0.5 * (ActualHeight - bounds.Height) - bounds.Y;

        drawingContext.PushTransform(new TranslateTransform(actualX, actualY));
        drawingContext.DrawGeometry(null, pen, geometry);
        drawingContext.Pop();
    }

    protected override void OnMouseLeftButtonDown(System.Windows.Input.MouseButtonEventArgs e)
    {
        // Capture makes the button-up come back here even if the pointer has left the icon. The up
        // handler takes held capture and a release on the icon as a click.
        CaptureMouse();
        base.OnMouseLeftButtonDown(e);
    }

    protected override void OnMouseLeftButtonUp(System.Windows.Input.MouseButtonEventArgs e)
    {
        base.OnMouseLeftButtonUp(e);
        // Click is raised only while capture is still held and the pointer is back on the icon,
        // so a press whose capture was lost, or a release elsewhere, gives no click.
        if (IsMouseCaptured)
        {
            ReleaseMouseCapture();
            if (new Rect(RenderSize).Contains(e.GetPosition(this)))
                RaiseEvent(new RoutedEventArgs(ClickEvent));
        }
    }
}
}
