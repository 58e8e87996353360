/*
 * Manages a WPF canvas whose children are named rectangles, lines, images, shapes and labels, for
 * sprites and map drawing. Callers create elements with the static factories (image-filled
 * rectangles, lines, brushes) and then place them with the Add methods. The Add methods reject a
 * second child whose name prefix-matches one already present, then set Canvas.Left, Canvas.Top and
 * an optional ZIndex. Sprite objects are located by their TaggedName through the Find methods,
 * which drive the Remove, SetPosition and SetZIndex helpers. Map coordinates are shifted by the
 * BackgroundHolder offset, and the logging helpers dump every child with its position.
 */
using NLog;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using System.Xml;

namespace WpfGameLib
{
    /// <summary>
    /// Canvas subclass whose Children collection is the only state; every lookup is a linear scan
    /// over it, so the cost grows with the number of children.
    /// </summary>
    public class RectCanvas : Canvas
    {
        /// <summary>
        /// Shared by all instances; Logit and LogitDetailToString both check its enabled levels.
        /// </summary>
        private static Logger logger = LogManager.GetCurrentClassLogger();

        public RectCanvas() { }

        /// <summary>
        /// Keeps only the rectangles and lines whose names appear exactly in aKeepNames, and leaves
        /// every other child type in place. With an empty list, all rectangles and lines are
        /// removed.
        /// </summary>
        public void RemoveUnusedChildren(List<string> aKeepNames)
        {
            // Walks backwards so that RemoveAt(i) shifts only children that have already been
            // visited, and no index is skipped.
            for (int i = this.Children.Count - 1; i >= 0; i--)
            {
                Rectangle rect = this.Children[i] as Rectangle;
                if (rect != null)
                {
                    // Exact string equality here, unlike the prefix matching the Find methods use
                    // by default.
                    if (aKeepNames.Find(x => x == rect.Name) == null)
                    {
                        this.Children.RemoveAt(i);
                    }
                    continue;
                }

                Line line = this.Children[i] as Line;
                if (line != null)
                {
                    if (aKeepNames.Find(x => x == line.Name) == null)
                    {
                        this.Children.RemoveAt(i);
                    }
                    continue;
                }
            }
        }

        /// <summary>
        /// Loads the bitmap at aPackImagesPath + "/" + aImagePathSegment and names the rectangle
        /// aPrefix + "_" + aId. aRslt is set even when the add is refused, so the caller still gets
        /// the created rectangle.
        /// </summary>
        public bool AddRect(string aPackImagesPath, string aImagePathSegment, string aPrefix, int aId, int? aZlevel, double? aXPos, double? aYPos, out string aErrmsg, out Rectangle aRslt)
        {
            aRslt = CreateImageRectangle(aPackImagesPath, aImagePathSegment, aPrefix, aId);
            return AddRect(aRslt, aZlevel, aXPos, aYPos, out aErrmsg);
        }

        /// <summary>
        /// Wraps an already loaded bitmap in a rectangle named aName, then places it through the
        /// shared AddRect overload below.
        /// </summary>
        public bool AddRect(BitmapImage aBi, string aTag, string aName, int? aZlevel, double? aXPos, double? aYPos, out string aErrmsg, out Rectangle aRslt)
        {
            aRslt = CreateImageRectangle(aBi, aTag, aName);
            return AddRect(aRslt, aZlevel, aXPos, aYPos, out aErrmsg);
        }

        /// <summary>
        /// The common placement path for rectangles. Positions are cast to int, so they are
        /// truncated: an X of 10.7 becomes 10. A null coordinate leaves that Canvas attached
        /// property at its default NaN, and the canvas then lays the element out at 0.
        /// </summary>
        public bool AddRect(Rectangle aRect, int? aZlevel, double? aXPos, double? aYPos, out string aErrmsg)
        {
            if (aRect == null)
            {
                aErrmsg = "null rectangle passed";
                return false;
            }
            // The default prefix match also counts longer names: with "coin_10" already on the
            // canvas, adding "coin_1" is refused, because "coin_10".StartsWith("coin_1") is true.
            Rectangle inuse = this.FindRectangle(aRect.Name);
            if (inuse != null)
            {
                aErrmsg = "rectangle '" + aRect.Name + "' already on canvas";
                return false;
            }
            // The child is added before its attached position and ZIndex are set. A refused
            // rectangle never reaches this line, so it is never added.
            this.Children.Add(aRect);
            if (aXPos.HasValue) SetLeft(aRect, (int)aXPos.Value);
            if (aYPos.HasValue) SetTop(aRect, (int)aYPos.Value);
            if (aZlevel.HasValue) Panel.SetZIndex(aRect, aZlevel.Value);
            aErrmsg = null;
            return true;
        }

        public void Clear()
        {
            this.Children.Clear();
        }

        /// <summary>
        /// Adds an existing Image at an exact position without truncation. The ZIndex is changed
        /// only when aZLevel has a value.
        /// </summary>
        public bool AddImageToCanvas(Image aImage, double aXPos, double aYPos, int? aZLevel, out string aErrmsg)
        {
            if (aImage == null)
            {
                aErrmsg = "null line passed";
                return false;
            }
            // Duplicate check by name prefix, as for shapes. An unnamed image would prefix-match
            // every image, so it is not checked.
            Image inuse = !string.IsNullOrEmpty(aImage.Name) ? this.FindImage(aImage.Name, true) : null;
            if (inuse != null)
            {
                aErrmsg = "Image '" + aImage.Name + "' already on canvas";
                return false;
            }
            this.Children.Add(aImage);
            Canvas.SetLeft(aImage, aXPos);
            Canvas.SetTop(aImage, aYPos);
            if (aZLevel.HasValue) Panel.SetZIndex(aImage, aZLevel.Value);
            aErrmsg = null;
            return true;
        }

        /// <summary>
        /// Wraps the bitmap in a new unnamed Image tagged with aTagId. Because the name is empty,
        /// the duplicate check in the overload above is bypassed, and repeated calls add separate
        /// images.
        /// </summary>
        public bool AddImageToCanvas(Canvas aCanvas, BitmapImage aImage, int aTagId, double aXPos, double aYPos, int? aZLevel, out string aErrmsg)
        {
            Image newImage = new Image
            {
                Source = aImage
            };
            newImage.Tag = aTagId;

            return this.AddImageToCanvas(newImage, aXPos, aYPos, aZLevel, out aErrmsg);
        }

        /// <summary>
        /// Same flow as AddImageToCanvas, but the prefix search covers every Shape subclass. A Line
        /// or Rectangle whose name prefix-matches aImage.Name therefore also blocks the add.
        /// </summary>
        public bool AddShapeToCanvas(Shape aImage, double aXPos, double aYPos, int? aZlevel, out string aErrmsg)
        {
            if (aImage == null)
            {
                aErrmsg = "null shape passed";
                return false;
            }
            // The prefix search (true) over all shapes; see the coin_1 / coin_10 example at
            // AddRect.
            Shape inuse = this.FindShape(aImage.Name, true);
            if (inuse != null)
            {
                aErrmsg = "Shape '" + aImage.Name + "' already on canvas";
                return false;
            }
            this.Children.Add(aImage);
            Canvas.SetLeft(aImage, aXPos);
            Canvas.SetTop(aImage, aYPos);
            if (aZlevel.HasValue) Panel.SetZIndex(aImage, aZlevel.Value);
            aErrmsg = null;
            return true;
        }

        /// <summary>
        /// Labels are checked by exact name (false), so "score" and "score2" can be on the canvas
        /// together.
        /// </summary>
        public bool AddLabelToCanvas(Label aImage, double aXPos, double aYPos, int? aZLevel, out string aErrmsg)
        {
            if (aImage == null)
            {
                aErrmsg = "null label passed";
                return false;
            }
            Label inuse = this.FindLabel(aImage.Name, false);
            if (inuse != null)
            {
                aErrmsg = "Label '" + aImage.Name + "' already on canvas";
                return false;
            }
            this.Children.Add(aImage);
            Canvas.SetLeft(aImage, aXPos);
            Canvas.SetTop(aImage, aYPos);
            if (aZLevel.HasValue)
            {
                Panel.SetZIndex(aImage, aZLevel.Value);
            }
            aErrmsg = null;
            return true;
        }

        /// <summary>
        /// Builds a line in its own local space, starting at (0,0) and ending at aTo - aFrom. The
        /// placement on the canvas comes only from aXPos and aYPos, not from aFrom.
        /// </summary>
        public bool AddLine(string aName, Point aFrom, Point aTo, Brush aBrush, int aStrokeThickness, int? aZlevel,
                            int? aXPos, int? aYPos, out string aErrmsg, out Line aRslt)
        {
            Line line = new Line();
            line.Stroke = aBrush;
            line.Name = aName;
            line.X1 = 0;
            // Example: from (10,20) to (50,5) gives X2=40 and Y2=-15. Negative extents draw up or
            // left of the Left/Top origin.
            line.X2 = aTo.X - aFrom.X;

            line.Y1 = 0;
            line.Y2 = aTo.Y - aFrom.Y;

            line.StrokeThickness = aStrokeThickness;
            aRslt = line;
            return this.AddLine(line, aZlevel, aXPos, aYPos, out aErrmsg);
        }

        /// <summary>
        /// Same relative geometry as AddLine above, but the line is returned without being added,
        /// so the caller chooses when and where to place it.
        /// </summary>
        public static Line CreateLine(string aName, Point aFrom, Point aTo, Brush aBrush, int aStrokeThickness)
        {
            Line line = new Line();
            line.Stroke = aBrush;
            line.Name = aName;
            line.X1 = 0;
            line.X2 = aTo.X - aFrom.X;

            line.Y1 = 0;
            line.Y2 = aTo.Y - aFrom.Y;

            line.StrokeThickness = aStrokeThickness;
            return line;
        }

        /// <summary>
        /// Keeps aFrom and aTo as the line's own coordinates. If aXPos and aYPos are also given,
        /// they shift the whole line further: from (10,20) with aXPos=5 draws from canvas x=15.
        /// </summary>
        public bool AddLineAbsolute(string aName, Point aFrom, Point aTo, Brush aBrush, int aStrokeThickness, int? aZlevel,
                                    int? aXPos, int? aYPos, out string aErrmsg, out Line aRslt)
        {
            Line line = new Line();
            line.Stroke = aBrush;
            line.Name = aName;
            line.X1 = aFrom.X;
            line.X2 = aTo.X;

            line.Y1 = aFrom.Y;
            line.Y2 = aTo.Y;

            line.StrokeThickness = aStrokeThickness;
            aRslt = line;
            return this.AddLine(line, aZlevel, aXPos, aYPos, out aErrmsg);
        }

        /// <summary>
        /// The common placement path for lines. Unlike AddRect, the int? coordinates are passed
        /// through without truncation.
        /// </summary>
        public bool AddLine(Line aLine, int? aZlevel, int? aXPos, int? aYPos, out string aErrmsg)
        {
            if (aLine == null)
            {
                aErrmsg = "null line passed";
                return false;
            }
            // The prefix match applies here too: an existing "wall_12" blocks the name "wall_1".
            Line inuse = this.FindLine(aLine.Name);
            if (inuse != null)
            {
                aErrmsg = "line '" + aLine.Name + "' already on canvas";
                return false;
            }
            this.Children.Add(aLine);
            if (aXPos.HasValue) Canvas.SetLeft(aLine, aXPos.Value);
            if (aYPos.HasValue) Canvas.SetTop(aLine, aYPos.Value);
            if (aZlevel.HasValue) Panel.SetZIndex(aLine, aZlevel.Value);
            aErrmsg = null;
            return true;
        }

        /// <summary>
        /// Removes a sprite by its TaggedName from each element kind. At most the first matching
        /// shape, the first image and the first label are removed, one of each kind, all by prefix
        /// match.
        /// </summary>
        public void RemoveSasi(SpriteAnimatedSequenceImage aRect)
        {
            if (aRect == null) return;
            // Prefix match by default, so a sprite named "hero" would also take the first shape
            // named "hero2" if that comes earlier in Children.
            Shape s = this.FindShape(aRect.TaggedName);
            if (s != null) this.Children.Remove(s);
            Image o = this.FindImage(aRect.TaggedName);
            if (o != null) this.Children.Remove(o);
            Label l = this.FindLabel(aRect.TaggedName);
            if (l != null) this.Children.Remove(l);
        }

        public void RemoveShape(Shape aRect)
        {
            if (aRect == null) return;
            this.Children.Remove(aRect);
        }
        /// <summary>
        /// Removes only the first shape that prefix-matches aName. Other matches stay on the
        /// canvas.
        /// </summary>
        public void RemoveShapeByName(string aName)
        {
            if (aName == null) return;
            Shape s = this.FindShape(aName);
            if (s != null) { this.Children.Remove(s); }
        }

        public void RemoveLabel(Label aRect)
        {
            if (aRect == null) return;
            this.Children.Remove(aRect);
        }
        public void RemoveLabelByName(string aName)
        {
            if (aName == null) return;
            Label l = this.FindLabel(aName);
            if (l != null) { this.Children.Remove(l); }
        }

        public void RemoveImage(Image aImage)
        {
            if (aImage == null) return;
            this.Children.Remove(aImage);
        }
        public void RemoveImageByName(string aName)
        {
            if (aName == null) return;
            Image i = this.FindImage(aName);
            if (i != null) { this.Children.Remove(i); }
        }

        public void RemoveLine(Line aLine)
        {
            if (aLine == null) return;
            this.Children.Remove(aLine);
        }
        /// <summary>
        /// Like the other ByName removers, this removes at most the first prefix match. It has no
        /// null guard of its own.
        /// </summary>
        public void RemoveLineByName(string aName)
        {
            Line toRemove = this.FindLine(aName);
            if (toRemove != null) { this.Children.Remove(toRemove); }
        }

        /// <summary>
        /// Returns the first Image in Children order whose name starts with aName, or equals it
        /// when aStartsWith is false. A null aName always yields null.
        /// </summary>
        public Image FindImage(string aName, bool aStartsWith = true)
        {
            foreach (var item in this.Children)
            {
                Image rect = item as Image;
                if (rect == null || aName == null) continue;
                // An empty aName prefix-matches every name, so the first image is returned.
                bool b = aStartsWith ? rect.Name.StartsWith(aName) : rect.Name == aName;
                if (!b) continue;
                return rect;
            }
            return null;
        }

        /// <summary>
        /// Like FindImage, but for any Shape subclass, including Rectangle, Line and Ellipse. This
        /// is why shape lookups can return a line or a rectangle.
        /// </summary>
        public Shape FindShape(string aName, bool aStartsWith = true)
        {
            foreach (var item in this.Children)
            {
                Shape rect = item as Shape;
                if (rect == null || aName == null) continue;
                bool b = aStartsWith ? rect.Name.StartsWith(aName) : rect.Name == aName;
                if (!b) continue;
                return rect;
            }
            return null;
        }

        /// <summary>
        /// The Label, Line, Ellipse and Rectangle finders share this pattern but have no null-name
        /// guard.
        /// </summary>
        public Label FindLabel(string aName, bool aStartsWith = true)
        {
            foreach (var item in this.Children)
            {
                Label rect = item as Label;
                if (rect == null) continue;
                bool b = aStartsWith ? rect.Name.StartsWith(aName) : rect.Name == aName;
                if (!b) continue;
                return rect;
            }
            return null;
        }

        public Line FindLine(string aName, bool aStartsWith = true)
        {
            foreach (var item in this.Children)
            {
                Line rect = item as Line;
                if (rect == null) continue;
                bool b = aStartsWith ? rect.Name.StartsWith(aName) : rect.Name == aName;
                if (!b) continue;
                return rect;
            }
            return null;
        }

        public Ellipse FindEllipse(string aName, bool aStartsWith = true)
        {
            foreach (var item in this.Children)
            {
                Ellipse rect = item as Ellipse;
                if (rect == null) continue;
                bool b = aStartsWith ? rect.Name.StartsWith(aName) : rect.Name == aName;
                if (!b) continue;
                return rect;
            }
            return null;
        }

        public Rectangle FindRectangle(string aName, bool aStartsWith = true)
        {
            foreach (var item in this.Children)
            {
                Rectangle rect = item as Rectangle;
                if (rect == null) continue;
                bool b = aStartsWith ? rect.Name.StartsWith(aName) : rect.Name == aName;
                if (!b) continue;
                return rect;
            }
            return null;
        }

        /// <summary>
        /// Reads the attached properties directly. An element whose position was never set returns
        /// NaN for that axis.
        /// </summary>
        public static void GetPosition(UIElement aRect, out double aX, out double aY)
        {
            aX = Canvas.GetLeft(aRect);
            aY = Canvas.GetTop(aRect);
        }

        /// <summary>
        /// Gives null for both axes when the element is missing or is not a child of this canvas,
        /// so the caller can tell "not here" apart from a real position.
        /// </summary>
        public void GetPosition(UIElement aRect, out double? aX, out double? aY)
        {
            aX = null;
            aY = null;
            if (aRect == null || !this.Children.Contains(aRect)) return;
            aX = Canvas.GetLeft(aRect);
            aY = Canvas.GetTop(aRect);
        }

        /// <summary>
        /// Only shapes are searched, so a sprite drawn as an Image reports (-1,-1), the same value
        /// as when nothing is found.
        /// </summary>
        public void GetShapePosition(SpriteAnimatedSequenceImage aRect, out double aX, out double aY)
        {
            aX = -1;
            aY = -1;
            if (aRect == null) return;
            Shape s = this.FindShape(aRect.TaggedName);
            if (s == null) return;
            aX = Canvas.GetLeft(s);
            aY = Canvas.GetTop(s);
        }

        public static bool SetPosition(UIElement aRect, double aX, double aY)
        {
            if (aRect == null) return false;
            Canvas.SetLeft(aRect, aX);
            Canvas.SetTop(aRect, aY);
            return true;
        }
        /// <summary>
        /// The Image is tried before the Shape, so when both match only the Image moves. Returns
        /// false when neither is found. The ZIndex stays as it was when aZLevel is null.
        /// </summary>
        public bool SetPosition(SpriteAnimatedSequenceImage aRect, double aX, double aY, int? aZLevel)
        {
            if (aRect == null) return false;

            // First prefix match on TaggedName, as in RemoveSasi.
            Image o = this.FindImage(aRect.TaggedName);
            if (o != null)
            {
                Canvas.SetLeft(o, aX);
                Canvas.SetTop(o, aY);
                if (aZLevel.HasValue) Panel.SetZIndex(o, aZLevel.Value);
                return true;
            }
            Shape s = this.FindShape(aRect.TaggedName);
            if (s == null) return false;

            Canvas.SetLeft(s, aX);
            Canvas.SetTop(s, aY);
            if (aZLevel.HasValue) Panel.SetZIndex(s, aZLevel.Value);
            return true;
        }

        /// <summary>
        /// Only shapes are searched, so an Image sprite's ZIndex is not changed here.
        /// </summary>
        public void SetZIndex(SpriteAnimatedSequenceImage aImageRect, int aZLevel)
        {
            if (aImageRect == null) return;
            Shape s = this.FindShape(aImageRect.TaggedName);
            if (s == null) return;
            Panel.SetZIndex(s, aZLevel);
        }

        /// <summary>
        /// Joins with "/" rather than Path.Combine, which suits pack or URL style paths. The
        /// segment becomes the Tag: with segment "img/coin.png", prefix "coin" and id 7, the result
        /// has Tag "img/coin.png" and Name "coin_7".
        /// </summary>
        public static Rectangle CreateImageRectangle(string aPackImagesPath, string aImagePathSegment, string aPrefix, int aId)
        {
            string packPath = aPackImagesPath + "/" + aImagePathSegment;
            BitmapImage bi = new BitmapImage(new Uri(packPath));
            return CreateImageRectangle(bi, aImagePathSegment, aPrefix, aId);
        }

        /// <summary>
        /// Builds the aPrefix + "_" + aId name that the prefix-matching lookups rely on.
        /// </summary>
        public static Rectangle CreateImageRectangle(BitmapImage aBi, string aTag, string aPrefix, int aId)
        {
            return CreateImageRectangle(aBi, aTag, aPrefix + "_" + aId);
        }


        public static Rectangle CreateImageRectangle(string aPackPath, string aTag, string aName)
        {
            BitmapImage bi = new BitmapImage(new Uri(aPackPath));
            return CreateImageRectangle(bi, aTag, aName);
        }


        /// <summary>
        /// Sizes the rectangle from the bitmap's Width and Height, which WPF reports in
        /// device-independent units. Top/left alignment keeps it anchored at its Canvas.Left/Top.
        /// </summary>
        public static Rectangle CreateImageRectangle(BitmapImage aBi, string aTag, string aName)
        {
            ImageBrush ib = new ImageBrush() { ImageSource = aBi };

            Rectangle rect = new Rectangle()
            {
                VerticalAlignment = VerticalAlignment.Top,
                HorizontalAlignment = HorizontalAlignment.Left,
                Name = aName,
                Tag = aTag,
                Width = aBi.Width,
                Height = aBi.Height,
                Fill = ib
            };
            return rect;
        }

        /// <summary>
        /// The grid's Width and Height are truncated to int, so an explicitly sized grid of 120.6 x
        /// 40.2 gives a 120 x 40 rectangle.
        /// </summary>
        public static Rectangle CreateImageRectangle(Grid aGrid, string aTag, string aName)
        {
            VisualBrush vb = CreateVisualBrush(aGrid);
            return CreateImageRectangle(vb, (int)aGrid.Width, (int)aGrid.Height, aTag, aName);
        }

        /// <summary>
        /// A VisualBrush paints the current look of its visual, so the rectangle reflects later
        /// changes to the source grid.
        /// </summary>
        public static Rectangle CreateImageRectangle(VisualBrush aVb, int aWidth, int aHeight, string aTag, string aName)
        {
            Rectangle rect = new Rectangle()
            {
                VerticalAlignment = VerticalAlignment.Top,
                HorizontalAlignment = HorizontalAlignment.Left,
                Name = aName,
                Tag = aTag,
                Width = aWidth,
                Height = aHeight,
                Fill = aVb
            };
            return rect;
        }

        /// <summary>
        /// Replaces the rectangle's fill with a new brush and keeps its existing size, name and
        /// position.
        /// </summary>
        public static void FillImageRectangle(Rectangle aExistRect, BitmapImage aBi)
        {
            ImageBrush ib = new ImageBrush() { ImageSource = aBi };
            aExistRect.Fill = ib;
        }

        /// <summary>
        /// Uses Path.Combine, unlike CreateImageRectangle's "/" join, to build the URI that is
        /// loaded into aImage.
        /// </summary>
        public static void FillImage(Image aImage, string aPackPath, string aRelPath)
        {
            string path = System.IO.Path.Combine(aPackPath, aRelPath);
            aImage.Source = new BitmapImage(new Uri(path));
        }

        public static void FillImage(Image aImage, string aPath)
        {
            aImage.Source = new BitmapImage(new Uri(aPath));
        }

        public static void FillImage(Image aImage, BitmapImage aBitmap)
        {
            aImage.Source = aBitmap;
        }

        /// <summary>
        /// Copies an element by round-tripping it through XAML. The result is a new object tree,
        /// not a shared reference, and holds only what XamlWriter can serialize.
        /// </summary>
        public static T Clone<T>(T e)
        {
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(System.Windows.Markup.XamlWriter.Save(e));
            return (T)(System.Windows.Markup.XamlReader.Load(new XmlNodeReader(doc)));
        }

        /// <summary>
        /// The string is empty when the level is filtered out; NLog then drops the call.
        /// </summary>
        public void Logit(LogLevel aLevel, string aIndent, string aHeader)
        {
            string str = LogitDetailToString(aLevel, aIndent, aHeader);
            logger.Log(aLevel, str);
        }

        /// <summary>
        /// Produces a multi-line dump with one line per child: its index, (X, Y, Z) position, a
        /// short type label and its Name and Tag.
        /// </summary>
        public string LogitDetailToString(LogLevel aLevel, string aIndent, string aHeader)
        {
            // Returning early skips the loop over every child when the logger would discard the
            // text anyway.
            if (!IdLibrary.WithinLoggerLevel(logger, aLevel)) return "";
            StringBuilder sb = new StringBuilder();
            sb.AppendLine(aIndent + aHeader + " - Canvas Children:");
            for (int i = 0; i < this.Children.Count; i++)
            {
                UIElement ui = this.Children[i];
                // Unset positions print as NaN, and ZIndex prints as 0 unless it was set.
                string pos = "(X=" + Canvas.GetLeft(ui) + ", Y=" + Canvas.GetTop(ui) + ", Z=" + Panel.GetZIndex(ui) + ")";
                string t = ui.GetType().ToString();
                string name = "unknown name";
                Rectangle rect = ui as Rectangle;
                if (rect != null)
                {
                    t = "Rect";
                    name = "Name=" + rect.Name + ", Tag=" + rect.Tag;
                    sb.AppendLine(aIndent + "    [" + i + "]: " + pos + " " + t + " " + name);
                    continue;
                }
                Line line = ui as Line;
                if (line != null)
                {
                    t = "Line";
                    name = "Name=" + line.Name + ", Tag=" + line.Tag;
                    sb.AppendLine(aIndent + "    [" + i + "]: " + pos + " " + t + " " + name);
                    continue;
                }
                Image image = ui as Image;
                if (image != null)
                {
                    t = "Image";
                    name = "Name=" + image.Name + ", Tag=" + image.Tag;
                    sb.AppendLine(aIndent + "    [" + i + "]: " + pos + " " + t + " " + name);
                    continue;
                }
                Label label = ui as Label;
                if (label != null)
                {
                    t = "Label";
                    name = "Name=" + label.Name + ", Tag=" + label.Tag;
                    sb.AppendLine(aIndent + "    [" + i + "]: " + pos + " " + t + " " + name);
                    continue;
                }
                else
                {
                    // Children of other types are listed by their full type name with the
                    // placeholder "unknown name".
                    sb.AppendLine(aIndent + "    [" + i + "]: " + pos + " " + t + " " + name);
                }
            }
            sb.AppendLine(aIndent + "    End of Children");
            return sb.ToString();
        }

        /// <summary>
        /// Converts a map point to canvas space by adding the background's offset. Example: point
        /// (100,50) with offset (-30,-10) becomes (70,40). The null z-level leaves the ZIndex as it
        /// was.
        /// </summary>
        public void AdjustPositionFromMap(SpriteAnimatedSequenceImage aRect, Point aPt)
        {
            double xpos, ypos;
            PointD offset = BackgroundHolder.GetPosition();
            xpos = aPt.X + offset.X;
            ypos = aPt.Y + offset.Y;
            this.SetPosition(aRect, xpos, ypos, null);
        }

        /// <summary>
        /// Same map-to-canvas conversion as the instance overload, returning the point instead of
        /// moving a sprite.
        /// </summary>
        public static Point AdjustPositionFromMap(Point aPt)
        {
            double xpos, ypos;
            PointD offset = BackgroundHolder.GetPosition();
            xpos = aPt.X + offset.X;
            ypos = aPt.Y + offset.Y;
            return new Point(xpos, ypos);
        }

        /// <summary>
        /// Used by the Grid overload of CreateImageRectangle to turn a grid into a fill brush.
        /// </summary>
        public static VisualBrush CreateVisualBrush(Grid gr)
        {
            return new VisualBrush(gr);
        }

    }
}
