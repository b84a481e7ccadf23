/*
 * Declares two interfaces: one for closable canvas controls that show an adorner, one for plugs
 * that accept connectors and expose connection geometry.
 */
using System.Windows;

namespace Elsavex.Controls
{
  public interface MyCanvasControl
  {
    void Close();
    void ShowAdorner();
  }

  public interface Plug_base
  {
    bool isUiPlug();
    void AddConnector(Connector c);
    bool canAcceptConnection();
    bool MouseNearHole(Point p);
    /// <summary>
    /// Callers that omit the argument get false.
    /// </summary>
    void emphasizeLines(bool andOutsideLines = false);
    double Emphasized { get; set; }
    int ModuleId { get; }
    Point ConnectionPoint { get; set; }
  }
}
