using NLog;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;

namespace WpfGameLib {
  // ------------------------------------------------------------------
  // ------------------------- ImageAnimation -------------------------
  // ------------------------------------------------------------------
  // Moves a list of images one time

  public class ImageAnimation {
    private static Logger logger = LogManager.GetCurrentClassLogger();
    /// <summary>
    /// Items still running. Completion removes them, and the end action fires when the list
    /// empties.
    /// </summary>
    List<ImageMoveItem> mSeqImages;
    object mSeqEndArg;
    Action<object> mSeqEndAction;
    ObjectAnimationUsingKeyFrames mAnimation;

    /// <summary>
    /// One frame animation is built here and shared by every image later played or appended.
    /// </summary>
    public ImageAnimation(List<BitmapImage> aImages, System.TimeSpan aTotalDur, int aMsInc, int aRepeat, bool aAutoReverse) {
      mSeqImages = new List<ImageMoveItem>();
      mAnimation = LoadKeyFramesByImageList(aImages, aTotalDur, aMsInc, aRepeat, aAutoReverse);
      mAnimation.Completed += SequenceImageCompleted;
    }

    /// <summary>
    /// Key times step by aMsFrameIncrement from 0, whatever aTotalDur is. For example, 4 images at
    /// 100 ms give keys 0, 100, 200 and 300, and a 400 ms total holds the last frame for 100 ms.
    /// Keys past aTotalDur never show.
    /// </summary>
    public static ObjectAnimationUsingKeyFrames LoadKeyFramesByImageList(List<BitmapImage> aExplImages, System.TimeSpan aTotalDur, int aMsFrameIncrement, int aRepeat, bool aAutoReverse) {
      ObjectAnimationUsingKeyFrames lAnimation;
      lAnimation = new ObjectAnimationUsingKeyFrames();
      lAnimation.BeginTime = System.TimeSpan.FromSeconds(0);
      lAnimation.Duration = aTotalDur;
      // A repeat of 0 or 1 keeps the single default iteration, and any negative value loops
      // forever. A Forever animation never raises Completed.
      if(aRepeat > 1)
        lAnimation.RepeatBehavior = new RepeatBehavior(aRepeat);
      else if(aRepeat < 0)
        lAnimation.RepeatBehavior = RepeatBehavior.Forever;
      lAnimation.AutoReverse = aAutoReverse;
      int lMs = 0;
      foreach(BitmapImage lBitmapImage in aExplImages) {
        DiscreteObjectKeyFrame lFrame = new DiscreteObjectKeyFrame(lBitmapImage, KeyTime.FromTimeSpan(System.TimeSpan.FromMilliseconds(lMs)));
        lMs += aMsFrameIncrement;
        lAnimation.KeyFrames.Add(lFrame);
      }
      return lAnimation;
    }

    public void SetEnding(Action<object> aSeqEndAction, object aEndArg) {
      mSeqEndAction = aSeqEndAction;
      mSeqEndArg = aEndArg;
    }

    public int GetCount() {
      return mSeqImages.Count;
    }

    // ---------------------------------------------------
    // ------------- Methods ------------------------------
    // ---------------------------------------------------
    // ====================================================
    // === InitAnimation ================== ImageAnimation===
    // ====================================================
    public void InitAnimation(Action<object> aSeqEndAction, object aEndArg) {
      SetEnding(aSeqEndAction, aEndArg);
      mSeqImages.Clear();
    }

    // ======================================================
    // === AddImage
    // ======================================================
    public void AddImage(Image aField) {
      // The move animations are still built. PlayAnimation skips them because the From values are
      // null, so the 10 s duration does not matter.
      mSeqImages.Add(new ImageMoveItem(aField, aField.Name, null, null, null, null, new Duration(System.TimeSpan.FromSeconds(10.0)), SequenceImageCompleted));
    }

    // ======================================================
    // === AddImage
    // ======================================================
    public void AddImage(Image aField, double aFromX, double aToX, double aFromY, double aToY, Duration aDuration) {
      mSeqImages.Add(new ImageMoveItem(aField, aField.Name, aFromX, aToX, aFromY, aToY, aDuration, SequenceImageCompleted));
    }

    // ======================================================
    // === AddImage
    // ======================================================
    public void AddImage(Rectangle aField, double aFromX, double aToX, double aFromY, double aToY, Duration aDuration) {
      mSeqImages.Add(new ImageMoveItem(aField, aField.Name, aFromX, aToX, aFromY, aToY, aDuration, SequenceImageCompleted));
    }

    // ======================================================
    // === PlayAnimation
    // ======================================================
    public void PlayAnimation() {
      logger.Debug("PlayAnimation: starting " + mSeqImages.Count + " images");
      foreach(ImageMoveItem lItem in mSeqImages) {
        // SequenceImageCompleted requires each element's Tag to be the element itself. Otherwise
        // it logs and returns without removing anything.
        lItem.SetTag();
        // The shared frame animation starts on every image at once, each image on its own clock.
        if(mAnimation != null && lItem.mImage != null)
          lItem.BeginFrames(mAnimation);
        // The item ends with the last of its moves begun here.
        lItem.mMovesRunning = (lItem.mFromX.HasValue ? 1 : 0) + (lItem.mFromY.HasValue ? 1 : 0);
        // A move runs only when its start value was given.
        if(lItem.mDoubleAnimationX != null && lItem.mFromX.HasValue)
          lItem.BeginAnimation(Canvas.LeftProperty, lItem.mDoubleAnimationX);
        if(lItem.mDoubleAnimationY != null && lItem.mFromY.HasValue)
          lItem.BeginAnimation(Canvas.TopProperty, lItem.mDoubleAnimationY);
      }
    }

    // ======================================================
    // === StopAnimation
    // ======================================================
    public void StopAnimation() {
      // Passing null removes the animation, and the property falls back to its base value.
      foreach(ImageMoveItem lItem in mSeqImages) {
        if(mAnimation != null && lItem.mImage != null)
          lItem.mImage.BeginAnimation(Image.SourceProperty, null);
        if(lItem.mDoubleAnimationX != null)
          lItem.BeginAnimation(Canvas.LeftProperty, null);
        if(lItem.mDoubleAnimationY != null)
          lItem.BeginAnimation(Canvas.TopProperty, null);
      }
    }

    // ======================================================
    // === AppendAnimation ====================================================
    // ======================================================
    public void AppendAnimation(Image aField) {
      // finds unique animation object for this field
      mSeqImages.Add(new ImageMoveItem(aField, aField.Name, null, null, null, null, new Duration(System.TimeSpan.FromSeconds(10.0)), SequenceImageCompleted));
      aField.Tag = aField; // for identification when it completes
      // Unlike AddImage, this starts the frames at once. Its move animations are not started here.
      mSeqImages[mSeqImages.Count - 1].BeginFrames(mAnimation);
    }

    // ======================================================
    // === AppendAnimation ====================================================
    // ======================================================
    public void AppendAnimation(Image aField, double aFromX, double aToX, double aFromY, double aToY, Duration aDuration) {
      // finds unique animation object for this field
      mSeqImages.Add(new ImageMoveItem(aField, aField.Name, aFromX, aToX, aFromY, aToY, aDuration, SequenceImageCompleted));
      aField.Tag = aField; // for identification when it completes
      mSeqImages[mSeqImages.Count - 1].BeginFrames(mAnimation);
    }

    // ======================================================
    // === SequenceImageCompleted =================================================
    // ======================================================
    private void SequenceImageCompleted(object sender, System.EventArgs e) {
      Image lImage = null;
      // Remove matching image from mSeqImages, if empty then call mSeqEndAction?.Invoke(mSeqEndArg);
      if(mSeqImages.Count < 1) return;
      object lTag;
      string lImageName;
      ImageMoveItem lItemFound;
      // The sender is the item itself for a move, or the image's own clock for its frames.
      ImageMoveItem lSender = mSeqImages.Find(x => x == sender || x.mFrameClock == sender);
      if(lSender == sender)
        --lSender.mMovesRunning;
      // An item ends with its last move, or with its frames when none of its moves runs.
      if(lSender != null && lSender.mMovesRunning > 0) return;
      if(lSender?.mImage != null) {
        lTag = lSender.mImage.Tag;
        // prevent multiple animations from interacting, see if this image already callback already happened
        lImage = lTag as Image;
        if(lImage == null) {
          logger.Error("SequenceImageCompleted: Tag is not an image");
          return;
        }
        lImageName = lImage.Name;
        // Matches by reference, not by name.
        lItemFound = mSeqImages.Find(x => x.mImage == lImage);
      }
      else if(lSender?.mShape != null) {
        lTag = lSender.mShape.Tag;
        // prevent multiple animations from interacting, see if this image already callback already happened
        Rectangle lRect = lTag as Rectangle;
        if(lRect == null) {
          logger.Error("SequenceImageCompleted: Tag is not an Rectangle");
          return;
        }
        lImageName = lRect.Name;
        lItemFound = mSeqImages.Find(x => x.mShape == lRect);
      }
      else {
        lImageName = "unknown";
        lTag = null;
        lItemFound = null;
      }

      if(lItemFound != null) {
        logger.Debug("SequenceImageCompleted: Removing image '" + lImageName + "' from mSeqImages");
        mSeqImages.Remove(lItemFound);
      }
      else {
        logger.Debug("SequenceImageCompleted: Image '" + lImageName + "' is not in the list, continuing");
      }

      // Only images have frames to clear; shapes have no Source.
      if(mAnimation != null)
        if(lImage != null)
          lImage.BeginAnimation(Image.SourceProperty, null);
      if(lItemFound != null && lItemFound.mDoubleAnimationX != null)
        lItemFound.BeginAnimation(Canvas.LeftProperty, null);
      if(lItemFound != null && lItemFound.mDoubleAnimationY != null)
        lItemFound.BeginAnimation(Canvas.TopProperty, null);
      // Runs only after the last item has been removed.
      if(mSeqImages.Count <= 0) {
        logger.Debug("SequenceImageCompleted: Source='" + lImageName + "', invoking final mSeqEndArg='" + mSeqEndArg?.ToString() + "'");
        mSeqEndAction?.Invoke(mSeqEndArg);
      }
    }
  }

  // -------------------------------------------
  // ------------- ImageMoveItem ---------------
  // -------------------------------------------
  // contains the animation parameters for one image/sasi
  public class ImageMoveItem {
    public Image mImage;
    public Shape mShape;
    public string mName; // useful for debugging
    public double? mFromX;
    public double? mToX;
    public DoubleAnimation mDoubleAnimationX;
    public double? mFromY;
    public double? mToY;
    public DoubleAnimation mDoubleAnimationY;
    public AnimationClock mFrameClock;
    public int mMovesRunning;

    /// <summary>
    /// An image takes precedence over a shape. With neither set, nothing happens.
    /// </summary>
    public void BeginAnimation(DependencyProperty aProperty, AnimationTimeline aTimeLine) {
      if(mImage != null)
        mImage.BeginAnimation(aProperty, aTimeLine);
      else if(mShape != null)
        mShape.BeginAnimation(aProperty, aTimeLine);
    }

    /// <summary>
    /// Gives the image its own clock of the shared frame animation; that clock is the sender of
    /// the animation's Completed for this image.
    /// </summary>
    public void BeginFrames(AnimationTimeline aFrames) {
      mFrameClock = aFrames.CreateClock();
      mImage.ApplyAnimationClock(Image.SourceProperty, mFrameClock);
    }

    public void SetTag() {
      if(mImage != null)
        mImage.Tag = mImage;
      else if(mShape != null)
        mShape.Tag = mShape;
    }

    /// <summary>
    /// The positions are 0, not null, but no move animations are created. The null animation checks
    /// in PlayAnimation and StopAnimation therefore skip moves for this item.
    /// </summary>
    public ImageMoveItem() {
      mImage = null;
      mShape = null;
      mName = null;
      mFromX = 0.0;
      mToX = 0.0;
      mFromY = 0.0;
      mToY = 0.0;
      mDoubleAnimationX = null;
      mDoubleAnimationY = null;
    }

    public ImageMoveItem(Image aImage, string aName, double? aFromX, double? aToX, double? aFromY, double? aToY, Duration aDuration, System.Action<object, System.EventArgs> sequenceImageCompleted) {
      mShape = null;
      mImage = aImage;
      mName = aName;
      mFromX = aFromX;
      mToX = aToX;
      mFromY = aFromY;
      mToY = aToY;
      SetupDoubleAnimation(aFromX, aToX, aFromY, aToY, aDuration, sequenceImageCompleted);
    }

    /// <summary>
    /// Both animations are always created, even with null From/To, and both report to the handler.
    /// An item that moves on both axes raises completion twice; the handler waits for both.
    /// </summary>
    private void SetupDoubleAnimation(double? aFromX, double? aToX, double? aFromY, double? aToY, Duration aDuration, System.Action<object, System.EventArgs> sequenceImageCompleted) {
      // translation
      mDoubleAnimationX = new DoubleAnimation {
        From = aFromX,
        To = aToX,
        Duration = aDuration,
        AutoReverse = false,
        FillBehavior = FillBehavior.Stop // need this else animation will magically restart after once completed
      };
      // The item is the sender, so the handler knows whose move completed.
      mDoubleAnimationX.Completed += (s, e) => sequenceImageCompleted(this, e);
      mDoubleAnimationY = new DoubleAnimation {
        From = aFromY,
        To = aToY,
        Duration = aDuration,
        AutoReverse = false,
        FillBehavior = FillBehavior.Stop    // need this else animation will magically restart after once completed
      };
      mDoubleAnimationY.Completed += (s, e) => sequenceImageCompleted(this, e);
    }

    public ImageMoveItem(Shape aShape, string aName, double? aFromX, double? aToX, double? aFromY, double? aToY, Duration aDuration, System.Action<object, System.EventArgs> sequenceImageCompleted) {
      mImage = null;
      mShape = aShape;
      mName = aName;
      mFromX = aFromX;
      mToX = aToX;
      mFromY = aFromY;
      mToY = aToY;
      SetupDoubleAnimation(aFromX, aToX, aFromY, aToY, aDuration, sequenceImageCompleted);
    }

    // for debugging only
    public override string ToString() {
      return "Img=" + mImage?.Name + ", mName='" + mName + "', fX=" + mFromX + ", tX=" + mToX + ", fY=" + mFromY + ", tY=" + mToY;
    }

  }
}
