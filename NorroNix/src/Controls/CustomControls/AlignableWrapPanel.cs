/*
 * Lays children out left to right in rows that wrap when the next child would pass the available
 * width, then shifts each row left, centre or right by HorizontalContentAlignment. MeasureOverride
 * measures every child against the whole constraint, summing row heights and taking the widest row
 * as the panel width. ArrangeOverride repeats the same wrapping pass over the children's
 * DesiredSize and hands each finished row to ArrangeLine. A child wider than the limit gets a row
 * to itself. Both passes must keep the same wrapping rule, or arranged rows would not match the
 * measured size.
 */
using System.Windows;
using System.Windows.Controls;

namespace NorroNix.Controls.CustomControls
{
    public class AlignableWrapPanel : Panel
    {
        /// <summary>
        /// AffectsArrange is enough because alignment only moves rows sideways; row breaks and
        /// measured size do not depend on it.
        /// </summary>
        public static readonly DependencyProperty HorizontalContentAlignmentProperty =
            DependencyProperty.Register(nameof(HorizontalContentAlignment), typeof(HorizontalAlignment),
                typeof(AlignableWrapPanel), new FrameworkPropertyMetadata(HorizontalAlignment.Left,
                    FrameworkPropertyMetadataOptions.AffectsArrange));

        public HorizontalAlignment HorizontalContentAlignment
        {
            get => (HorizontalAlignment) GetValue(HorizontalContentAlignmentProperty);
            set => SetValue(HorizontalContentAlignmentProperty, value);
        }

        protected override Size ArrangeOverride(Size arrangeBounds)
        {
            // firstInLine is the index of the first child in the row being collected; that row
            // covers firstInLine up to but excluding i.
            var firstInLine = 0;
            var currentLineSize = new Size();
            double accumulatedHeight = 0;
            var children = InternalChildren;
            for (var i = 0; i < children.Count; i++)
            {
                var childSize = children[i].DesiredSize;
                // Example: bounds 100 and children 40, 40, 30. After two children the row is 80
                // wide, and 80 + 30 > 100, so the first two are arranged and the third starts the
                // next row at y equal to their row height.
                if (currentLineSize.Width + childSize.Width > arrangeBounds.Width)
                {
                    //need to switch to another line
                    ArrangeLine(accumulatedHeight, currentLineSize, arrangeBounds.Width, firstInLine, i);

                    accumulatedHeight += currentLineSize.Height;
                    currentLineSize = childSize;
                    // When the very first child is oversized the previous row is empty, so the
                    // ArrangeLine call above gets start equal to end and places nothing.
                    if (childSize.Width > arrangeBounds.Width)
                        // the element is wider then the constraint - give it a separate line                    
                    {
                        //switch to next line which only contain one element
                        ArrangeLine(accumulatedHeight, childSize, arrangeBounds.Width, i, i + 1);

                        accumulatedHeight += childSize.Height;
                        currentLineSize = new Size();
                    }

                    // After an oversized child its row is already placed, so the next row starts
                    // after it; otherwise the current child opens the new row.
                    firstInLine = childSize.Width > arrangeBounds.Width ? i + 1 : i;
                }
                else
                {
                    //continue to accumulate a line
                    currentLineSize.Width += childSize.Width;
                    currentLineSize.Height = System.Math.Max(childSize.Height, currentLineSize.Height);
                }
            }

            //arrange the last line, if any
            if (firstInLine < children.Count)
                ArrangeLine(accumulatedHeight, currentLineSize, arrangeBounds.Width, firstInLine, children.Count);

            // Returns the full bounds, not the summed size of the rows.
            return arrangeBounds;
        }

        protected override Size MeasureOverride(Size constraint)
        {
            var curLineSize = new Size();
            var panelSize = new Size();
            var children = InternalChildren;
            for (var i = 0; i < children.Count; i++)
            {
                var child = children[i];
                // Each child is measured against the whole constraint, so it can report a width
                // greater than the row; with an infinite width no row ever breaks.
                child.Measure(constraint);
                var sz = child.DesiredSize;
                if (curLineSize.Width + sz.Width > constraint.Width)
                    //need to switch to another line
                {
                    panelSize.Width = System.Math.Max(curLineSize.Width, panelSize.Width);
                    panelSize.Height += curLineSize.Height;
                    curLineSize = sz;

                    if (sz.Width > constraint.Width)
                        // the element is wider then the constraint - give it a separate line                    
                    {
                        panelSize.Width = System.Math.Max(sz.Width, panelSize.Width);
                        panelSize.Height += sz.Height;
                        curLineSize = new Size();
                    }
                }
                else
                    //continue to accumulate a line
                {
                    curLineSize.Width += sz.Width;
                    curLineSize.Height = System.Math.Max(sz.Height, curLineSize.Height);
                }
            }

            //the last line size, if any need to be added
            panelSize.Width = System.Math.Max(curLineSize.Width, panelSize.Width);
            panelSize.Height += curLineSize.Height;

            return panelSize;
        }

        private void ArrangeLine(double y, Size lineSize, double boundsWidth, int start, int end)
        {
            // Left and Stretch both start at x 0. Example: bounds 100 and a row 60 wide give a
            // start of 20 for Center and 40 for Right.
            double x = 0;

            if (HorizontalContentAlignment == HorizontalAlignment.Center)
                x = (boundsWidth - lineSize.Width) / 2;
            else if (HorizontalContentAlignment == HorizontalAlignment.Right)
                x = boundsWidth - lineSize.Width;

            var children = InternalChildren;
            for (var i = start; i < end; i++)
            {
                var child = children[i];
                // Each child keeps its own desired width but gets the full row height.
                child.Arrange(new Rect(x, y, child.DesiredSize.Width, lineSize.Height));
                x += child.DesiredSize.Width;
            }
        }
    }
}
