/*
 * Builds a 32-pixel dashed steel-blue ring entirely in code and spins it with an endless
 * one-second rotation. The rotation starts in the constructor, not when the control is first
 * shown.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Shapes;

namespace GalroMex.Controls
{
    /// <summary>
    /// Animation shown while a dialog waits.
    /// </summary>
    public class LayoutChangeWaitAnimation : UserControl
    {
        /// <summary>
        /// A dashed ring that turns once a second until the dialog hides it.
        /// </summary>
        public LayoutChangeWaitAnimation()
        {
            Ellipse ring = new Ellipse();
            ring.Width = 32;
            ring.Height = 32;
            ring.HorizontalAlignment = HorizontalAlignment.Center;
            ring.VerticalAlignment = VerticalAlignment.Center;
            ring.Stroke = Brushes.SteelBlue;
            ring.StrokeThickness = 4;
            // Dash lengths are multiples of StrokeThickness, so with a thickness of 4 this draws
            // 8-pixel dashes with 4-pixel gaps.
            ring.StrokeDashArray = new DoubleCollection(new double[] { 2, 1 });
            // Placing the origin at (0.5, 0.5) makes the ring rotate about its own centre, not its
            // top-left corner.
            ring.RenderTransformOrigin = new Point(0.5, 0.5);

            RotateTransform rotation = new RotateTransform();
            ring.RenderTransform = rotation;
            Content = ring;

            // One full turn from 0 to 360 degrees takes one second, and RepeatBehavior.Forever
            // restarts it with no end.
            DoubleAnimation turn = new DoubleAnimation(0, 360, TimeSpan.FromSeconds(1));
            turn.RepeatBehavior = RepeatBehavior.Forever;
            rotation.BeginAnimation(RotateTransform.AngleProperty, turn);
        }
    }
}
