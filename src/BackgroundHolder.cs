/*
 * Holds one shared background Rectangle in a static field and reads or sets its render transform,
 * canvas position and rendered size. Init must run before the other methods, because they all
 * dereference that field. PointD is a small double-precision point with value equality and a
 * conversion to a WPF Point.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Shapes;

namespace WpfGameLib {
  public static class BackgroundHolder {
    public static Rectangle mBackgroundRect;

    static BackgroundHolder() {
      mBackgroundRect = null;
    }

    /// <summary>
    /// Replaces any earlier rectangle; every later call works on this one.
    /// </summary>
    public static void Init(Rectangle aBackgroundRect) {
      mBackgroundRect = aBackgroundRect;

    }

    public static void SetRenderTransform(double aBackScaleFactor, double aBackOffsetX,
      double aBackOffsetY, bool aTranslateOnly) {
      // The whole RenderTransform is replaced on each call, not combined with the previous one.
      mBackgroundRect.RenderTransform = WglUtility.CreateRenderTransform(mBackgroundRect,
        aBackScaleFactor, aBackOffsetX, aBackOffsetY, aTranslateOnly);
    }

    public static PointD GetPosition() {
      // Canvas.GetLeft and GetTop return NaN when the attached property was never set.
      double left = Canvas.GetLeft(mBackgroundRect);
      double top = Canvas.GetTop(mBackgroundRect);
      return new PointD(left, top);
    }

    public static Size GetRenderSize() {
      return mBackgroundRect.RenderSize;
    }
  }

  // ---------------------------------------------------------
  // ------------------------ D point ------------------------
  // ---------------------------------------------------------
  public struct PointD {
    public double X;
    public double Y;
    public PointD(double x, double y) {
      X = x; Y = y;
    }

    public Point ToPoint() {
      // The cast truncates toward zero, so (2.7, -2.7) becomes (2, -2).
      return new Point((int)X, (int)Y);
    }

    public override bool Equals(object obj) { return (obj is PointD) && this == (PointD)obj; }
    /// <summary>
    /// Equal points give equal hashes, and (X, Y) hashes the same as (Y, X).
    /// </summary>
    public override int GetHashCode() { return X.GetHashCode() ^ Y.GetHashCode(); }

    public static bool operator ==(PointD a, PointD b) {
      return (a.X == b.X) && (a.Y == b.Y);
    }
    public static bool operator !=(PointD a, PointD b) {
      return !(a == b);
    }
  }
}
