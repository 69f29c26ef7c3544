/*
 * Lays out mathematical notation in WPF as a tree of Canvas-based containers. Each container
 * records its own logical size and a set of horizontal reference lines (baseline, midline,
 * ascender and descender), all measured from its top. A leaf wraps one measured TextBlock. A
 * composite constructor takes child containers that are already built, sets each child canvas's
 * RenderTransform to place and scale it, adds the child canvases to its own canvas, draws
 * brackets, bars or signs as shapes, and derives its own size and reference lines from the
 * children's values. Parents place children only through SizeD and the reference lines, never
 * through WPF layout, so trees are built bottom-up, children first, as CreatePolynomial does when
 * it folds each term into a growing inline container.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Effects;
using System.Windows.Shapes;


using System.Windows.Automation.Peers;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Media.Animation;

using Theta;

namespace ThetaWPF {
    /// <summary>
    /// One node of the layout tree: a canvas plus the size and reference lines its parent uses to
    /// place it. Every value is fixed in a constructor; afterwards only the background can change,
    /// through BackgroundBrush.
    /// </summary>
    public class clsMathContainer {

        /// <summary>
        /// Root visual of this node. It is created in the parameterless constructor, which every
        /// other constructor chains to first, so it exists before any child is added. Its Width and
        /// Height are never set, so its WPF layout size says nothing about sizeD.
        /// </summary>
        Canvas mathCanvas;
        List<clsMathContainer> children;

        /// <summary>
        /// Logical width and height of the drawn content in device-independent units. Composite
        /// constructors read the children's values to compute offsets. The text-glyph branches of
        /// the bracket cases also use this field for a moment to hold a measured glyph size before
        /// they overwrite it with the final size.
        /// </summary>
        Size sizeD;
        /// <summary>
        /// Distance from the top of this container down to the line the text sits on. Inline
        /// composites align siblings on this value; most other composites copy a child's value,
        /// sometimes adding that child's vertical offset.
        /// </summary>
        double baseline;
        /// <summary>
        /// Vertical reference used by the inlineCentered case to line children up. Leaves derive it
        /// from their measured text; composites copy it from a child or set it to half their own
        /// height.
        /// </summary>
        double midline;
        /// <summary>
        /// Only the text constructor and the conjugate, division, exponent/superscript and
        /// subscriptConjugate cases set these two fields; every other composite leaves both at
        /// zero. The division case reads the denominator's AscenderLine, so a denominator built by
        /// any other composite type is shifted by zero.
        /// </summary>
        double descenderLine;
        double ascenderLine;
        /// <summary>
        /// Display text after symbol replacement; only leaf containers set it.
        /// </summary>
        string text;

        /// <summary>
        /// Applied to the canvas in the parameterless constructor and copied into each TextBlock as
        /// it is built; a later change through BackgroundBrush reaches only the canvas.
        /// </summary>
        Brush backgroundBrush = Brushes.Transparent;
        /// <summary>
        /// Script sizes and offsets are fractions of the base's height. The exponent layout draws
        /// the exponent at 0.6 of its size with its bottom 0.44 of the base height above the base's
        /// bottom. The subscript layouts draw the subscript at 0.62 of its size with its bottom
        /// 0.16 of the base height below the base's bottom.
        /// </summary>
        double superscriptScale = 0.6;
        double superscriptOffset = 0.44;
        double subscriptScale = 0.62;
        double subscriptOffset = 0.16;
        /// <summary>
        /// Uniform TextBlock margin. At 0, GetSize returns the bare text size; any other value
        /// would be counted in every measured leaf and glyph.
        /// </summary>
        double margin = 0;

        #region CONSTRUCTORS
        /// <summary>
        /// Creates the empty canvas and the list. Every other constructor runs this first through
        /// this(), so mathCanvas is never null when children are added. Used on its own, it gives a
        /// node with zero size and zero reference lines.
        /// </summary>
        public clsMathContainer() {
            mathCanvas = new Canvas();
            mathCanvas.Background = backgroundBrush;
            children = new List<clsMathContainer>();
        }

        /// <summary>
        /// The four text constructors differ only in the style and weight they pass on; any that is
        /// not given defaults to normal.
        /// </summary>
        public clsMathContainer(string text) : this() {
            HandleConstruction(text, MathFontStyle.normal, MathFontWeight.normal);
        }
        public clsMathContainer(string text, MathFontStyle fontStyle) : this() {
            HandleConstruction(text, fontStyle, MathFontWeight.normal);
        }
        public clsMathContainer(string text, MathFontWeight fontWeight) : this() {
            HandleConstruction(text, MathFontStyle.normal, fontWeight);
        }
        public clsMathContainer(string text, MathFontStyle fontStyle, MathFontWeight fontWeight) : this() {
            HandleConstruction(text, fontStyle, fontWeight);
        }
        /// <summary>
        /// Builds a leaf. It substitutes symbols into the text, measures a TextBlock, and derives
        /// all four reference lines from that single measurement. A style or weight that matches no
        /// case, such as normal, leaves the TextBlock's default in place.
        /// </summary>
        private void HandleConstruction(string text, MathFontStyle fontStyle, MathFontWeight fontWeight) {
            // A null text throws NullReferenceException inside MakeReplacements, before anything
            // is added to the canvas.
            this.text = MakeReplacements(text);
            TextBlock TextBlock = new TextBlock();
            TextBlock.Text = this.text;
            switch (fontStyle) {
                case MathFontStyle.italic:
                    TextBlock.FontStyle = FontStyles.Italic;
                    break;
                case MathFontStyle.oblique:
                    TextBlock.FontStyle = FontStyles.Oblique;
                    break;
            }
            switch (fontWeight) {
                case MathFontWeight.bold:
                    TextBlock.FontWeight = FontWeights.Bold;
                    break;
                case MathFontWeight.semibold:
                    TextBlock.FontWeight = FontWeights.SemiBold;
                    break;
            }
            TextBlock.Background = backgroundBrush;
            TextBlock.Margin = new Thickness(margin);
            // The TextBlock is measured before it joins the canvas, since measuring needs no
            // visual parent. The result fixes this leaf's size for good, because nothing measures
            // it again later.
            sizeD = GetSize(TextBlock);
            baseline = TextBlock.BaselineOffset;
            // The reference lines come from the gap between the bottom of the measured box and the
            // baseline. Example: a height of 16 and a BaselineOffset of 12.8 give descenderLine
            // 16, deltaY 3.2, ascenderLine 1.33 × 3.2 = 4.256 and midline 4.256 + 3.2 = 7.456, all
            // measured from the top.
            descenderLine = sizeD.Height;
            double deltaY = descenderLine - baseline;
            ascenderLine = 1.33 * deltaY;
            midline = ascenderLine + deltaY;
            // Added untransformed at the canvas origin. A parent moves the whole leaf by
            // transforming this canvas, not the TextBlock.
            mathCanvas.Children.Add(TextBlock);
        }
        #endregion

        #region MATH CONTAINER TYPES
        /// <summary>
        /// Composes child containers into one node according to type. Each case reads the
        /// children's SizeD and reference lines, replaces each child canvas's RenderTransform to
        /// place it, adds the child canvas to this canvas, draws any symbol shapes, and then sets
        /// sizeD, baseline and midline. A WPF element can have only one visual parent, so passing
        /// the same child to a second composite throws when it is added. The list must hold at
        /// least as many containers as the case indexes, or the list indexer throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        public clsMathContainer(List<clsMathContainer> containers, MathContainerType type) : this() {
            TranslateTransform translateTransform = null;
            ScaleTransform scaleTransform = null;
            TransformGroup transformGroup = null;

            double tX = 0;
            double tY = 0;
            double width = 0;
            double height = 0;
            double verticalOffset = 0;
            double horizontalBufferSpace1 = 0;
            double horizontalBufferSpace2 = 0;
            double bracketWidth = 0;
            double bracketHeight = 0;
            double signSpaceOffset = 0;
            // symbolHeight is set again by the integral and sum cases; sumLimitScale is read only
            // by the sum case.
            double symbolHeight = 12;
            double sumLimitScale = 0.5;

            Line Line;
            Line leftLine = null;
            Line rightLine = null;
            Line upwardLeftLine = null;
            Line upwardRightLine = null;
            Polyline leftBracket = null;
            Polyline rightBracket = null;

            // The default of 3.5 is read by the division case for its baseline and midline. The
            // subSuperScript case sets it to 0 before use.
            double verticalGap = 3.5;
            double horizontalGap = 0;

            PointCollection pCollection = null;

            Point[] points = null;
            Path path = null;

            TextBlock tBlock = null;
            Canvas tCanvas = null;
            clsMathContainer tcon = null;

            switch (type) {
                #region ABSOLUTE BRACKETS
                // Two vertical round-capped rules. Here bracketWidth serves as the inset from each
                // edge and bracketHeight as the stroke thickness.
                case MathContainerType.absoluteBrackets:
                    // get width and height values
                    bracketWidth = 1;
                    bracketHeight = 0.75;
                    // Example: a 20×16 child gives height 18 and width 20 + 4 + 1.5 = 25.5. The
                    // rules stand at x = 1 and x = 24.5 and run from y = 1 to 17.
                    height = containers[0].SizeD.Height + 2 * bracketWidth;
                    width = containers[0].SizeD.Width + 4 * bracketWidth + 2 * bracketHeight;
                    // construct left bracket
                    leftLine = new Line();
                    leftLine.Stroke = Brushes.Black;
                    leftLine.StrokeThickness = bracketHeight;
                    leftLine.StrokeStartLineCap = PenLineCap.Round;
                    leftLine.StrokeEndLineCap = PenLineCap.Round;
                    leftLine.X1 = bracketWidth;
                    leftLine.Y1 = bracketWidth;
                    leftLine.X2 = bracketWidth;
                    leftLine.Y2 = height - bracketWidth;
                    // construct right bracket
                    rightLine = new Line();
                    rightLine.Stroke = Brushes.Black;
                    rightLine.StrokeThickness = bracketHeight;
                    rightLine.StrokeStartLineCap = PenLineCap.Round;
                    rightLine.StrokeEndLineCap = PenLineCap.Round;
                    rightLine.X1 = width - bracketWidth;
                    rightLine.Y1 = bracketWidth;
                    rightLine.X2 = width - bracketWidth;
                    rightLine.Y2 = height - bracketWidth;
                    // reposition inner object
                    horizontalBufferSpace1 = 2 * bracketWidth + bracketHeight;
                    verticalOffset = bracketWidth;
                    translateTransform = new TranslateTransform(horizontalBufferSpace1, verticalOffset);
                    containers[0].MathCanvas.RenderTransform = translateTransform;
                    // add elements
                    mathCanvas.Children.Add(containers[0].MathCanvas);
                    mathCanvas.Children.Add(leftLine);
                    mathCanvas.Children.Add(rightLine);
                    // set up props for this container
                    sizeD = new Size(width, height);
                    // Baseline and midline are copied from the child as they are, without the
                    // 1-unit vertical shift given to the child.
                    baseline = containers[0].Baseline;
                    midline = containers[0].Midline;
                    break;
                #endregion
                #region BRACES
                // Chooses between stretching a text glyph and drawing the brace with paths,
                // depending on how much the glyph would have to stretch. The opening glyph is
                // measured into sizeD first, and ScaleY is the child's height divided by that
                // glyph's height. Example: a glyph height of 16 and a child height of 20 give
                // 1.25, so the glyph is stretched; a child height of 30 gives 1.875, so the path
                // branch runs.
                case MathContainerType.braces:
                    tBlock = new TextBlock();
                    tBlock.Text = "{";
                    tBlock.Background = backgroundBrush;
                    tBlock.Margin = new Thickness(margin);
                    sizeD = GetSize(tBlock);
                    scaleTransform = new ScaleTransform(1.0, containers[0].SizeD.Height / sizeD.Height);
                    if (scaleTransform.ScaleY < 1.5) {
                        tCanvas = new Canvas();
                        tCanvas.Children.Add(tBlock);
                        // Scaling about the canvas origin stretches the glyph downward from y = 0,
                        // so its top stays level with the child's top.
                        tCanvas.RenderTransform = scaleTransform;
                        // add left brace, parentheses
                        mathCanvas.Children.Add(tCanvas);
                        // The child starts one glyph width in from the left edge.
                        horizontalBufferSpace1 = sizeD.Width;
                        translateTransform = new TranslateTransform(horizontalBufferSpace1, 0);
                        containers[0].MathCanvas.RenderTransform = translateTransform;
                        mathCanvas.Children.Add(containers[0].MathCanvas);
                        // add right brace, parentheses
                        tBlock = new TextBlock();
                        tBlock.Text = "}";
                        tBlock.Background = backgroundBrush;
                        tBlock.Margin = new Thickness(margin);
                        // The closing glyph starts right after the child. Its scale reuses the
                        // opening glyph's measured size, so both glyphs stretch by the same
                        // factor.
                        translateTransform = new TranslateTransform(horizontalBufferSpace1 + containers[0].SizeD.Width, 0);
                        scaleTransform = new ScaleTransform(1.0, containers[0].SizeD.Height / sizeD.Height);
                        transformGroup = new TransformGroup();
                        transformGroup.Children.Add(scaleTransform);
                        transformGroup.Children.Add(translateTransform);
                        tCanvas = new Canvas();
                        tCanvas.Children.Add(tBlock);
                        tCanvas.RenderTransform = transformGroup;
                        mathCanvas.Children.Add(tCanvas);
                        // set various sizes, etc.
                        height = containers[0].SizeD.Height;
                        // The opening glyph's width is counted once per side. The child keeps its
                        // own reference lines because it sits at y = 0.
                        width = 2 * horizontalBufferSpace1 + containers[0].SizeD.Width;
                        sizeD = new Size(width, height);
                        baseline = containers[0].Baseline;
                        midline = containers[0].Midline;
                    } else {
                        // get width and height values
                        bracketWidth = 1;
                        bracketHeight = 0.75;
                        signSpaceOffset = 2;
                        // Example: a 40×30 child gives height 30 + 1.5 + 2 = 33.5 and width 40 + 2
                        // + 8 + 1.5 = 51.5. That leaves 2 × signSpaceOffset of room on each side
                        // for the curve.
                        height = containers[0].SizeD.Height + 2 * bracketHeight + 2 * bracketWidth;
                        width = containers[0].SizeD.Width + 2 * bracketWidth + 4 * signSpaceOffset + 2 * bracketHeight;
                        // add container 1 (left side)
                        horizontalBufferSpace1 = bracketWidth + 2 * signSpaceOffset;
                        verticalOffset = bracketWidth + bracketHeight;
                        translateTransform = new TranslateTransform(horizontalBufferSpace1, verticalOffset);
                        containers[0].MathCanvas.RenderTransform = translateTransform;
                        mathCanvas.Children.Add(containers[0].MathCanvas);
                        // upper left curve part of left brace
                        points = new Point[5];
                        points[0] = new Point(bracketWidth + 2 * signSpaceOffset, bracketWidth);
                        points[1] = new Point(bracketWidth + signSpaceOffset, bracketWidth + 1 * signSpaceOffset);
                        points[2] = new Point(bracketWidth + signSpaceOffset, 0.25 * height);
                        points[3] = new Point(bracketWidth + signSpaceOffset, 0.5 * height - signSpaceOffset);
                        // The tip sits at x = bracketWidth, the outermost point of the left brace,
                        // at exactly half the height.
                        points[4] = new Point(bracketWidth, 0.5 * height);
                        path = clsDrawingTools.DrawPath(points);
                        path.StrokeThickness = bracketHeight;
                        path.Stroke = Brushes.Black;
                        path.StrokeStartLineCap = PenLineCap.Round;
                        path.StrokeEndLineCap = PenLineCap.Round;
                        mathCanvas.Children.Add(path);
                        // lower left curve part of left brace
                        points = new Point[5];
                        points[4] = new Point(bracketWidth + 2 * signSpaceOffset, height - bracketWidth);
                        points[3] = new Point(bracketWidth + signSpaceOffset, height - bracketWidth - 1 * signSpaceOffset);
                        points[2] = new Point(bracketWidth + signSpaceOffset, 0.75 * height);
                        points[1] = new Point(bracketWidth + signSpaceOffset, 0.5 * height + signSpaceOffset);
                        points[0] = new Point(bracketWidth, 0.5 * height);
                        path = clsDrawingTools.DrawPath(points);
                        path.StrokeThickness = bracketHeight;
                        path.Stroke = Brushes.Black;
                        path.StrokeStartLineCap = PenLineCap.Round;
                        path.StrokeEndLineCap = PenLineCap.Round;
                        mathCanvas.Children.Add(path);
                        // upper right curve part of right brace
                        points = new Point[5];
                        // The right brace mirrors the left by measuring each x back from width
                        // instead of forward from 0.
                        points[0] = new Point(width - bracketWidth - 2 * signSpaceOffset, bracketWidth);
                        points[1] = new Point(width - bracketWidth - signSpaceOffset, bracketWidth + 1 * signSpaceOffset);
                        points[2] = new Point(width - bracketWidth - signSpaceOffset, 0.25 * height);
                        points[3] = new Point(width - bracketWidth - signSpaceOffset, 0.5 * height - signSpaceOffset);
                        points[4] = new Point(width - bracketWidth, 0.5 * height);
                        path = clsDrawingTools.DrawPath(points);
                        path.StrokeThickness = bracketHeight;
                        path.Stroke = Brushes.Black;
                        path.StrokeStartLineCap = PenLineCap.Round;
                        path.StrokeEndLineCap = PenLineCap.Round;
                        mathCanvas.Children.Add(path);
                        // lower right curve part of right brace
                        points = new Point[5];
                        points[4] = new Point(width - bracketWidth - 2 * signSpaceOffset, height - bracketWidth);
                        points[3] = new Point(width - bracketWidth - signSpaceOffset, height - bracketWidth - 1 * signSpaceOffset);
                        points[2] = new Point(width - bracketWidth - signSpaceOffset, 0.75 * height);
                        points[1] = new Point(width - bracketWidth - signSpaceOffset, 0.5 * height + signSpaceOffset);
                        points[0] = new Point(width - bracketWidth, 0.5 * height);
                        path = clsDrawingTools.DrawPath(points);
                        path.StrokeThickness = bracketHeight;
                        path.Stroke = Brushes.Black;
                        path.StrokeStartLineCap = PenLineCap.Round;
                        path.StrokeEndLineCap = PenLineCap.Round;
                        mathCanvas.Children.Add(path);
                        // set up props for this container
                        sizeD = new Size(width, height);
                        // In this branch baseline and midline both sit at half the height,
                        // whatever the child's own lines are.
                        baseline = 0.5 * height;
                        midline = 0.5 * height;
                    }
                    break;
                    #endregion
                #region CEILING BRACKETS
                // Each bracket is a three-point polyline: a short top stroke of length
                // signSpaceOffset, then a full-height vertical.
                case MathContainerType.ceilingBrackets:
                    // get width and height values
                    bracketWidth = 1;
                    bracketHeight = 0.75;
                    signSpaceOffset = 2;
                    // Example: a 20×16 child gives height 19.5 and width 26. The left polyline
                    // runs (3,1) → (1,1) → (1,18.5), and the child sits at (3, 1.75).
                    height = containers[0].SizeD.Height + 2 * bracketHeight + 2 * bracketWidth;
                    width = containers[0].SizeD.Width + 2 * bracketWidth + 2 * signSpaceOffset;
                    // construct left bracket
                    leftBracket = new Polyline();
                    leftBracket.Stroke = Brushes.Black;
                    leftBracket.StrokeThickness = bracketHeight;
                    leftBracket.StrokeStartLineCap = PenLineCap.Round;
                    leftBracket.StrokeEndLineCap = PenLineCap.Round;
                    pCollection = new PointCollection();
                    pCollection.Add(new Point(bracketWidth + signSpaceOffset, bracketWidth));
                    pCollection.Add(new Point(bracketWidth, bracketWidth));
                    pCollection.Add(new Point(bracketWidth, height - bracketWidth));
                    leftBracket.Points = pCollection;
                    // construct right bracket
                    rightBracket = new Polyline();
                    rightBracket.Stroke = Brushes.Black;
                    rightBracket.StrokeThickness = bracketHeight;
                    rightBracket.StrokeStartLineCap = PenLineCap.Round;
                    rightBracket.StrokeEndLineCap = PenLineCap.Round;
                    pCollection = new PointCollection();
                    pCollection.Add(new Point(width - bracketWidth - signSpaceOffset, bracketWidth));
                    pCollection.Add(new Point(width - bracketWidth, bracketWidth));
                    pCollection.Add(new Point(width - bracketWidth, height - bracketWidth));
                    rightBracket.Points = pCollection;
                    // reposition inner object
                    horizontalBufferSpace1 = bracketWidth + signSpaceOffset;
                    // The vertical offset clears the top inset plus the stroke thickness, so the
                    // child does not touch the top stroke.
                    verticalOffset = bracketWidth + bracketHeight;
                    translateTransform = new TranslateTransform(horizontalBufferSpace1, verticalOffset);
                    containers[0].MathCanvas.RenderTransform = translateTransform;
                    // add elements
                    mathCanvas.Children.Add(containers[0].MathCanvas);
                    mathCanvas.Children.Add(leftBracket);
                    mathCanvas.Children.Add(rightBracket);
                    // set up props for this container
                    sizeD = new Size(width, height);
                    // The child's lines are copied without the 1.75 shift applied to its canvas.
                    baseline = containers[0].Baseline;
                    midline = containers[0].Midline;
                    break;
                #endregion
                #region CONJUGATE
                // The child stays at the origin, and a new "*" leaf is placed at its right edge
                // with its top at y = 0. Width is the sum of the two widths, and all four
                // reference lines are the child's.
                case MathContainerType.conjugate:
                    mathCanvas.Children.Add(containers[0].MathCanvas);
                    tcon = new clsMathContainer("*");
                    horizontalBufferSpace2 = containers[0].SizeD.Width;
                    verticalOffset = 0;
                    translateTransform = new TranslateTransform(horizontalBufferSpace2, verticalOffset);
                    tcon.MathCanvas.RenderTransform = translateTransform;
                    mathCanvas.Children.Add(tcon.MathCanvas);
                    // The height is the taller of the base and the "*". The "*" is placed at the
                    // top right of the base.
                    height = Math.Max(containers[0].SizeD.Height, tcon.SizeD.Height);
                    width = containers[0].SizeD.Width + tcon.SizeD.Width;
                    sizeD = new Size(width, height);
                    baseline = containers[0].Baseline;
                    midline = containers[0].Midline;
                    ascenderLine = containers[0].AscenderLine;
                    descenderLine = containers[0].DescenderLine;
                    break;
                #endregion
                #region DIVISION
                // horizontalGap (3) serves both as side padding and as the vertical gap between
                // the numerator and the denominator; bracketHeight is the thickness of the rule.
                case MathContainerType.division:
                    horizontalGap = 3;
                    bracketHeight = 0.75;
                    // Example: a 10×16 numerator and a 20×16 denominator with AscenderLine 4.256
                    // give width 23 and the numerator at x = 6.5.
                    width = Math.Max(containers[0].SizeD.Width, containers[1].SizeD.Width) + horizontalGap;
                    // 1 is in the numerator
                    horizontalBufferSpace1 = 0.5 * (width - containers[0].SizeD.Width);
                    verticalOffset = 0;
                    translateTransform = new TranslateTransform(horizontalBufferSpace1, verticalOffset);
                    containers[0].MathCanvas.RenderTransform = translateTransform;
                    mathCanvas.Children.Add(containers[0].MathCanvas);
                    // 2 is in the denominator
                    horizontalBufferSpace1 = 0.5 * (width - containers[1].SizeD.Width);
                    // Subtracting the denominator's AscenderLine pulls it up, so that its ascender
                    // line, not its box top, sits 3 units below the numerator. In the example it
                    // starts at y = 16 + 3 − 4.256 = 14.744.
                    verticalOffset = containers[0].SizeD.Height + horizontalGap - containers[1].AscenderLine;
                    translateTransform = new TranslateTransform(horizontalBufferSpace1, verticalOffset);
                    containers[1].MathCanvas.RenderTransform = translateTransform;
                    mathCanvas.Children.Add(containers[1].MathCanvas);
                    // rail for the fraction
                    Line = new Line();
                    Line.Stroke = Brushes.Black;
                    // The rule is inset by half the gap on each side and drawn half the gap below
                    // the numerator. In the example it runs from x = 1.5 to 21.5 at y = 17.5.
                    Line.X1 = 0.5 * horizontalGap;
                    Line.X2 = width - 0.5 * horizontalGap;
                    Line.Y1 = containers[0].SizeD.Height + 0.5 * horizontalGap;
                    Line.Y2 = containers[0].SizeD.Height + 0.5 * horizontalGap;
                    Line.StrokeThickness = bracketHeight;
                    Line.StrokeStartLineCap = PenLineCap.Round;
                    Line.StrokeEndLineCap = PenLineCap.Round;
                    mathCanvas.Children.Add(Line);
                    // set up props for this container
                    height = verticalOffset + containers[1].SizeD.Height;
                    sizeD = new Size(width, height);
                    // Baseline lies 3.5 (the local verticalGap) below the rule and midline 3.5
                    // further down. In the example they are 21 and 24.5, so an inline parent lines
                    // its siblings up against that point.
                    baseline = containers[0].SizeD.Height + 0.5 * horizontalGap + verticalGap;
                    midline = baseline + verticalGap;
                    ascenderLine = containers[0].AscenderLine + verticalGap;
                    descenderLine = height + verticalGap;
                    break;
                #endregion
                #region DIVISION INLINE
                // Lays numerator, slash and denominator out on one shared baseline, the larger of
                // the two children's baselines. Each child drops by the difference between that
                // baseline and its own. Height is the taller child's height and does not count
                // those drops.
                case MathContainerType.divisionInline:
                    // get width and height values
                    bracketWidth = 1;
                    bracketHeight = 0.75;
                    height = Math.Max(containers[0].SizeD.Height, containers[1].SizeD.Height);
                    baseline = Math.Max(containers[0].Baseline, containers[1].Baseline);
                    midline = Math.Max(containers[0].Midline, containers[1].Midline);
                    // 1 is the numerator
                    verticalOffset = baseline - containers[0].Baseline;
                    translateTransform = new TranslateTransform(0, verticalOffset);
                    containers[0].MathCanvas.RenderTransform = translateTransform;
                    mathCanvas.Children.Add(containers[0].MathCanvas);
                    // rail for inline division sign
                    horizontalBufferSpace1 = containers[0].SizeD.Width;
                    Line = new Line();
                    Line.Stroke = Brushes.Black;
                    Line.X1 = horizontalBufferSpace1;
                    // The slash leans by tan(22°) ≈ 0.404 per unit of height. Example: with height
                    // 16 it runs from (numerator width, 15) up to (numerator width + 6.46, 3), and
                    // the denominator starts at that top end's x.
                    Line.X2 = horizontalBufferSpace1 + height * Math.Tan(22 * Math.PI / 180);
                    Line.Y1 = height - bracketWidth;
                    Line.Y2 = 3 * bracketWidth;
                    Line.StrokeThickness = bracketHeight;
                    Line.StrokeStartLineCap = PenLineCap.Round;
                    Line.StrokeEndLineCap = PenLineCap.Round;
                    // 2 is the denominator
                    horizontalBufferSpace1 = Line.X2;
                    // The same baseline rule as the numerator: a child whose baseline is 4 smaller
                    // than the shared one drops by 4.
                    verticalOffset = baseline - containers[1].Baseline;
                    translateTransform = new TranslateTransform(horizontalBufferSpace1, verticalOffset);
                    containers[1].MathCanvas.RenderTransform = translateTransform;
                    mathCanvas.Children.Add(containers[1].MathCanvas);
                    // The slash is added last so it is drawn over both children.
                    mathCanvas.Children.Add(Line);
                    // set up props for this container
                    width = horizontalBufferSpace1 + containers[1].SizeD.Width;
                    sizeD = new Size(width, height);
                    break;
                #endregion
                #region EXPONENT AND SUPERSCRIPT
                // The exponent is scaled by superscriptScale and placed at the base's right edge
                // with its top at y = 0; the base is pushed down so the two overlap.
                case MathContainerType.exponent:
                case MathContainerType.superScript:
                    // get width and height values
                    height = superscriptScale * containers[1].SizeD.Height + superscriptOffset * containers[0].SizeD.Height;
                    width = containers[0].SizeD.Width + superscriptScale * containers[1].SizeD.Width;
                    verticalOffset = height - containers[0].SizeD.Height;
                    // inserrt base first
                    translateTransform = new TranslateTransform(0, verticalOffset);
                    containers[0].MathCanvas.RenderTransform = translateTransform;
                    mathCanvas.Children.Add(containers[0].MathCanvas);
                    // insert superscript next
                    translateTransform = new TranslateTransform(containers[0].SizeD.Width, 0);
                    scaleTransform = new ScaleTransform(superscriptScale, superscriptScale);
                    // Scale first, then translate: the exponent shrinks about its own origin and
                    // then moves by the unscaled base width, so the offset is in this container's
                    // units.
                    transformGroup = new TransformGroup();
                    transformGroup.Children.Add(scaleTransform);
                    transformGroup.Children.Add(translateTransform);
                    containers[1].MathCanvas.RenderTransform = transformGroup;
                    mathCanvas.Children.Add(containers[1].MathCanvas);
                    // set up props for this container
                    sizeD = new Size(width, height);
                    // All four lines are the base's lines moved by the base's offset, 0.64 in the
                    // example.
                    baseline = verticalOffset + containers[0].Baseline;
                    midline = verticalOffset + containers[0].Midline;
                    ascenderLine = verticalOffset + containers[0].AscenderLine;
                    descenderLine = verticalOffset + containers[0].DescenderLine;
                    break;
                #endregion
                #region FLOOR BRACKETS
                // Mirror of the ceiling case with the short strokes at the bottom. The left
                // polyline runs from (1,1) down to (1, height − 1) and then right by
                // signSpaceOffset; sizes and child offset are the same as for ceiling brackets.
                case MathContainerType.floorBrackets:
                    // get width and height values
                    bracketWidth = 1;
                    bracketHeight = 0.75;
                    signSpaceOffset = 2;
                    height = containers[0].SizeD.Height + 2 * bracketHeight + 2 * bracketWidth;
                    width = containers[0].SizeD.Width + 2 * bracketWidth + 2 * signSpaceOffset;
                    // construct left bracket
                    leftBracket = new Polyline();
                    leftBracket.Stroke = Brushes.Black;
                    leftBracket.StrokeThickness = bracketHeight;
                    leftBracket.StrokeStartLineCap = PenLineCap.Round;
                    leftBracket.StrokeEndLineCap = PenLineCap.Round;
                    pCollection = new PointCollection();
                    pCollection.Add(new Point(bracketWidth, bracketWidth));
                    pCollection.Add(new Point(bracketWidth, height - bracketWidth));
                    pCollection.Add(new Point(bracketWidth + signSpaceOffset, height - bracketWidth));
                    leftBracket.Points = pCollection;
                    // construct right bracket
                    rightBracket = new Polyline();
                    rightBracket.Stroke = Brushes.Black;
                    rightBracket.StrokeThickness = bracketHeight;
                    rightBracket.StrokeStartLineCap = PenLineCap.Round;
                    rightBracket.StrokeEndLineCap = PenLineCap.Round;
                    pCollection = new PointCollection();
                    pCollection.Add(new Point(width - bracketWidth, bracketWidth));
                    pCollection.Add(new Point(width - bracketWidth, height - bracketWidth));
                    pCollection.Add(new Point(width - bracketWidth - signSpaceOffset, height - bracketWidth));
                    rightBracket.Points = pCollection;
                    // reposition inner object
                    horizontalBufferSpace1 = bracketWidth + signSpaceOffset;
                    verticalOffset = bracketWidth + bracketHeight;
                    translateTransform = new TranslateTransform(horizontalBufferSpace1, verticalOffset);
                    containers[0].MathCanvas.RenderTransform = translateTransform;
                    // add elements
                    mathCanvas.Children.Add(containers[0].MathCanvas);
                    mathCanvas.Children.Add(leftBracket);
                    mathCanvas.Children.Add(rightBracket);
                    // set up props for this container
                    sizeD = new Size(width, height);
                    baseline = containers[0].Baseline;
                    midline = containers[0].Midline;
                    break;
                #endregion
                #region INLINE EXPRESSION
                // With exactly two children, the first sits at x = 0 and the second directly after
                // it; the other branch does the same for any count. Both branches align baselines.
                // Example: child A with baseline 12 and height 16 beside child B with baseline 8
                // and height 10 gives baseline 12, moves B down 4 so it spans y 4 to 14, and gives
                // height 16.
                case MathContainerType.inline:
                    if (containers.Count == 2) {
                        // get width and height values
                        height = Math.Max(containers[0].SizeD.Height, containers[1].SizeD.Height);
                        width = containers[0].SizeD.Width + containers[1].SizeD.Width;
                        // The shared baseline and midline are the children's largest values;
                        // height is taken before the shifts and does not grow because of them.
                        baseline = Math.Max(containers[0].Baseline, containers[1].Baseline);
                        midline = Math.Max(containers[0].Midline, containers[1].Midline);
                        // the top
                        verticalOffset = baseline - containers[0].Baseline;
                        translateTransform = new TranslateTransform(0, verticalOffset);
                        containers[0].MathCanvas.RenderTransform = translateTransform;
                        mathCanvas.Children.Add(containers[0].MathCanvas);
                        // the bottom
                        verticalOffset = baseline - containers[1].Baseline;
                        translateTransform = new TranslateTransform(containers[0].SizeD.Width, verticalOffset);
                        containers[1].MathCanvas.RenderTransform = translateTransform;
                        mathCanvas.Children.Add(containers[1].MathCanvas);
                        // set up props for this container
                        sizeD = new Size(width, height);
                    } else {
                        // Handles one child or three and more; an empty list throws at
                        // containers[0]. The first loop collects the total width and the largest
                        // height, baseline and midline. The second loop places each child.
                        height = containers[0].SizeD.Height;
                        width = containers[0].SizeD.Width;
                        baseline = containers[0].Baseline;
                        midline = containers[0].Midline;
                        for (int i = 1; i < containers.Count; i++) {
                            if (containers[i].SizeD.Height > height) {
                                height = containers[i].SizeD.Height;
                            }
                            width += containers[i].SizeD.Width;
                            if (containers[i].Baseline > baseline) {
                                baseline = containers[i].Baseline;
                            }
                            if (containers[i].Midline > midline) {
                                midline = containers[i].Midline;
                            }
                        }
                        tX = 0;
                        for (int i = 0; i < containers.Count; i++) {
                            // Each child drops by the shared baseline minus its own, so all
                            // baselines end up on one line.
                            tY = baseline - containers[i].Baseline;
                            translateTransform = new TranslateTransform(tX, tY);
                            containers[i].MathCanvas.RenderTransform = translateTransform;
                            mathCanvas.Children.Add(containers[i].MathCanvas);
                            // tX adds up the widths, so children touch edge to edge without
                            // overlapping.
                            tX += containers[i].SizeD.Width;
                        }
                        // set up props for this container
                        sizeD = new Size(width, height);
                    }
                    break;
                #endregion
                #region INLINE CENTERED EXPRESSION
                // Works like the two-child inline case but aligns midlines: each child drops by
                // the largest midline minus its own. Only the first two children are read.
                // Baseline is still the largest child baseline and is not adjusted for the shifts.
                case MathContainerType.inlineCentered:
                    height = Math.Max(containers[0].SizeD.Height, containers[1].SizeD.Height);
                    width = containers[0].SizeD.Width + containers[1].SizeD.Width;
                    baseline = Math.Max(containers[0].Baseline, containers[1].Baseline);
                    midline = Math.Max(containers[0].Midline, containers[1].Midline);
                    // the top
                    verticalOffset = midline - containers[0].Midline;
                    translateTransform = new TranslateTransform(0, verticalOffset);
                    containers[0].MathCanvas.RenderTransform = translateTransform;
                    mathCanvas.Children.Add(containers[0].MathCanvas);
                    // the bottom
                    verticalOffset = midline - containers[1].Midline;
                    translateTransform = new TranslateTransform(containers[0].SizeD.Width, verticalOffset);
                    containers[1].MathCanvas.RenderTransform = translateTransform;
                    mathCanvas.Children.Add(containers[1].MathCanvas);
                    // set up props for this container
                    sizeD = new Size(width, height);
                    break;
                #endregion
                #region INTEGRAL
                // The integral sign is a five-point path symbolHeight × signSpaceOffset = 24 units
                // tall. With these values its points are (7,1), (5,3), (4,13), (3,23) and (1,25).
                // The path is built once before the count switch, and each branch moves it and
                // adds it.
                case MathContainerType.integral:
                    // initialize draw tools
                    tX = 0;
                    tY = 0;
                    // now get symbol properties (i.e. width and height)
                    bracketWidth = 1;    // 1 point is left blank here
                    bracketHeight = 0.75; // line thickness
                    signSpaceOffset = 2;
                    symbolHeight = 12;
                    points = new Point[5];
                    points[0] = new Point(bracketWidth + 3 * signSpaceOffset, bracketWidth);
                    points[1] = new Point(bracketWidth + 2 * signSpaceOffset, bracketWidth + 1 * signSpaceOffset);
                    points[2] = new Point(bracketWidth + 1.5 * signSpaceOffset, bracketWidth + 0.5 * symbolHeight * signSpaceOffset);
                    points[3] = new Point(bracketWidth + 1 * signSpaceOffset, bracketWidth + (symbolHeight - 1) * signSpaceOffset);
                    points[4] = new Point(bracketWidth, bracketWidth + symbolHeight * signSpaceOffset);
                    path = clsDrawingTools.DrawPath(points);
                    path.StrokeThickness = bracketHeight;
                    path.Stroke = Brushes.Black;
                    path.StrokeStartLineCap = PenLineCap.Round;
                    path.StrokeEndLineCap = PenLineCap.Round;
                    // now deal with number of arguments ( 1 = no limits, 2 = lower limit)
                    switch (containers.Count) {
                        case 1:
                            // A child taller than the 24-unit sign sets the height, and the sign
                            // is centred on it; otherwise the sign sets the height and the child
                            // is centred on it. Example: a 30-tall child sits at (8, 0), and the
                            // sign moves down by 0.5 × (30 − 24) = 3.
                            if (containers[0].SizeD.Height > symbolHeight * signSpaceOffset) {
                                horizontalBufferSpace1 = 3 * signSpaceOffset + 2 * bracketWidth;
                                verticalOffset = 0;
                                translateTransform = new TranslateTransform(horizontalBufferSpace1, verticalOffset);
                                containers[0].MathCanvas.RenderTransform = translateTransform;
                                mathCanvas.Children.Add(containers[0].MathCanvas);
                                // integral sign
                                height = containers[0].SizeD.Height;
                                width = 2 * bracketWidth + 3 * signSpaceOffset + containers[0].SizeD.Width;
                                sizeD = new Size(width, height);
                                baseline = containers[0].Baseline;
                                midline = containers[0].Baseline;
                                tX = 0;
                                tY = 0.5 * (containers[0].SizeD.Height - symbolHeight * signSpaceOffset);
                                translateTransform = new TranslateTransform(tX, tY);
                                path.RenderTransform = translateTransform;
                                mathCanvas.Children.Add(path);
                            } else {
                                horizontalBufferSpace1 = 3 * signSpaceOffset + bracketWidth;
                                // Example: a 16-tall child with baseline 12.8 sits at (7, 4),
                                // giving height 24, baseline 16.8 and midline 12.
                                verticalOffset = 0.5 * (symbolHeight * signSpaceOffset - containers[0].SizeD.Height);
                                translateTransform = new TranslateTransform(horizontalBufferSpace1, verticalOffset);
                                containers[0].MathCanvas.RenderTransform = translateTransform;
                                mathCanvas.Children.Add(containers[0].MathCanvas);
                                // integral sign
                                height = symbolHeight * signSpaceOffset;
                                width = bracketWidth + 3 * signSpaceOffset + containers[0].SizeD.Width;
                                sizeD = new Size(width, height);
                                baseline = verticalOffset + containers[0].Baseline;
                                midline = 0.5 * height;
                                mathCanvas.Children.Add(path);
                            }
                            break;
                        case 2:
                            // The second child is a lower limit, scaled by subscriptScale and
                            // placed at x = 0, one unit below the bottom of the sign's 24-unit
                            // box. sizeD covers only the sign and the integrand, so the limit is
                            // drawn below the reported height.
                            if (containers[0].SizeD.Height > symbolHeight * signSpaceOffset) {
                                tX = 0;
                                tY = 0.5 * (containers[0].SizeD.Height - symbolHeight * signSpaceOffset);
                                translateTransform = new TranslateTransform(tX, tY);
                                path.RenderTransform = translateTransform;
                                tX = 0;
                                // tY first holds the sign's downward shift and then becomes the
                                // limit's top: that shift plus 24 plus 1.
                                tY = tY + symbolHeight * signSpaceOffset + 1;
                                scaleTransform = new ScaleTransform(subscriptScale, subscriptScale);
                                transformGroup = new TransformGroup();
                                transformGroup.Children.Add(scaleTransform);
                                transformGroup.Children.Add(new TranslateTransform(tX, tY));
                                containers[1].MathCanvas.RenderTransform = transformGroup;
                                mathCanvas.Children.Add(containers[1].MathCanvas);
                                horizontalBufferSpace1 = 3 * signSpaceOffset + 2 * bracketWidth;
                                verticalOffset = 0;
                                translateTransform = new TranslateTransform(horizontalBufferSpace1, verticalOffset);
                                containers[0].MathCanvas.RenderTransform = translateTransform;
                                mathCanvas.Children.Add(containers[0].MathCanvas);
                                // integral sign
                                height = containers[0].SizeD.Height;
                                width = 2 * bracketWidth + 3 * signSpaceOffset + containers[0].SizeD.Width;
                                sizeD = new Size(width, height);
                                baseline = containers[0].Baseline;
                                midline = containers[0].Baseline;
                                mathCanvas.Children.Add(path);
                            } else {
                                horizontalBufferSpace1 = 3 * signSpaceOffset + bracketWidth;
                                // The same centring as the one-child short branch; the limit is
                                // then placed at y = 25, just under the sign.
                                verticalOffset = 0.5 * (symbolHeight * signSpaceOffset - containers[0].SizeD.Height);
                                translateTransform = new TranslateTransform(horizontalBufferSpace1, verticalOffset);
                                containers[0].MathCanvas.RenderTransform = translateTransform;
                                mathCanvas.Children.Add(containers[0].MathCanvas);
                                // integral sign
                                height = symbolHeight * signSpaceOffset;
                                width = bracketWidth + 3 * signSpaceOffset + containers[0].SizeD.Width;
                                sizeD = new Size(width, height);
                                baseline = verticalOffset + containers[0].Baseline;
                                midline = 0.5 * height;
                                tX = 0;
                                tY = symbolHeight * signSpaceOffset + 1;
                                scaleTransform = new ScaleTransform(subscriptScale, subscriptScale);
                                transformGroup = new TransformGroup();
                                transformGroup.Children.Add(scaleTransform);
                                transformGroup.Children.Add(new TranslateTransform(tX, tY));
                                containers[1].MathCanvas.RenderTransform = transformGroup;
                                mathCanvas.Children.Add(containers[1].MathCanvas);
                                mathCanvas.Children.Add(path);
                            }
                            break;
                        case 3:
                            break;
                        default:
                            throw new System.SystemException("Incorrect number of arguments in container list");
                    }
                    break;
                #endregion
                #region LEFT BRACE
                case MathContainerType.leftBrace:
                    tBlock = new TextBlock();
                    tBlock.Text = "{";
                    tBlock.Background = backgroundBrush;
                    tBlock.Margin = new Thickness(margin);
                    sizeD = GetSize(tBlock);
                    scaleTransform = new ScaleTransform(1.0, containers[0].SizeD.Height / sizeD.Height);
                    // Uses the same glyph test as the braces case: below 1.5 times the glyph
                    // height the text glyphs are stretched; otherwise paths are drawn.
                    if (scaleTransform.ScaleY < 1.5) {
                        tCanvas = new Canvas();
                        tCanvas.Children.Add(tBlock);
                        tCanvas.RenderTransform = scaleTransform;
                        // add left brace, parentheses
                        mathCanvas.Children.Add(tCanvas);
                        horizontalBufferSpace1 = sizeD.Width;
                        translateTransform = new TranslateTransform(horizontalBufferSpace1, 0);
                        containers[0].MathCanvas.RenderTransform = translateTransform;
                        mathCanvas.Children.Add(containers[0].MathCanvas);
                        // add right brace, parentheses
                        tBlock = new TextBlock();
                        tBlock.Text = "}";
                        tBlock.Background = backgroundBrush;
                        tBlock.Margin = new Thickness(margin);
                        translateTransform = new TranslateTransform(horizontalBufferSpace1 + containers[0].SizeD.Width, 0);
                        scaleTransform = new ScaleTransform(1.0, containers[0].SizeD.Height / sizeD.Height);
                        transformGroup = new TransformGroup();
                        transformGroup.Children.Add(scaleTransform);
                        transformGroup.Children.Add(translateTransform);
                        tCanvas = new Canvas();
                        tCanvas.Children.Add(tBlock);
                        tCanvas.RenderTransform = transformGroup;
                        mathCanvas.Children.Add(tCanvas);
                        // set various sizes, etc.
                        height = containers[0].SizeD.Height;
                        width = 2 * horizontalBufferSpace1 + containers[0].SizeD.Width;
                        sizeD = new Size(width, height);
                        baseline = containers[0].Baseline;
                        midline = containers[0].Midline;
                    } else {
                        // get width and height values
                        bracketWidth = 1;
                        bracketHeight = 0.75;
                        signSpaceOffset = 2;
                        // Only a left brace is drawn in this branch, so width reserves room on one
                        // side: child width + bracketWidth + 2·signSpaceOffset + bracketHeight.
                        // Example: a 40×30 child gives width 45.75 and height 33.5, with the child
                        // at (5, 1.75).
                        height = containers[0].SizeD.Height + 2 * bracketHeight + 2 * bracketWidth;
                        width = containers[0].SizeD.Width + bracketWidth + 2 * signSpaceOffset + bracketHeight;

                        // add container 1 (left side)
                        horizontalBufferSpace1 = bracketWidth + 2 * signSpaceOffset;
                        verticalOffset = bracketWidth + bracketHeight;
                        translateTransform = new TranslateTransform(horizontalBufferSpace1, verticalOffset);
                        containers[0].MathCanvas.RenderTransform = translateTransform;
                        mathCanvas.Children.Add(containers[0].MathCanvas);

                        // upper left curve part of left brace
                        points = new Point[5];
                        points[0] = new Point(bracketWidth + 2 * signSpaceOffset, bracketWidth);
                        points[1] = new Point(bracketWidth + signSpaceOffset, bracketWidth + 1 * signSpaceOffset);
                        points[2] = new Point(bracketWidth + signSpaceOffset, 0.25 * height);
                        points[3] = new Point(bracketWidth + signSpaceOffset, 0.5 * height - signSpaceOffset);
                        points[4] = new Point(bracketWidth, 0.5 * height);
                        path = clsDrawingTools.DrawPath(points);
                        path.StrokeThickness = bracketHeight;
                        path.Stroke = Brushes.Black;
                        path.StrokeStartLineCap = PenLineCap.Round;
                        path.StrokeEndLineCap = PenLineCap.Round;
                        mathCanvas.Children.Add(path);

                        // lower left curve part of left brace
                        points = new Point[5];
                        points[4] = new Point(bracketWidth + 2 * signSpaceOffset, height - bracketWidth);
                        points[3] = new Point(bracketWidth + signSpaceOffset, height - bracketWidth - 1 * signSpaceOffset);
                        points[2] = new Point(bracketWidth + signSpaceOffset, 0.75 * height);
                        points[1] = new Point(bracketWidth + signSpaceOffset, 0.5 * height + signSpaceOffset);
                        points[0] = new Point(bracketWidth, 0.5 * height);
                        path = clsDrawingTools.DrawPath(points);
                        path.StrokeThickness = bracketHeight;
                        path.Stroke = Brushes.Black;
                        path.StrokeStartLineCap = PenLineCap.Round;
                        path.StrokeEndLineCap = PenLineCap.Round;
                        mathCanvas.Children.Add(path);

                        // set up props for this container
                        sizeD = new Size(width, height);
                        // As in the braces path branch, baseline and midline sit at half the
                        // height.
                        baseline = 0.5 * height;
                        midline = 0.5 * height;
                    }
                    break;
                #endregion
                #region NTHROOT
                // Draws a radical from four round-capped lines: a short tick at half height, a
                // down stroke, a long up stroke and the overbar. The radicand goes under the bar.
                // The second child, scaled by superscriptScale, goes at (2, 0) above the tick and
                // is not counted in sizeD. The local width starts as the 1-unit gap above and
                // below the radicand and is overwritten with the final width later.
                case MathContainerType.nthRoot:
                    tX = 0;
                    tY = 0;
                    int topArrowHeight = 2;
                    width = 1;  // base arrow width
                    height = containers[0].SizeD.Height + 2 * width;
                    bracketWidth = 1;    // 1 point is left blank here
                    bracketHeight = 0.75; // line thickness
                    // base arrow
                    Line = new Line();
                    Line.Stroke = Brushes.Black;
                    Line.X1 = bracketWidth;
                    Line.X2 = bracketWidth + topArrowHeight;
                    Line.Y1 = 0.5 * height;
                    Line.Y2 = 0.5 * height;
                    Line.StrokeThickness = bracketHeight;
                    Line.StrokeStartLineCap = PenLineCap.Round;
                    Line.StrokeEndLineCap = PenLineCap.Round;
                    leftLine = Line;

                    Line = new Line();
                    Line.Stroke = Brushes.Black;
                    Line.X1 = bracketWidth + topArrowHeight;
                    // The strokes lean by tan(22°) ≈ 0.404 over half the height and by tan(12°) ≈
                    // 0.213 over the full height. Example: a 20×16 radicand gives height 18. The
                    // tick runs from x 1 to 3 at y 9, the down stroke ends at (6.64, 17) and the
                    // up stroke at (10.46, 1).
                    Line.X2 = Line.X1 + 0.5 * height * Math.Tan(22 * Math.PI / 180);
                    Line.Y1 = 0.5 * height;
                    Line.Y2 = height - bracketWidth;
                    Line.StrokeThickness = bracketHeight;
                    Line.StrokeStartLineCap = PenLineCap.Round;
                    Line.StrokeEndLineCap = PenLineCap.Round;
                    upwardLeftLine = Line;

                    tX = Line.X2;
                    Line = new Line();
                    Line.Stroke = Brushes.Black;
                    Line.X1 = tX;
                    Line.X2 = tX + (height * Math.Tan(12 * Math.PI / 180));
                    Line.Y1 = height - bracketWidth;
                    Line.Y2 = bracketWidth;
                    Line.StrokeThickness = bracketHeight;
                    Line.StrokeStartLineCap = PenLineCap.Round;
                    Line.StrokeEndLineCap = PenLineCap.Round;
                    upwardRightLine = Line;

                    tX = Line.X2;
                    tY = bracketWidth;

                    Line = new Line();
                    Line.Stroke = Brushes.Black;
                    Line.X1 = tX;
                    // The bar runs past the radicand by one unit; in the example it ends at 10.46
                    // + 20 + 1 = 31.46, which is also the final width.
                    Line.X2 = tX + containers[0].SizeD.Width + bracketWidth;
                    Line.Y1 = bracketWidth;
                    Line.Y2 = bracketWidth;
                    Line.StrokeThickness = bracketHeight;
                    Line.StrokeStartLineCap = PenLineCap.Round;
                    Line.StrokeEndLineCap = PenLineCap.Round;
                    rightLine = Line;

                    width = tX + containers[0].SizeD.Width + bracketWidth;
                    tY = bracketWidth;
                    // The radicand's top sits one unit below the container top, under the bar, so
                    // baseline and midline are the radicand's values plus one.
                    translateTransform = new TranslateTransform(tX, tY);
                    containers[0].MathCanvas.RenderTransform = translateTransform;
                    mathCanvas.Children.Add(containers[0].MathCanvas);
                    // map container
                    translateTransform = new TranslateTransform(topArrowHeight, 0);
                    scaleTransform = new ScaleTransform(superscriptScale, superscriptScale);
                    transformGroup = new TransformGroup();
                    // Scale first and then translate, so the second child's offset of 2 stays in
                    // unscaled units.
                    transformGroup.Children.Add(scaleTransform);
                    transformGroup.Children.Add(translateTransform);

                    containers[1].MathCanvas.RenderTransform = transformGroup;
                    mathCanvas.Children.Add(containers[1].MathCanvas);
                    mathCanvas.Children.Add(leftLine);
                    mathCanvas.Children.Add(upwardLeftLine);
                    mathCanvas.Children.Add(upwardRightLine);
                    mathCanvas.Children.Add(rightLine);
                    // set up props for this container
                    sizeD = new Size(width, height);
                    baseline = containers[0].Baseline + bracketWidth;
                    midline = containers[0].Midline + bracketWidth;
                    break;
                #endregion
                #region PARENTHESES
                case MathContainerType.parentheses:
                    tBlock = new TextBlock();
                    tBlock.Text = "(";
                    tBlock.Background = backgroundBrush;
                    tBlock.Margin = new Thickness(margin);
                    sizeD = GetSize(tBlock);
                    // Uses the same stretch test as the braces case, this time on a "(" glyph.
                    scaleTransform = new ScaleTransform(1.0, containers[0].SizeD.Height / sizeD.Height);
                    if (scaleTransform.ScaleY < 1.5) {
                        tCanvas = new Canvas();
                        tCanvas.Children.Add(tBlock);
                        tCanvas.RenderTransform = scaleTransform;
                        // add left brace, parentheses
                        mathCanvas.Children.Add(tCanvas);
                        horizontalBufferSpace1 = sizeD.Width;
                        translateTransform = new TranslateTransform(horizontalBufferSpace1, 0);
                        containers[0].MathCanvas.RenderTransform = translateTransform;
                        mathCanvas.Children.Add(containers[0].MathCanvas);
                        // add right brace, parentheses
                        tBlock = new TextBlock();
                        tBlock.Text = ")";
                        tBlock.Background = backgroundBrush;
                        tBlock.Margin = new Thickness(margin);
                        translateTransform = new TranslateTransform(horizontalBufferSpace1 + containers[0].SizeD.Width, 0);
                        scaleTransform = new ScaleTransform(1.0, containers[0].SizeD.Height / sizeD.Height);
                        transformGroup = new TransformGroup();
                        transformGroup.Children.Add(scaleTransform);
                        transformGroup.Children.Add(translateTransform);
                        tCanvas = new Canvas();
                        tCanvas.Children.Add(tBlock);
                        tCanvas.RenderTransform = transformGroup;
                        mathCanvas.Children.Add(tCanvas);
                        // set various sizes, etc.
                        height = containers[0].SizeD.Height;
                        width = 2 * horizontalBufferSpace1 + containers[0].SizeD.Width;
                        sizeD = new Size(width, height);
                        baseline = containers[0].Baseline;
                        midline = containers[0].Midline;
                    } else {
                        // get width and height values
                        bracketWidth = 1;
                        bracketHeight = 0.75;
                        signSpaceOffset = 2;
                        // Example: a 20×16 child gives height 19.5 and width 27.5 and sits at (3,
                        // 1.75).
                        height = containers[0].SizeD.Height + 2 * bracketHeight + 2 * bracketWidth;
                        width = containers[0].SizeD.Width + 2 * bracketWidth + 2 * signSpaceOffset + 2 * bracketHeight;

                        // add container 1 (left side)
                        horizontalBufferSpace1 = bracketWidth + signSpaceOffset;
                        verticalOffset = bracketWidth + bracketHeight;
                        translateTransform = new TranslateTransform(horizontalBufferSpace1, verticalOffset);
                        containers[0].MathCanvas.RenderTransform = translateTransform;
                        mathCanvas.Children.Add(containers[0].MathCanvas);

                        // left parenthesis
                        points = new Point[5];
                        // Each parenthesis is a five-point path that bows outward. In the example
                        // the left one runs through (3,1), (1,7), (1,9.75), (1,12.5) and (3,18.5);
                        // the right one mirrors it from width.
                        points[0] = new Point(bracketWidth + signSpaceOffset, bracketWidth);
                        points[1] = new Point(bracketWidth, bracketWidth + 3 * signSpaceOffset);
                        points[2] = new Point(bracketWidth, 0.5 * height);
                        points[3] = new Point(bracketWidth, height - bracketWidth - 3 * signSpaceOffset);
                        points[4] = new Point(bracketWidth + signSpaceOffset, height - bracketWidth);
                        path = clsDrawingTools.DrawPath(points);
                        path.StrokeThickness = bracketHeight;
                        path.Stroke = Brushes.Black;
                        path.StrokeStartLineCap = PenLineCap.Round;
                        path.StrokeEndLineCap = PenLineCap.Round;
                        mathCanvas.Children.Add(path);

                        // right parenthesis
                        points = new Point[5];
                        points[0] = new Point(width - bracketWidth - signSpaceOffset, bracketWidth);
                        points[1] = new Point(width - bracketWidth, bracketWidth + 3 * signSpaceOffset);
                        points[2] = new Point(width - bracketWidth, 0.5 * height);
                        points[3] = new Point(width - bracketWidth, height - bracketWidth - 3 * signSpaceOffset);
                        points[4] = new Point(width - bracketWidth - signSpaceOffset, height - bracketWidth);
                        path = clsDrawingTools.DrawPath(points);
                        path.StrokeThickness = bracketHeight;
                        path.Stroke = Brushes.Black;
                        path.StrokeStartLineCap = PenLineCap.Round;
                        path.StrokeEndLineCap = PenLineCap.Round;
                        mathCanvas.Children.Add(path);

                        // set up props for this container
                        sizeD = new Size(width, height);
                        // Unlike the brace path branch, this one keeps the child's own baseline
                        // and midline.
                        baseline = containers[0].Baseline;
                        midline = containers[0].Midline;
                    }
                    break;
                #endregion
                #region SQUARE BRACKETS
                // Each bracket is a four-point polyline with short strokes of length
                // signSpaceOffset at the top and bottom. Sizes and the child offset match the
                // ceiling and floor cases.
                case MathContainerType.squareBrackets:
                    // get width and height values
                    bracketWidth = 1;
                    bracketHeight = 0.75;
                    signSpaceOffset = 2;
                    height = containers[0].SizeD.Height + 2 * bracketHeight + 2 * bracketWidth;
                    width = containers[0].SizeD.Width + 2 * bracketWidth + 2 * signSpaceOffset;
                    // construct left bracket
                    leftBracket = new Polyline();
                    leftBracket.Stroke = Brushes.Black;
                    leftBracket.StrokeThickness = bracketHeight;
                    leftBracket.StrokeStartLineCap = PenLineCap.Round;
                    leftBracket.StrokeEndLineCap = PenLineCap.Round;
                    pCollection = new PointCollection();
                    pCollection.Add(new Point(bracketWidth + signSpaceOffset, bracketWidth));
                    pCollection.Add(new Point(bracketWidth, bracketWidth));
                    pCollection.Add(new Point(bracketWidth, height - bracketWidth));
                    pCollection.Add(new Point(bracketWidth + signSpaceOffset, height - bracketWidth));
                    leftBracket.Points = pCollection;
                    // construct right bracket
                    rightBracket = new Polyline();
                    rightBracket.Stroke = Brushes.Black;
                    rightBracket.StrokeThickness = bracketHeight;
                    rightBracket.StrokeStartLineCap = PenLineCap.Round;
                    rightBracket.StrokeEndLineCap = PenLineCap.Round;
                    pCollection = new PointCollection();
                    pCollection.Add(new Point(width - bracketWidth - signSpaceOffset, bracketWidth));
                    pCollection.Add(new Point(width - bracketWidth, bracketWidth));
                    pCollection.Add(new Point(width - bracketWidth, height - bracketWidth));
                    pCollection.Add(new Point(width - bracketWidth - signSpaceOffset, height - bracketWidth));
                    rightBracket.Points = pCollection;
                    // reposition inner object
                    horizontalBufferSpace1 = bracketWidth + signSpaceOffset;
                    verticalOffset = bracketWidth + bracketHeight;
                    translateTransform = new TranslateTransform(horizontalBufferSpace1, verticalOffset);
                    containers[0].MathCanvas.RenderTransform = translateTransform;
                    // add elements
                    mathCanvas.Children.Add(containers[0].MathCanvas);
                    mathCanvas.Children.Add(leftBracket);
                    mathCanvas.Children.Add(rightBracket);
                    // set up props for this container
                    sizeD = new Size(width, height);
                    baseline = containers[0].Baseline;
                    midline = containers[0].Midline;
                    break;
                #endregion
                #region SQUARE ROOT
                // Uses the same radical geometry as nthRoot, without a second child. The tick
                // length and the gap are separate locals here, so width is set only once, at the
                // end.
                case MathContainerType.squareRoot:
                    tX = 0;
                    tY = 0;
                    int squareRootArrowHeight = 2;
                    int squareRootArrowWidth = 1;  // base arrow width
                    height = containers[0].SizeD.Height + 2 * squareRootArrowWidth;
                    bracketWidth = 1;    // 1 point is left blank here
                    bracketHeight = 0.75; // line thickness
                    // base arrow
                    Line = new Line();
                    Line.Stroke = Brushes.Black;
                    Line.X1 = bracketWidth;
                    Line.X2 = bracketWidth + squareRootArrowHeight;
                    Line.Y1 = 0.5 * height;
                    Line.Y2 = 0.5 * height;
                    Line.StrokeThickness = bracketHeight;
                    Line.StrokeStartLineCap = PenLineCap.Round;
                    Line.StrokeEndLineCap = PenLineCap.Round;
                    leftLine = Line;

                    Line = new Line();
                    Line.Stroke = Brushes.Black;
                    Line.X1 = bracketWidth + squareRootArrowHeight;
                    Line.X2 = Line.X1 + 0.5 * height * Math.Tan(22 * Math.PI / 180);
                    Line.Y1 = 0.5 * height;
                    Line.Y2 = height - bracketWidth;
                    Line.StrokeThickness = bracketHeight;
                    Line.StrokeStartLineCap = PenLineCap.Round;
                    Line.StrokeEndLineCap = PenLineCap.Round;
                    upwardLeftLine = Line;

                    tX = Line.X2;
                    Line = new Line();
                    Line.Stroke = Brushes.Black;
                    Line.X1 = tX;
                    Line.X2 = tX + (height * Math.Tan(12 * Math.PI / 180));
                    Line.Y1 = height - bracketWidth;
                    Line.Y2 = bracketWidth;
                    Line.StrokeThickness = bracketHeight;
                    Line.StrokeStartLineCap = PenLineCap.Round;
                    Line.StrokeEndLineCap = PenLineCap.Round;
                    upwardRightLine = Line;

                    tX = Line.X2;
                    tY = bracketWidth;

                    Line = new Line();
                    Line.Stroke = Brushes.Black;
                    Line.X1 = tX;
                    Line.X2 = tX + containers[0].SizeD.Width + bracketWidth;
                    Line.Y1 = bracketWidth;
                    Line.Y2 = bracketWidth;
                    Line.StrokeThickness = bracketHeight;
                    Line.StrokeStartLineCap = PenLineCap.Round;
                    Line.StrokeEndLineCap = PenLineCap.Round;
                    rightLine = Line;

                    // The final width ends at the overbar's right end, one unit past the radicand.
                    width = tX + containers[0].SizeD.Width + bracketWidth;
                    tY = bracketWidth;
                    translateTransform = new TranslateTransform(tX, tY);
                    containers[0].MathCanvas.RenderTransform = translateTransform;
                    mathCanvas.Children.Add(containers[0].MathCanvas);
                    mathCanvas.Children.Add(leftLine);
                    mathCanvas.Children.Add(upwardLeftLine);
                    mathCanvas.Children.Add(upwardRightLine);
                    mathCanvas.Children.Add(rightLine);
                    // set up props for this container
                    sizeD = new Size(width, height);
                    baseline = containers[0].Baseline + bracketWidth;
                    midline = containers[0].Midline + bracketWidth;
                    break;
                #endregion
                #region SUB/SUPERSCRIPT
                // Places the superscript as in the exponent case, then the subscript below it at
                // the base's right edge.
                case MathContainerType.subSuperScript:
                    // get width and height values
                    height = superscriptScale * containers[1].SizeD.Height + superscriptOffset * containers[0].SizeD.Height;
                    // Width adds whichever scaled script is wider. Example: with a 10×16 base and
                    // 8-wide scripts, width is 10 + max(4.8, 4.96) = 14.96.
                    width = containers[0].SizeD.Width + Math.Max(superscriptScale * containers[1].SizeD.Width, subscriptScale * containers[2].SizeD.Width);
                    verticalOffset = height - containers[0].SizeD.Height;
                    // inserrt base first
                    translateTransform = new TranslateTransform(0, verticalOffset);
                    containers[0].MathCanvas.RenderTransform = translateTransform;
                    mathCanvas.Children.Add(containers[0].MathCanvas);
                    // insert superscript next
                    translateTransform = new TranslateTransform(containers[0].SizeD.Width, 0);
                    scaleTransform = new ScaleTransform(superscriptScale, superscriptScale);
                    transformGroup = new TransformGroup();
                    transformGroup.Children.Add(scaleTransform);
                    transformGroup.Children.Add(translateTransform);
                    containers[1].MathCanvas.RenderTransform = transformGroup;
                    mathCanvas.Children.Add(containers[1].MathCanvas);
                    // insert subscript next
                    baseline = verticalOffset + containers[0].Baseline;
                    midline = verticalOffset + containers[0].Midline;
                    verticalGap = 0;
                    // The subscript's top is the base offset plus 1.16 × base height minus 0.62 ×
                    // subscript height. Example: 0.64 + 18.56 − 9.92 = 9.28.
                    verticalOffset += (1 + subscriptOffset) * containers[0].SizeD.Height - subscriptScale * containers[2].SizeD.Height;
                    // The height grows by 0.62 × base height: 16.64 + 9.92 = 26.56 in the example.
                    height += subscriptScale * containers[0].SizeD.Height + verticalGap;
                    translateTransform = new TranslateTransform(containers[0].SizeD.Width, verticalOffset);
                    scaleTransform = new ScaleTransform(superscriptScale, superscriptScale);
                    transformGroup = new TransformGroup();
                    transformGroup.Children.Add(scaleTransform);
                    transformGroup.Children.Add(translateTransform);
                    containers[2].MathCanvas.RenderTransform = transformGroup;
                    mathCanvas.Children.Add(containers[2].MathCanvas);
                    // set up props for this container
                    sizeD = new Size(width, height);
                    break;
                #endregion
                #region SUBSCRIPT
                // The base stays at the origin. The subscript, scaled by subscriptScale, starts at
                // the base's right edge with its bottom at 1.16 × base height, so the container
                // height is 1.16 × base height however large the subscript is.
                case MathContainerType.subScript:
                    // get width and height values
                    mathCanvas.Children.Add(containers[0].MathCanvas);
                    tX = containers[0].SizeD.Width;
                    // Example: a 10×16 base and an 8×16 subscript give tY = 18.56 − 9.92 = 8.64,
                    // height 18.56 and width 14.96. A subscript taller than 1.16 / 0.62 ≈ 1.87
                    // times the base gives a negative tY and starts above the top.
                    tY = (1 + subscriptOffset) * containers[0].SizeD.Height - subscriptScale * containers[1].SizeD.Height;
                    translateTransform = new TranslateTransform(tX, tY);
                    scaleTransform = new ScaleTransform(subscriptScale, subscriptScale);
                    transformGroup = new TransformGroup();
                    transformGroup.Children.Add(scaleTransform);
                    transformGroup.Children.Add(translateTransform);
                    containers[1].MathCanvas.RenderTransform = transformGroup;
                    mathCanvas.Children.Add(containers[1].MathCanvas);
                    height = tY + subscriptScale * containers[1].sizeD.Height;
                    width = containers[0].SizeD.Width + subscriptScale * containers[1].SizeD.Width;
                    sizeD = new Size(width, height);
                    baseline = containers[0].Baseline;
                    midline = containers[0].Midline;
                    break;
                #endregion
                #region SUBSCRIPT CONJUGATE
                // Combines the conjugate and subscript layouts: a "*" leaf at the base's top
                // right, and the scaled subscript below it at the same x.
                case MathContainerType.subscriptConjugate:
                    mathCanvas.Children.Add(containers[0].MathCanvas);
                    tcon = new clsMathContainer("*");
                    tX = containers[0].SizeD.Width;
                    tY = 0;
                    translateTransform = new TranslateTransform(tX, tY);
                    tcon.MathCanvas.RenderTransform = translateTransform;
                    mathCanvas.Children.Add(tcon.MathCanvas);
                    tX = containers[0].SizeD.Width;
                    tY = (1 + subscriptOffset) * containers[0].SizeD.Height - subscriptScale * containers[1].SizeD.Height;
                    translateTransform = new TranslateTransform(tX, tY);
                    scaleTransform = new ScaleTransform(subscriptScale, subscriptScale);
                    transformGroup = new TransformGroup();
                    transformGroup.Children.Add(scaleTransform);
                    transformGroup.Children.Add(translateTransform);
                    containers[1].MathCanvas.RenderTransform = transformGroup;
                    mathCanvas.Children.Add(containers[1].MathCanvas);
                    height = tY + subscriptScale * containers[1].SizeD.Height;
                    // Width adds whichever is wider, the scaled subscript or the star. Height
                    // follows the subscript rule, 1.16 × base height.
                    width = containers[0].SizeD.Width + Math.Max(subscriptScale * containers[1].SizeD.Width, tcon.SizeD.Width);
                    sizeD = new Size(width, height);
                    baseline = containers[0].Baseline;
                    midline = containers[0].Midline;
                    ascenderLine = containers[0].AscenderLine;
                    descenderLine = containers[0].DescenderLine;
                    break;
                #endregion
                #region SUBSCRIPT PRIME
                // Same layout as subscriptConjugate with a prime glyph leaf in place of the star.
                // Here the width adds only the scaled subscript's width.
                case MathContainerType.subscriptPrime:
                    mathCanvas.Children.Add(containers[0].MathCanvas);
                    tcon = new clsMathContainer("′");
                    tX = containers[0].SizeD.Width;
                    tY = 0;
                    translateTransform = new TranslateTransform(tX, tY);
                    tcon.MathCanvas.RenderTransform = translateTransform;
                    mathCanvas.Children.Add(tcon.MathCanvas);
                    tX = containers[0].SizeD.Width;
                    tY = (1 + subscriptOffset) * containers[0].SizeD.Height - subscriptScale * containers[1].SizeD.Height;
                    translateTransform = new TranslateTransform(tX, tY);
                    scaleTransform = new ScaleTransform(subscriptScale, subscriptScale);
                    transformGroup = new TransformGroup();
                    transformGroup.Children.Add(scaleTransform);
                    transformGroup.Children.Add(translateTransform);
                    containers[1].MathCanvas.RenderTransform = transformGroup;
                    mathCanvas.Children.Add(containers[1].MathCanvas);
                    height = tY + subscriptScale * containers[1].sizeD.Height;
                    width = containers[0].SizeD.Width + subscriptScale * containers[1].SizeD.Width;
                    sizeD = new Size(width, height);
                    baseline = containers[0].Baseline;
                    midline = containers[0].Midline;
                    break;
                #endregion
                #region SUB-SUB SCRIPT
                case MathContainerType.subSubScript:
                    // get width and height values
                    height = (1 + subscriptScale) * containers[0].SizeD.Height;
                    width = containers[0].SizeD.Width + subscriptScale * containers[1].SizeD.Width + subscriptScale * containers[2].SizeD.Width;
                    // The base moves right by the first subscript's scaled width, 4.96 in the
                    // example, and stays at y = 0, so baseline and midline are the base's.
                    tX = subscriptScale * containers[1].SizeD.Width;
                    tY = 0;
                    translateTransform = new TranslateTransform(tX, tY);
                    containers[0].MathCanvas.RenderTransform = translateTransform;
                    mathCanvas.Children.Add(containers[0].MathCanvas);
                    // now add 1st subscript
                    tX = 0;
                    tY = (1 + subscriptOffset) * containers[0].SizeD.Height - subscriptScale * containers[1].SizeD.Height;
                    translateTransform = new TranslateTransform(tX, tY);
                    scaleTransform = new ScaleTransform(subscriptScale, subscriptScale);
                    transformGroup = new TransformGroup();
                    transformGroup.Children.Add(scaleTransform);
                    transformGroup.Children.Add(translateTransform);
                    containers[1].MathCanvas.RenderTransform = transformGroup;
                    mathCanvas.Children.Add(containers[1].MathCanvas);
                    // now add 2nd subscript
                    tX = containers[0].SizeD.Width + subscriptScale * containers[1].SizeD.Width;
                    tY = (1 + subscriptOffset) * containers[0].SizeD.Height - subscriptScale * containers[2].SizeD.Height;
                    translateTransform = new TranslateTransform(tX, tY);
                    scaleTransform = new ScaleTransform(subscriptScale, subscriptScale);
                    transformGroup = new TransformGroup();
                    transformGroup.Children.Add(scaleTransform);
                    transformGroup.Children.Add(translateTransform);
                    containers[2].MathCanvas.RenderTransform = transformGroup;
                    mathCanvas.Children.Add(containers[2].MathCanvas);
                    // set up props for this container
                    sizeD = new Size(width, height);
                    baseline = containers[0].Baseline;
                    midline = containers[0].Midline;
                    break;
                #endregion
                #region SUM
                // signSpaceOffset is reused here as the sign's width, 0.75 × 12 = 9. A summand
                // counts as tall when it exceeds symbolHeight × arrowBorder = 24. The drawn sign
                // comes from clsMathSymbols.GetSumSymbol. Any count other than one, two or three
                // throws SystemException.
                case MathContainerType.sum:
                    tX = 0;
                    tY = 0;
                    bracketWidth = 1;
                    bracketHeight = 0.75; // line thickness
                    int arrowBorder = 2;  // border on top of sigma symbol
                    symbolHeight = 12;
                    signSpaceOffset = 0.75 * symbolHeight;  // width of the sigma symbol

                    // construct polyline for symbol
                    Polyline signBracket = new Polyline();
                    signBracket.Stroke = Brushes.Black;
                    signBracket.StrokeThickness = bracketHeight;
                    signBracket.StrokeStartLineCap = PenLineCap.Round;
                    signBracket.StrokeEndLineCap = PenLineCap.Round;
                    PointCollection pc = new PointCollection();
                    pc.Add(new Point(bracketWidth + signSpaceOffset, bracketWidth + arrowBorder));
                    pc.Add(new Point(bracketWidth + signSpaceOffset, bracketWidth));
                    pc.Add(new Point(bracketWidth, bracketWidth));
                    pc.Add(new Point(bracketWidth + 0.66 * signSpaceOffset, bracketWidth + 0.5 * symbolHeight));
                    pc.Add(new Point(bracketWidth, bracketWidth + symbolHeight));
                    pc.Add(new Point(bracketWidth + signSpaceOffset, bracketWidth + symbolHeight));
                    pc.Add(new Point(bracketWidth + signSpaceOffset, bracketWidth + symbolHeight - arrowBorder));
                    signBracket.Points = pc;

                    switch (containers.Count) {
                        case 1:
                            // A summand taller than 24 sets the height, and the sign is centred on
                            // it. Example: a 30-tall summand sits at (11, 0), and the sign moves
                            // down 0.5 × (30 − 12) = 9.
                            if (containers[0].SizeD.Height > symbolHeight * arrowBorder) {
                                horizontalBufferSpace1 = signSpaceOffset + 2 * bracketWidth;
                                verticalOffset = 0;
                                translateTransform = new TranslateTransform(horizontalBufferSpace1, verticalOffset);
                                containers[0].MathCanvas.RenderTransform = translateTransform;
                                mathCanvas.Children.Add(containers[0].MathCanvas);
                                // sum sign
                                height = containers[0].SizeD.Height;
                                width = 2 * bracketWidth + signSpaceOffset + containers[0].SizeD.Width;
                                sizeD = new Size(width, height);
                                baseline = containers[0].Baseline;
                                midline = containers[0].Baseline;
                                tX = 0;
                                tY = 0.5 * (containers[0].SizeD.Height - symbolHeight);
                                translateTransform = new TranslateTransform(tX, tY);
                                path = clsMathSymbols.GetSumSymbol(symbolHeight);
                                path.RenderTransform = translateTransform;
                                mathCanvas.Children.Add(path);
                            } else {
                                horizontalBufferSpace1 = signSpaceOffset + 2 * bracketWidth;
                                // In the short branch height is 14, and the summand is centred on
                                // the 12-unit sign. A 16-tall summand gets 0.5 × (12 − 16) = −2
                                // and so starts 2 units above the top.
                                verticalOffset = 0.5 * (symbolHeight - containers[0].SizeD.Height);
                                translateTransform = new TranslateTransform(horizontalBufferSpace1, verticalOffset);
                                containers[0].MathCanvas.RenderTransform = translateTransform;
                                mathCanvas.Children.Add(containers[0].MathCanvas);
                                // sum sign
                                height = symbolHeight + arrowBorder;
                                width = signSpaceOffset + 2 * bracketWidth + containers[0].SizeD.Width;
                                sizeD = new Size(width, height);
                                baseline = verticalOffset + containers[0].Baseline;
                                midline = 0.5 * height;
                                mathCanvas.Children.Add(clsMathSymbols.GetSumSymbol(symbolHeight));
                            }
                            break;
                        case 2:
                            if (containers[0].SizeD.Height > symbolHeight * arrowBorder) {
                                // The summand starts after whichever is wider: the sign plus 2, or
                                // the half-scaled lower limit plus 2. The sign and the limit are
                                // centred on each other, and the narrower of the two gets half the
                                // width difference as its x offset. Example: a 30-wide limit
                                // scales to 15, so the summand starts at 17, the limit at x = 0
                                // and the sign at x = 3.
                                horizontalBufferSpace1 = Math.Max(signSpaceOffset + 2 * bracketWidth, sumLimitScale * containers[1].SizeD.Width + 2 * bracketWidth);
                                verticalOffset = 0;
                                translateTransform = new TranslateTransform(horizontalBufferSpace1, verticalOffset);
                                containers[0].MathCanvas.RenderTransform = translateTransform;
                                mathCanvas.Children.Add(containers[0].MathCanvas);
                                // main container size
                                height = containers[0].SizeD.Height;
                                width = horizontalBufferSpace1 + containers[0].SizeD.Width;
                                sizeD = new Size(width, height);
                                baseline = containers[0].Baseline;
                                midline = containers[0].Baseline;
                                // the lower limit
                                if (signSpaceOffset < sumLimitScale * containers[1].SizeD.Width) {
                                    horizontalBufferSpace2 = 0;
                                } else {
                                    horizontalBufferSpace2 = 0.5 * (signSpaceOffset - sumLimitScale * containers[1].SizeD.Width);
                                }
                                // The limit's top is placed at the bottom of the centred 12-unit
                                // sign.
                                verticalOffset = 0.5 * (containers[0].SizeD.Height - symbolHeight) + symbolHeight;
                                transformGroup = new TransformGroup();
                                transformGroup.Children.Add(new ScaleTransform(sumLimitScale, sumLimitScale));
                                transformGroup.Children.Add(new TranslateTransform(horizontalBufferSpace2, verticalOffset));
                                containers[1].MathCanvas.RenderTransform = transformGroup;
                                mathCanvas.Children.Add(containers[1].MathCanvas);
                                // sum sign
                                if (signSpaceOffset > sumLimitScale * containers[1].SizeD.Width) {
                                    horizontalBufferSpace1 = 0;
                                } else {
                                    horizontalBufferSpace1 = 0.5 * (sumLimitScale * containers[1].SizeD.Width - signSpaceOffset);
                                }
                                verticalOffset = 0.5 * (containers[0].SizeD.Height - symbolHeight);
                                translateTransform = new TranslateTransform(horizontalBufferSpace1, verticalOffset);
                                path = clsMathSymbols.GetSumSymbol(symbolHeight);
                                path.RenderTransform = translateTransform;
                                mathCanvas.Children.Add(path);
                            } else {
                                horizontalBufferSpace1 = Math.Max(signSpaceOffset + 2 * bracketWidth, sumLimitScale * containers[1].SizeD.Width + 2 * bracketWidth);
                                verticalOffset = 0;
                                translateTransform = new TranslateTransform(horizontalBufferSpace1, verticalOffset);
                                containers[0].MathCanvas.RenderTransform = translateTransform;
                                mathCanvas.Children.Add(containers[0].MathCanvas);
                                // main container size
                                height = symbolHeight + arrowBorder;
                                width = horizontalBufferSpace1 + containers[0].SizeD.Width;
                                sizeD = new Size(width, height);
                                baseline = containers[0].Baseline;
                                midline = containers[0].Baseline;
                                // the lower limit
                                if (signSpaceOffset < sumLimitScale * containers[1].SizeD.Width) {
                                    horizontalBufferSpace2 = 0;
                                } else {
                                    horizontalBufferSpace2 = 0.5 * (signSpaceOffset - sumLimitScale * containers[1].SizeD.Width);
                                }
                                verticalOffset = 0.5 * (containers[0].SizeD.Height - symbolHeight) + symbolHeight;
                                transformGroup = new TransformGroup();
                                transformGroup.Children.Add(new ScaleTransform(sumLimitScale, sumLimitScale));
                                transformGroup.Children.Add(new TranslateTransform(horizontalBufferSpace2, verticalOffset));
                                containers[1].MathCanvas.RenderTransform = transformGroup;
                                mathCanvas.Children.Add(containers[1].MathCanvas);
                                // sum sign
                                if (signSpaceOffset > sumLimitScale * containers[1].SizeD.Width) {
                                    horizontalBufferSpace1 = 0;
                                } else {
                                    horizontalBufferSpace1 = 0.5 * (sumLimitScale * containers[1].SizeD.Width - signSpaceOffset);
                                }
                                verticalOffset = 0.5 * (containers[0].SizeD.Height - symbolHeight);
                                translateTransform = new TranslateTransform(horizontalBufferSpace1, verticalOffset);
                                path = clsMathSymbols.GetSumSymbol(symbolHeight);
                                path.RenderTransform = translateTransform;
                                // In the short-summand branch the height also grows by the sign's
                                // shift and the scaled limit's height; the tall branch does not
                                // add the limit to sizeD.
                                height += verticalOffset + sumLimitScale * containers[1].sizeD.Height;
                                sizeD = new Size(width, height);
                                mathCanvas.Children.Add(path);
                            }
                            break;
                        case 3:
                            break;
                        default:
                            throw new System.SystemException("Incorrect number of arguments in container list");
                    }
                    break;
                    #endregion
            }
        }
        #endregion

        #region MATH CONTAINER TYPES ALIGNED IN COLUMNS/ROWS
        /// <summary>
        /// Lays out rows × cols children in a grid, read from the list in row-major order (index =
        /// row × cols + column). Each row is as tall as its tallest cell and each column as wide as
        /// its widest. Cells are centred vertically in their row and aligned horizontally in their
        /// column by alignment. A list shorter than rows × cols throws ArgumentOutOfRangeException.
        /// </summary>
        public clsMathContainer(List<clsMathContainer> containers, int rows, int cols, MathContainerAlignment alignment) : this() {
            TranslateTransform translateTransform = null;
            ScaleTransform scaleTransform = null;
            TransformGroup transformGroup = null;

            // Columns are separated by 6 units and rows by 0.
            double largeHoritzontalSpacer = 6;
            double largeVerticalSpacer = 0;
            double width = 0;
            double height = 0;
            double verticalMiddle = 3.5;
            double tX = 0;
            double tY = 0;
            // This local hides the subscriptScale field, so here it is 1 and serves as the left
            // and right padding; horizontalOffset (0) serves as the top and bottom padding.
            double subscriptScale = 1;
            double horizontalOffset = 0;

            double[] heights = new double[rows];
            double[] widths = new double[cols];
            double dx, dy;

            // get widths and heights of all containers
            for (int i = 0; i < rows; i++) {
                for (int j = 0; j < cols; j++) {
                    int index = i * cols + j;
                    if (containers[index].SizeD.Height > heights[i]) {
                        heights[i] = containers[index].SizeD.Height;
                    }
                    if (containers[index].SizeD.Width > widths[j]) {
                        widths[j] = containers[index].SizeD.Width;
                    }
                }
            }
            // get width and height values
            height = 2 * horizontalOffset + (rows - 1) * largeVerticalSpacer + clsArray.Total(heights);
            width = 2 * subscriptScale + (cols - 1) * largeHoritzontalSpacer + clsArray.Total(widths);
            // add containers
            dy = horizontalOffset;
            for (int i = 0; i < rows; i++) {
                // Each column starts at 1 plus the widths and gaps of the columns before it. With
                // column widths 10 and 20, the second column starts at 1 + 10 + 6 = 17.
                dx = subscriptScale;
                for (int j = 0; j < cols; j++) {
                    int index = i * cols + j;
                    // alignment is the same for every cell. The left case never assigns tX, so it
                    // keeps its initial 0 and every cell sits at its column's left edge.
                    switch (alignment) {
                        case MathContainerAlignment.center:
                            tX = 0.5 * (widths[j] - containers[index].SizeD.Width);
                            break;
                        case MathContainerAlignment.right:
                            tX = widths[j] - containers[index].SizeD.Width;
                            break;
                        case MathContainerAlignment.left:
                            break;
                    }
                    // A 10-tall cell in a 16-tall row drops by 3.
                    tY = 0.5 * (heights[i] - containers[index].SizeD.Height);
                    translateTransform = new TranslateTransform(dx + tX, dy + tY);
                    containers[index].MathCanvas.RenderTransform = translateTransform;
                    mathCanvas.Children.Add(containers[index].MathCanvas);
                    dx += widths[j] + largeHoritzontalSpacer;
                }
                dy += heights[i] + largeVerticalSpacer;
            }

            // set up props for this container
            sizeD = new Size(width, height);
            // Baseline and midline both lie 3.5 below the grid's vertical centre, whatever the
            // cells' own baselines are.
            baseline = 0.5 * height + verticalMiddle;
            midline = 0.5 * height + verticalMiddle;
        }
        #endregion

        #region PUBLIC FUNCTIONS

        /// <summary>
        /// Parents read this for layout; the canvas itself is never given a Width or Height.
        /// </summary>
        public Size SizeD {
            get {
                return sizeD;
            }
        }

        /// <summary>
        /// Callers add this canvas to a visual tree. A composite parent replaces its
        /// RenderTransform and adds it to the parent's canvas, so it can be hosted in only one
        /// place at a time.
        /// </summary>
        public Canvas MathCanvas {
            get {
                return mathCanvas;
            }
        }

        public double Baseline {
            get {
                return baseline;
            }
        }

        public double Midline {
            get {
                return midline;
            }
        }

        public double AscenderLine {
            get {
                return ascenderLine;
            }
        }

        public double DescenderLine {
            get {
                return descenderLine;
            }
        }

        /// <summary>
        /// Setting this repaints only this canvas. TextBlocks already built keep the brush they
        /// were given, and child containers keep their own.
        /// </summary>
        public Brush BackgroundBrush {
            get {
                return backgroundBrush;
            }
            set {
                backgroundBrush = value;
                mathCanvas.Background = backgroundBrush;
            }
        }
        #endregion

        #region PRIVATE FUNCTIONS
        /// <summary>
        /// Measures with unlimited space, so the element reports its natural size, margin included,
        /// in DesiredSize. It does not arrange the element or attach it to anything.
        /// </summary>
        public Size GetSize(UIElement element) {
            Size availableSize = new Size(double.PositiveInfinity, double.PositiveInfinity);
            element.Measure(availableSize);
            return (element.DesiredSize);
        }


        /// <summary>
        /// Swaps the hyphen, equals sign, comma and semicolon for the strings clsSpecialCharacters
        /// returns, one character at a time in that order; every occurrence of each is replaced.
        /// </summary>
        private string MakeReplacements(string text) {
            string result = text.Replace("-", clsSpecialCharacters.Get(MathSymbol.minusSign));
            result = result.Replace("=", clsSpecialCharacters.Get(MathSymbol.equalSignOperator));
            result = result.Replace(",", clsSpecialCharacters.Get(MathSymbol.commaHalfSpace));
            result = result.Replace(";", clsSpecialCharacters.Get(MathSymbol.semicolonHalfSpace));
            return result;
        }
        #endregion

        #region STATIC FUNCTIONS
        /// <summary>
        /// Builds an inline expression for the polynomial in which coefficient[i] multiplies
        /// variable raised to the power i, skipping zero coefficients. isDescending only decides
        /// whether terms run from the highest power down or from power 0 up. The result is nested:
        /// each term wraps the expression so far together with its coefficient in one inline
        /// container, and then wraps that with the variable part in another.
        /// </summary>
        public static clsMathContainer CreatePolynomial(double[] coefficient, string variable, bool isDescending,
            MathFontStyle fontStyle, int maxSigFigs) {
            List<clsMathContainer> mathContainers = new List<clsMathContainer>();
            clsMathContainer container = null;
            clsMathContainer varContainer = null;
            string tS = "";
            string tS2 = "";

            if (isDescending) {
                for (int i = coefficient.Length - 1; i >= 0; i--) {
                    double tV = coefficient[i];
                    if (tV != 0) {
                        if (tV > 0) {
                            // The coefficient text is whichever is shorter: the default ToString
                            // passed through clsStringMethods.RemoveTrailingZerosAndDecimal, or
                            // fixed-point with maxSigFigs digits after the decimal point; a tie
                            // keeps the first. Example with maxSigFigs 3: 1/3 formats as "0.333"
                            // under F3, and that text is used whenever the other one is longer
                            // than five characters.
                            tS = clsStringMethods.RemoveTrailingZerosAndDecimal(tV.ToString());
                            string spec = "F";
                            spec += maxSigFigs.ToString();
                            tS2 = tV.ToString(spec);
                            if (tS2.Length < tS.Length) tS = tS2;
                            // Only the first shown term gets no leading " + ". Later positive
                            // terms carry the plus sign inside their own text.
                            if (container == null) {
                                mathContainers.Add(new clsMathContainer(string.Format("{0}", tS)));
                            } else {
                                mathContainers.Add(new clsMathContainer(string.Format(" + {0}", tS)));
                            }
                        } else {
                            // A negative term becomes two leaves, the minus-sign symbol and then
                            // the magnitude, so the sign is a glyph of its own.
                            tV = -tV;
                            tS = clsStringMethods.RemoveTrailingZerosAndDecimal(tV.ToString());
                            string spec = "F";
                            spec += maxSigFigs.ToString();
                            tS2 = tV.ToString(spec);
                            if (tS2.Length < tS.Length) tS = tS2;
                            // The form without a leading space is chosen only when the negative
                            // coefficient belongs to the highest power. If that power's
                            // coefficient is zero, a first shown negative term takes the other
                            // branch. There {0:f6} has no effect on a string argument, because
                            // string does not implement IFormattable, so the text is a space
                            // followed by the digits.
                            if (i == coefficient.Length - 1) {
                                mathContainers.Add(new clsMathContainer(clsSpecialCharacters.Get(MathSymbol.minusSign)));
                                mathContainers.Add(new clsMathContainer(string.Format("{0}", tS)));
                            } else {
                                mathContainers.Add(new clsMathContainer(clsSpecialCharacters.Get(MathSymbol.minusSign)));
                                mathContainers.Add(new clsMathContainer(string.Format(" {0:f6}", tS)));
                            }
                        }
                        // Joins the expression so far, left in the list by the previous term, with
                        // this term's coefficient leaves.
                        container = new clsMathContainer(mathContainers, MathContainerType.inline);
                        mathContainers.Clear();
                        mathContainers.Add(new clsMathContainer(variable, fontStyle));
                        // The power is the array index. Above 1, the variable gets the power as a
                        // superscript; at 1, a new plain variable leaf is used; at 0, only the
                        // coefficient is shown.
                        int expon = i;
                        if (expon > 1) {
                            mathContainers.Add(new clsMathContainer(expon.ToString()));
                            varContainer = new clsMathContainer(mathContainers, MathContainerType.superScript);
                        } else {
                            if (expon == 1) varContainer = new clsMathContainer(variable, fontStyle);
                            if (expon == 0) varContainer = null;
                        }
                        mathContainers.Clear();
                        mathContainers.Add(container);
                        if (varContainer != null) mathContainers.Add(varContainer);
                        container = new clsMathContainer(mathContainers, MathContainerType.inline);
                        // Leaves the combined container as the only entry in the list, so the next
                        // term is appended after it.
                        mathContainers.Clear();
                        mathContainers.Add(container);
                    }
                }
            } else {
                // Same steps with terms running from power 0 upward; in this order the no-space
                // negative form is chosen for index 0.
                for (int i = 0; i < coefficient.Length; i++) {
                    double tV = coefficient[i];
                    if (tV != 0) {
                        if (tV > 0) {
                            tS = clsStringMethods.RemoveTrailingZerosAndDecimal(tV.ToString());
                            string spec = "F";
                            spec += maxSigFigs.ToString();
                            tS2 = tV.ToString(spec);
                            if (tS2.Length < tS.Length) tS = tS2;
                            if (container == null) {
                                mathContainers.Add(new clsMathContainer(string.Format("{0}", tS)));
                            } else {
                                mathContainers.Add(new clsMathContainer(string.Format(" + {0}", tS)));
                            }
                        } else {
                            tV = -tV;
                            tS = clsStringMethods.RemoveTrailingZerosAndDecimal(tV.ToString());
                            string spec = "F";
                            spec += maxSigFigs.ToString();
                            tS2 = tV.ToString(spec);
                            if (tS2.Length < tS.Length) tS = tS2;
                            if (i == 0) {
                                mathContainers.Add(new clsMathContainer(clsSpecialCharacters.Get(MathSymbol.minusSign)));
                                mathContainers.Add(new clsMathContainer(string.Format("{0}", tS)));
                            } else {
                                mathContainers.Add(new clsMathContainer(clsSpecialCharacters.Get(MathSymbol.minusSign)));
                                mathContainers.Add(new clsMathContainer(string.Format(" {0:f6}", tS)));
                            }
                        }
                        container = new clsMathContainer(mathContainers, MathContainerType.inline);
                        mathContainers.Clear();
                        mathContainers.Add(new clsMathContainer(variable, fontStyle));
                        int expon = i;
                        if (expon > 1) {
                            mathContainers.Add(new clsMathContainer(expon.ToString()));
                            varContainer = new clsMathContainer(mathContainers, MathContainerType.superScript);
                        } else {
                            if (expon == 1) varContainer = new clsMathContainer(variable, fontStyle);
                            if (expon == 0) varContainer = null;
                        }
                        mathContainers.Clear();
                        mathContainers.Add(container);
                        if (varContainer != null) mathContainers.Add(varContainer);
                        container = new clsMathContainer(mathContainers, MathContainerType.inline);
                        mathContainers.Clear();
                        mathContainers.Add(container);
                    }
                }
            }

            // Null when the array is empty or every coefficient is zero, since no term was built.
            return container;
        }
        #endregion
    }
}
