/*
 * Wraps one sprite template (a shape, label, image or bitmap) together with an optional
 * sprite-sheet frame animation and a list of SpriteAnimatedProperty animations. Adding it to a
 * RectCanvas places a freshly named clone and records that name in TaggedName, and the Begin
 * methods later look the clone up by that name to start animations on it. Every child animation
 * reports back through ActionOnEnding, which waits until no property animation is ACTIVE. It then
 * ends and clears them all, marks the sprite INACTIVE and fires the sprite's own end action.
 */
using System;
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Windows;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using System.IO;
//Add reference to core .NET assembly: WindowsBase.dll
//Add reference to .NET assembly: PresentationCore.dll, PresentationFramework.dll 
//Add using directives

namespace WpfGameLib
	{
	public class SpriteAnimatedSequenceImage
		{
        private static NLog.Logger logger = NLog.LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Shared by all instances and pre-incremented, so the first tagged clone gets id 1. Each
        /// CreatedTaggedImage or CreatedTaggedShape call consumes one id, as does a
        /// CreatedTaggedLabel call with a non-null label.
        /// </summary>
        private static int NextId = 0;
		private List<BitmapImage> mSheetImages;

		private Image mImage;
        private BitmapImage mBitmapImage;
		private ImageAnimation mSheetAnimation;

        /// <summary>
        /// Starts ACTIVE in every constructor. The owning list may overwrite it, and ActionOnEnding
        /// sets it INACTIVE once all property animations have finished.
        /// </summary>
        public SpriteAnimatedProperty.AnimStates Active;
        private List<SpriteAnimatedProperty> mSapList;
        private Shape mShape;
        private Label mLabel;
        private object mSeqEndArg;
        private Action<object> mSeqEndAction;
        
        public string Name, TaggedName;
	    /// <summary>
	    /// Animated sprite from a sheet: the sheet path with its row and column counts yields the
	    /// frame list for an ImageAnimation, and the first-frame bitmap becomes the template that
	    /// AddImageToCanvas clones.
	    /// </summary>
	    public SpriteAnimatedSequenceImage(string aSheetPath, string aFirstImagePath,
            string aName, 
			int aSheetRows, int aSheetCols,
			TimeSpan aTotalDuration, int aMsPerFrame,
			int aNumRepeats, bool aAutoReverse)
		    {
		    mSheetImages = WglUtility.CreateImageList(aSheetPath, aSheetRows, aSheetCols);
		    mSheetAnimation = new ImageAnimation(mSheetImages, aTotalDuration, aMsPerFrame, aNumRepeats, aAutoReverse);
            mSheetAnimation.SetEnding(ActionOnEnding, "keyframe");
            mShape = null;
            mLabel = null;
            
            Name = aName;
            TaggedName = null;
            Active = SpriteAnimatedProperty.AnimStates.ACTIVE;
            mBitmapImage = WglUtility.BitmapImageFromSource(aFirstImagePath);
            mImage = null;
            mSapList = new List<SpriteAnimatedProperty>();
            }

        /// <summary>
        /// Uses the first non-null template in the order shape, label, image, bitmap. An element
        /// whose Width was never set reports NaN rather than 0, and 0 comes only when no template
        /// exists.
        /// </summary>
        public double GetWidth()
            {
            if (mShape != null) return mShape.Width;
            else if (mLabel != null) return mLabel.Width;
            else if (mImage != null) return mImage.Width;
            else if (mBitmapImage != null) return mBitmapImage.Width;
            else return 0;
            }

        public double GetHeight()
            {
            if (mShape != null) return mShape.Height;
            else if (mLabel != null) return mLabel.Height;
            else if (mImage != null) return mImage.Height;
            else if (mBitmapImage != null) return mBitmapImage.Height;
            else return 0;
            }


		/// <summary>
		/// Like the sheet-path constructor, but the template is an existing Image whose Name is
		/// reused and whose Source is given to each canvas clone.
		/// </summary>
		public SpriteAnimatedSequenceImage(string aSheetPath,
			Image aFirstImage,
			int aSheetRows, int aSheetCols,
			TimeSpan aTotalDuration, int aMsPerFrame,
			int aNumRepeats, bool aAutoReverse)
		    {
		    mSheetImages = WglUtility.CreateImageList(aSheetPath, aSheetRows, aSheetCols);
		    mSheetAnimation = new ImageAnimation(mSheetImages, aTotalDuration, aMsPerFrame, aNumRepeats, aAutoReverse);
            mSheetAnimation.SetEnding(ActionOnEnding, "keyframe");
            mShape = null;
            mLabel = null;

            Name = aFirstImage.Name;
            TaggedName = null;
            Active = SpriteAnimatedProperty.AnimStates.ACTIVE;
            mBitmapImage = null;
            mImage = aFirstImage;
            mSapList = new List<SpriteAnimatedProperty>();
            }

        /// <summary>
        /// Creates its tagged image at once, consuming an id, so Name and TaggedName hold the
        /// generated name before anything is on a canvas. mBitmapImage stays set, so a later
        /// AddAnimationToCanvas makes a second clone with its own id.
        /// </summary>
        public SpriteAnimatedSequenceImage(string aFirstImagePath, string aName)
            {//static image (cf. animated image)
            mBitmapImage = WglUtility.BitmapImageFromSource(aFirstImagePath);
            mImage = CreatedTaggedImage(aName, mBitmapImage);
            TaggedName = mImage.Name;
            mSheetImages = null;
            Name = mImage.Name;
            Active = SpriteAnimatedProperty.AnimStates.ACTIVE;
            mSheetAnimation = null;

            mShape = null;
            mLabel = null;
            mSapList = new List<SpriteAnimatedProperty>();
            }

        /// <summary>
        /// The given shape is the template. Canvas clones are built by CreatedTaggedShape, while
        /// GetShape, SetFill and ToRectangle act on this template, not on a clone.
        /// </summary>
        public SpriteAnimatedSequenceImage(Shape aLine)
            {
            mLabel = null;
            mShape = aLine;
            Name = aLine.Name;
            TaggedName = null;
            Active = SpriteAnimatedProperty.AnimStates.ACTIVE;

            mBitmapImage = null;
            mImage = null;
            mSheetImages = null;
            mSheetAnimation = null;
            mSapList = new List<SpriteAnimatedProperty>();
            }

        /// <summary>
        /// Label template; AddLabelToCanvas copies its content, fonts and brushes into each clone.
        /// </summary>
        public SpriteAnimatedSequenceImage(Label aLabel)
            {
            mShape = null;
            mLabel = aLabel;
            Name = aLabel.Name;
            Active = SpriteAnimatedProperty.AnimStates.ACTIVE;
            TaggedName = null;

            mBitmapImage = null;
            mImage = null;
            mSheetImages = null;
            mSheetAnimation = null;
            mSapList = new List<SpriteAnimatedProperty>();
            }

        public void SetEnding(Action<object> aSeqEndAction, object aEndArg)
            {
            // Replaces any earlier end action; SpriteAnimatedSequenceList.AddToItems calls this to
            // route the sprite's end to the list.
            mSeqEndAction = aSeqEndAction;
            mSeqEndArg = aEndArg;
            if (mSheetAnimation != null)
                {
                // The sheet animation keeps its "keyframe" routing through ActionOnEnding, so its
                // end is held back while any property animation is still ACTIVE.
                mSheetAnimation.SetEnding(ActionOnEnding, "keyframe");
                }
            }

        /// <summary>
        /// Called with "keyframe" by the sheet animation and with "doubleN" by each property
        /// animation. A property animation has already set itself INACTIVE before calling here.
        /// With two ACTIVE animations, the first call counts 1 and does nothing, and the second
        /// counts 0, ends and clears the list, and fires the end action. INFINITE entries are never
        /// counted, and every call that finds zero ACTIVE fires the end action, including a
        /// keyframe end with an empty list.
        /// </summary>
        public void ActionOnEnding(object aCaller)
            {
            string caller = aCaller as string;
            int activeCount = GetActiveCount();
            logger.Debug("Sasi.ActionOnEnding: caller='" + (caller ?? "null") + "', activeCount=" + activeCount);
            if (activeCount < 1)
                {
                // Ending the list also stops INFINITE animations, which would otherwise repeat
                // without end.
                ClearSapList();
                Active = SpriteAnimatedProperty.AnimStates.INACTIVE;
                if (mSeqEndAction != null) mSeqEndAction(mSeqEndArg);
                }
            }

        private void ClearSapList()
            {
            foreach (SpriteAnimatedProperty sap in mSapList)
                {
                sap.End();
                }
            mSapList.Clear();
            }

        private int GetActiveCount()
            {
            int activeCount=0;
            foreach (SpriteAnimatedProperty sap in mSapList)
                {
                if (sap.Active == SpriteAnimatedProperty.AnimStates.ACTIVE) ++activeCount;
                }
            return activeCount;
            }

        /// <summary>
        /// Each added animation routes its end to ActionOnEnding with a name taken from the list
        /// size at that moment; for example, the third one added is "double2". It does not start
        /// until a BeginDoubleAnimation call.
        /// </summary>
        public void AddDoubleAnimation(double aFrom, double aTo,
			TimeSpan aDur, bool aAutoReverse, int aCount,
			DependencyProperty aDp, FillBehavior aFill = FillBehavior.Stop)
            {
            SpriteAnimatedProperty sap = new SpriteAnimatedProperty(
                aFrom, aTo, aDur, aAutoReverse, aCount, aDp, aFill);
            String name = "double" + mSapList.Count;
            logger.Debug("AddDoubleAnimation: From=" + aFrom + ", To=" + aTo + ", name=" + name);
            sap.SetEnding(ActionOnEnding, name);
            mSapList.Add(sap);
            }

        /// <summary>
        /// Looks up the current canvas clone by TaggedName, trying shape, then image, then line,
        /// and starts every property animation on the first match. With no match nothing starts, so
        /// this must follow an AddAnimationToCanvas call that set TaggedName.
        /// </summary>
        public void BeginDoubleAnimation(RectCanvas gc)
            {
            Shape sh = gc.FindShape(TaggedName, true);
            if (sh != null)
                {
                logger.Debug("Sasi.BeginDoubleAnimation:2: sh=" + sh.Name + " start animation");
                BeginDoubleAnimation(sh);
                return;
                }
            Image im = gc.FindImage(TaggedName, true);
            if (im != null)
                {
                logger.Debug("Sasi.BeginDoubleAnimation:2: im=" + im.Name + " start animation");
                BeginDoubleAnimation(im);
                return;
                }
            Line li = gc.FindLine(TaggedName, true);
            if (li != null)
                {
                logger.Debug("Sasi.BeginDoubleAnimation:2: li=" + li.Name + " start animation");
                BeginDoubleAnimation(li);
                return;
                }
            }

        /// <summary>
        /// Starting each animation marks the finite ones ACTIVE, which is what ActionOnEnding later
        /// counts.
        /// </summary>
        public void BeginDoubleAnimation(Image aImage)
            {
            foreach (SpriteAnimatedProperty sap in mSapList)
                {
                logger.Debug("BeginDoubleAnimation(Image):1: Active=" + sap.Active);
                sap.Begin(aImage);
                }
            }

        public void BeginDoubleAnimation(Shape aShape)
            {
            foreach (SpriteAnimatedProperty sap in mSapList)
                {
                logger.Debug("BeginDoubleAnimation(Shape " + aShape.Name + "):1: Active=" + sap.Active);
                sap.Begin(aShape);
                }
            }

        /// <summary>
        /// A Line is a Shape, so each call goes to SpriteAnimatedProperty.Begin(Shape).
        /// </summary>
        public void BeginDoubleAnimation(Line aLine)
            {
            foreach (SpriteAnimatedProperty sap in mSapList)
                {
                logger.Debug("BeginDoubleAnimation(Line " + aLine.Name + "):1: Active=" + sap.Active);
                sap.Begin(aLine);
                }
            }

        /// <summary>
        /// Stops every property animation without firing the end action, because End alone never
        /// calls it; the sprite's own Active is left as it was.
        /// </summary>
        public void ClearDoubleAnimation()
            {
            foreach (SpriteAnimatedProperty sap in mSapList)
                {
                sap.End();
                }
            mSapList.Clear();
            }

        /// <summary>
        /// Replaces the sheet frames without calling SetEnding, so this animation has no "keyframe"
        /// routing back to ActionOnEnding until SetEnding or BeginKeyFrameAnimation gives it one.
        /// </summary>
        public bool SetKeyFrameAnimation(string aSheetPath, int aSheetRows, int aSheetCols,
			TimeSpan aTotalDuration,
			int aMsPerFrame, int aNumRepeats, bool aAutoReverse)
		    {
		    mSheetImages = WglUtility.CreateImageList(aSheetPath, aSheetRows, aSheetCols);
		    mSheetAnimation = new ImageAnimation(mSheetImages, aTotalDuration, aMsPerFrame, aNumRepeats, aAutoReverse);
		    return true;
            }

        /// <summary>
        /// After this, every BeginKeyFrameAnimation overload returns without starting anything, and
        /// AddImageToCanvas no longer hands clones to a frame animation.
        /// </summary>
        public void ClearKeyFrameAnimation()
            {
            if (mSheetAnimation != null) mSheetAnimation.StopAnimation();
            mSheetImages = null;
            mSheetAnimation = null;
            }


        /// <summary>
        /// Runs aEndDie1 with aEndDieArg once a one-second opacity fade on a throwaway 1 by 1
        /// rectangle completes. The rectangle goes on the canvas at (-5000, -5000) under a "junk_N"
        /// name, which AddShapeToCanvas stores in TaggedName so FindShape can return the added
        /// clone. The animation must be added before it starts, and SetEnding only needs to come
        /// before completion.
        /// </summary>
        public static void AllowDrawComplete(RectCanvas aCanvas, Object aEndDieArg, Action<object> aEndDie1)
        {
            string errmsg;
            Rectangle rect = new Rectangle() { Height = 1, Width = 1 };
            SpriteAnimatedSequenceImage junkr = new SpriteAnimatedSequenceImage(rect);

            junkr.AddDoubleAnimation(1, 0, new TimeSpan(0, 0, 1), false, 1, Control.OpacityProperty, FillBehavior.Stop);
            junkr.AddShapeToCanvas(aCanvas, "junk", -5000, -5000, null, out errmsg);
            Shape junksh = aCanvas.FindShape(junkr.TaggedName, true);
            junkr.SetEnding(aEndDie1, aEndDieArg);
            junkr.BeginDoubleAnimation(junksh);
        }
        /// <summary>
        /// Sets the fill of the template mShape, not of any canvas clone; UpdateCanvasFill is what
        /// copies a template fill to the canvas rectangle.
        /// </summary>
        public void SetShapeImageSource(BitmapImage aBi)
        {
            ImageBrush ib1 = new ImageBrush { ImageSource = aBi };
            mShape.Fill = ib1;
        }

        /// <summary>
        /// Searches by the caller's name instead of TaggedName; if no image is found, nothing
        /// starts.
        /// </summary>
        public void BeginKeyFrameAnimation(RectCanvas aCanvas, string aStartOfName)
            {
            Image image = aCanvas.FindImage(aStartOfName, true);
            if (image != null) BeginKeyFrameAnimation(image);
            }

        public void BeginKeyFrameAnimation(RectCanvas aCanvas)
            {
            Image image = aCanvas.FindImage(TaggedName, true);
            if (image != null) BeginKeyFrameAnimation(image);
            }

        public void BeginKeyFrameAnimation(Image aSequence)
            {
            // Starts only when the sheet animation holds no target images yet, so a second call
            // while it is playing does nothing, and so does a sprite with no sheet animation.
            if (mSheetAnimation != null && mSheetAnimation.GetCount()<1 && aSequence != null)
                {
                mSheetAnimation.InitAnimation(ActionOnEnding, "keyframe");
                mSheetAnimation.AddImage(aSequence);
                mSheetAnimation.PlayAnimation();
                }
            }

        /// <summary>
        /// Same as the single-image overload, but targets every image in the list; a null or empty
        /// list starts nothing.
        /// </summary>
        public void BeginKeyFrameAnimations(List<Image> aSequence)
            {
            if (mSheetAnimation != null && mSheetAnimation.GetCount()<1 && aSequence != null && aSequence.Count>0)
                {
                mSheetAnimation.InitAnimation(ActionOnEnding, "keyframe");
                foreach (Image im in aSequence) mSheetAnimation.AddImage(im);
                mSheetAnimation.PlayAnimation();
                }
            }

        /// <summary>
        /// Dispatches on whichever template the constructor set. Each path clones it, updates
        /// TaggedName to the clone's generated name, removes a matching element already on the
        /// canvas, and adds the clone at (aX, aY) with the optional z level.
        /// </summary>
        public bool AddAnimationToCanvas(RectCanvas gc, String aHeader, double aX, double aY, int? aZLevel, out String errmsg)
            {
            if (mBitmapImage != null || mImage != null)
                {
                //image is animated (from multiple images), append this latest image to the animation
                return AddImageToCanvas(gc, aHeader, aX, aY, aZLevel, out errmsg);
                }
            else if (mShape != null)
                {
                return AddShapeToCanvas(gc, aHeader, aX, aY, aZLevel, out errmsg);
                }
            else if (mLabel != null)
                {
                return AddLabelToCanvas(gc, aHeader, aX, aY, aZLevel, out errmsg);
                }
            else
                {
                errmsg = "No non-null image types";
                return false;
                }
            }

        private bool AddShapeToCanvas(RectCanvas gc, String aHeader, double aX, double aY, int? aZLevel, out String errmsg)
            {
            // TaggedName now names the newest clone, so later BeginDoubleAnimation,
            // UpdateCanvasFill and SetRenderTransform calls target it.
            Shape clone = CreatedTaggedShape(aHeader, mShape);
            TaggedName = clone.Name;
            Shape alreadyAdded = gc.FindShape(TaggedName, true);
            if (alreadyAdded != null) gc.RemoveShape(alreadyAdded);
            return gc.AddShapeToCanvas(clone, aX, aY, aZLevel, out errmsg);
            }

        private bool AddLabelToCanvas(RectCanvas gc, String aHeader, double aX, double aY, int? aZLevel, out String errmsg)
            {
            Label clone = CreatedTaggedLabel(aHeader, mLabel);
            TaggedName = clone.Name;
            Label alreadyAdded = gc.FindLabel(aHeader, true);
            if (alreadyAdded != null) gc.RemoveLabel(alreadyAdded);
            return gc.AddLabelToCanvas(clone, aX, aY, aZLevel, out errmsg);
            }

        private bool AddImageToCanvas(RectCanvas gc, String aHeader, double aX, double aY, int? aZLevel, out String errmsg)
            {
            // A bitmap template wins over an Image template. For example, with header "ship" and
            // the counter at 4, the bitmap clone is named "ship_5" but the Image clone "ship5".
            Image clone = mBitmapImage != null ? CreatedTaggedImage(aHeader, mBitmapImage) : CreatedTaggedImage(aHeader, mImage);
            TaggedName = clone.Name;
            if (mSheetAnimation != null)
                {
                mSheetAnimation.AppendAnimation(clone);
                }
            Image alreadyAdded = gc.FindImage(TaggedName, true);
            if (alreadyAdded != null) gc.RemoveImage(alreadyAdded);
            return gc.AddImageToCanvas(clone, aX, aY, aZLevel, out errmsg);
            }

        public Shape GetShape()
            {
            return mShape;
            }

        public static Image CreatedTaggedImage(String aName, BitmapImage aBitmapImage)
            {
            Image im = new Image { Source = aBitmapImage };
            im.Tag = ++NextId;
            im.Name = aName + "_" + NextId;
            return im;
            }

        public static Image CreatedTaggedImage(String aName, Image aImage)
            {
            Image im = new Image { Source = aImage.Source };
            im.Tag = ++NextId;
            im.Name = aName + NextId;
            return im;
            }

        /// <summary>
        /// Lines are rebuilt from stroke, thickness and endpoints only. Rectangles and ellipses go
        /// through RectCanvas.Clone, and each result gets the next id in Tag and the header plus
        /// "_" plus that id as Name.
        /// </summary>
        private Shape CreatedTaggedShape(String aHeader, Shape aShape)
            {
            Line toline = aShape as Line;
            if (toline != null)
                {
                Line line = new Line //Create line
                    {
                        Stroke = toline.Stroke,
                        Tag = ++NextId,
                        Name = aHeader + "_" + NextId,
                        X1 = toline.X1,
                        Y1 = toline.Y1,
                        X2 = toline.X2,
                        Y2 = toline.Y2,
                        StrokeThickness = toline.StrokeThickness
                    };
                return line;
                }
            Rectangle torect = aShape as Rectangle;
            if (torect != null)
                {
                Rectangle rect = RectCanvas.Clone(torect);
                rect.Tag = ++NextId;
                rect.Name = aHeader + "_" + NextId;
                return rect;
                }
            Ellipse toell = aShape as Ellipse;
            if (toell != null)
                {
                Ellipse ell = RectCanvas.Clone(toell);
                ell.Tag = ++NextId;
                ell.Name = aHeader + "_" + NextId;
                return ell;
                }
            // Other shapes, such as Polygon and Path, are copied the same way.
            Shape other = RectCanvas.Clone(aShape);
            other.Tag = ++NextId;
            other.Name = aHeader + "_" + NextId;
            return other;
            }

        /// <summary>
        /// A null template returns null without consuming an id. Otherwise content, font settings
        /// and both brushes are copied, but size and position are not.
        /// </summary>
        private Label CreatedTaggedLabel(String aHeader, Label aLabel)
            {
            if (aLabel != null)
                {
                Label label = new Label
                    {
                        Tag = ++NextId,
                        Name = aHeader + "_" + NextId,
                        Content = aLabel.Content,
                        FontFamily = aLabel.FontFamily,
                        FontSize = aLabel.FontSize,
                        FontWeight = aLabel.FontWeight,
                        FontStretch = aLabel.FontStretch,
                        FontStyle = aLabel.FontStyle,
                        Foreground = aLabel.Foreground,
                        Background = aLabel.Background,
                    };
                return label;
                }
            return null;
            }

        /// <summary>
        /// Sizes the template to the bitmap's width and height and fills it with the bitmap. aBi
        /// needs a UriSource, because its file name goes into the template's Tag and replaces
        /// whatever was there.
        /// </summary>
        public void SetFill(BitmapImage aBi)
            {
            if (mShape == null) return;
            ImageBrush ib1 = new ImageBrush { ImageSource = aBi };
            mShape.Tag = "SetOurFill() '" + System.IO.Path.GetFileName(aBi.UriSource.ToString()) + "'";
            mShape.Width = aBi.Width;
            mShape.Height = aBi.Height;
            mShape.Fill = ib1;
            }

        /// <summary>
        /// Copies the template's size and fill to the canvas rectangle named TaggedName, so calling
        /// SetFill and then this refreshes what is drawn. A non-rectangle clone or a missing clone
        /// is left alone.
        /// </summary>
        public void UpdateCanvasFill(RectCanvas aCanvas)
            {
            if (mShape == null) return;
            Rectangle topfill = aCanvas.FindRectangle(TaggedName, true);
            if (topfill == null) return;
            topfill.Width = mShape.Width;
            topfill.Height = mShape.Height;
            topfill.Fill = mShape.Fill;
            }

        public Rectangle ToRectangle()
            {
            return mShape as Rectangle;
            }

        /// <summary>
        /// Only a Rectangle clone found by TaggedName gets the transform; the scale and offset
        /// arguments pass straight to WglUtility.CreateRenderTransform.
        /// </summary>
        public void SetRenderTransform(RectCanvas aCanvas, double aBackScaleFactor, double aBackOffsetX, double aBackOffsetY, bool aTranslateOnly)
            {
            Rectangle rect = aCanvas.FindRectangle(TaggedName, true);
            if (rect == null) return;
            rect.RenderTransform = WglUtility.CreateRenderTransform(rect, aBackScaleFactor, aBackOffsetX, aBackOffsetY, aTranslateOnly);
            }
		}
	}
