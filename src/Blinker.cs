/*
 * Flashes a window's background between two colors by animating the Color of a new
 * SolidColorBrush, then runs an optional callback with a stored argument when the animation
 * completes. The constructor installs the brush and Begin starts it; Blink does both in one call.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace WpfGameLib {
  public class Blinker {
    public Window mWindow;
    ColorAnimation mAnimation;
    object Arg;
    Action<object> EndRtn;

    public Blinker(Window aWindow, Color aStartColor, Color aEndColor, int aDurMs, int aCount, object aArg, Action<object> aEndRtn) {
      mWindow = aWindow;
      Arg = aArg;
      EndRtn = aEndRtn;
      mAnimation = new ColorAnimation();
      mAnimation.From = aStartColor;
      mAnimation.To = aEndColor;
      mAnimation.Completed += myAnimCompleted;
      mAnimation.Duration = new Duration(System.TimeSpan.FromMilliseconds(aDurMs));
      mAnimation.AutoReverse = true;
      // With AutoReverse each repeat runs forward then back: 200 ms and a count of 3 give three
      // 400 ms round trips, 1200 ms in all.
      mAnimation.RepeatBehavior = new RepeatBehavior(aCount);
      // After completion the brush falls back to its base value, aStartColor.
      mAnimation.FillBehavior = FillBehavior.Stop;
      mWindow.Background = new SolidColorBrush(aStartColor);
    }

    public void Begin() {
        // Animates the brush the constructor set, so Begin must follow construction.
        mWindow.Background.BeginAnimation(SolidColorBrush.ColorProperty, mAnimation);
    }

    public static void Blink(Window aWindow, Color aStartColor, Color aEndColor, int aDurMs, int aCount, object aArg, Action<object> aEndRtn) {
      Blinker lBlinker = new Blinker(aWindow, aStartColor, aEndColor, aDurMs, aCount, aArg, aEndRtn);
      lBlinker.Begin();
    }

    /// <summary>
    /// Runs once, after the last repeat.
    /// </summary>
    void myAnimCompleted(object sender, EventArgs e) {
      if(EndRtn != null)
      EndRtn(Arg);
    }
  }
}
