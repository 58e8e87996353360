using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace WpfGameLib {
  /// <summary>
  /// Image loading, sprite-sheet cutting and render transforms for the sprites and the background.
  /// </summary>
  public static class WglUtility {
    /// <summary>
    /// Loads a file path (relative ones are made absolute) or an absolute URI such as a pack URI.
    /// The result keeps its UriSource.
    /// </summary>
    public static BitmapImage BitmapImageFromSource(string aPath) {
      return LoadBitmapImage(aPath, Int32Rect.Empty);
    }

    /// <summary>
    /// Cuts the sheet into aRows x aCols frames of equal size, row by row and left to right in
    /// each row. Each frame is a BitmapImage of its own over the sheet's URI.
    /// </summary>
    public static List<BitmapImage> CreateImageList(string aSheetPath, int aRows, int aCols) {
      BitmapImage lSheet = BitmapImageFromSource(aSheetPath);
      int lWidth = lSheet.PixelWidth / aCols;
      int lHeight = lSheet.PixelHeight / aRows;
      List<BitmapImage> lFrames = new List<BitmapImage>();
      for(int lRow = 0; lRow < aRows; lRow++) {
        for(int lCol = 0; lCol < aCols; lCol++) {
          lFrames.Add(LoadBitmapImage(aSheetPath, new Int32Rect(lCol * lWidth, lRow * lHeight, lWidth, lHeight)));
        }
      }
      return lFrames;
    }

    /// <summary>
    /// A new transform on each call: the element is scaled by aScale (unless aTranslateOnly) about
    /// its top-left corner, then moved by the offsets. aElement is the element that takes it.
    /// </summary>
    public static Transform CreateRenderTransform(UIElement aElement, double aScale, double aOffsetX,
      double aOffsetY, bool aTranslateOnly) {
      TranslateTransform lMove = new TranslateTransform(aOffsetX, aOffsetY);
      if(aTranslateOnly) return lMove;
      TransformGroup lGroup = new TransformGroup();
      lGroup.Children.Add(new ScaleTransform(aScale, aScale));
      lGroup.Children.Add(lMove);
      return lGroup;
    }

    static BitmapImage LoadBitmapImage(string aPath, Int32Rect aSourceRect) {
      Uri lUri;
      if(!Uri.TryCreate(aPath, UriKind.Absolute, out lUri))
        lUri = new Uri(System.IO.Path.GetFullPath(aPath));
      BitmapImage lBi = new BitmapImage();
      lBi.BeginInit();
      lBi.UriSource = lUri;
      lBi.SourceRect = aSourceRect;
      lBi.CacheOption = BitmapCacheOption.OnLoad;
      lBi.EndInit();
      return lBi;
    }
  }
}
