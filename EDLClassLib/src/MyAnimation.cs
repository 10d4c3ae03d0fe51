using System;
using System.Windows;
using System.Windows.Media.Animation;

namespace EDLClassLib
{
  /// <summary>
  /// The short eased animations the controls use for zoom and pan.
  /// </summary>
  public static class MyAnimation
  {
    public static AnimationTimeline CreateAnimation(double to)
    {
      return CreateAnimation(to, 250);
    }

    public static AnimationTimeline CreateAnimation(double to, int milliseconds)
    {
      DoubleAnimation animation = new DoubleAnimation(to, new Duration(TimeSpan.FromMilliseconds(milliseconds)));
      animation.DecelerationRatio = 0.5;
      return animation;
    }
  }
}
