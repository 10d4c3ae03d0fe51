using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace EDLClassLib
{
  /// <summary>
  /// Places an information popup beside the mouse, inside a border.
  /// </summary>
  public static class MyPopup
  {
    private const double Gap = 16.0;

    /// <summary>
    /// infoState remembers the side: 0 puts the popup right of the mouse, 1 left of it; the side
    /// changes only when the popup no longer fits on the current one.
    /// </summary>
    public static void PositionPopup(Popup popup, ref int infoState, Border bd, Point mousePos)
    {
      Size size = popup.Child != null ? popup.Child.RenderSize : new Size();
      if (infoState == 0 && mousePos.X + Gap + size.Width > bd.ActualWidth)
      {
        infoState = 1;
      }
      else if (infoState != 0 && mousePos.X - Gap - size.Width < 0)
      {
        infoState = 0;
      }
      popup.PlacementTarget = bd;
      popup.Placement = PlacementMode.Relative;
      popup.HorizontalOffset = infoState == 0 ? mousePos.X + Gap : mousePos.X - Gap - size.Width;
      popup.VerticalOffset = System.Math.Max(0, System.Math.Min(mousePos.Y + Gap, bd.ActualHeight - size.Height));
    }
  }
}
