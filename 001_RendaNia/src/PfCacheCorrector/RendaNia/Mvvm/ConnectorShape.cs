using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Shapes;

namespace App
{
    /// <summary>
    /// Implements a line shape that draws a connector between two points for WPF windows.
    /// </summary>
    public class ConnectorShape : Shape
    {
        #region Private Members

        // Private Members

        private double odLength = 10;
        /// <summary>
        /// This is a vertical offset added to the end point's Y. When it is null and the shape is
        /// not vertical, the end is drawn at the start point's height.
        /// </summary>
        private double? oodLineEndAdjust;
        private bool bVertical = false;
        private bool odFlat;

        #endregion

        #region Constructor

        /// <summary>
        /// Creates a new instance of the class. Setting everything to their
        /// default values.
        /// </summary>
        /// <param name="odLength">Length of the first segment</param>
        /// <param name="oodLineEndAdjust">Offset of the line end</param>
        /// <param name="odFlat">If set to <c>true</c> use the flat drawing mode.</param>
        public ConnectorShape(double odLength, double? oodLineEndAdjust, bool odFlat)
        {
            this.odLength = odLength;
            this.oodLineEndAdjust = oodLineEndAdjust;
            this.odFlat = odFlat;
            // Each instance gets local start and end values, which override the infinite defaults
            // registered with the properties.
            SetValue(StartPointProperty, new Point(0, 0));
            SetValue(EndPointProperty, new Point(10, 10));
        }

        /// <summary>
        /// Creates a new instance of the class. Uses default length of 10 and
        /// offset of 3.
        /// </summary>
        /// <param name="legacy">If set to <c>true</c> use the legacy drawing mode.</param>
        public ConnectorShape(bool legacy)
            : this(10, 3, legacy != false)
        {
            // bVertical is set only here, and this constructor always passes an offset of 3. The
            // vertical branch of PopulateTrianglePointCollection therefore never reads a null
            // offset.
            this.bVertical = legacy != false;
        }

        #endregion

        // Dependency Properties.

        /// <summary>
        /// Dependency property to start point of line shape.
        /// </summary>
        public static readonly DependencyProperty StartPointProperty =
            DependencyProperty.Register(
                "X",
                typeof(Point),
                typeof(ConnectorShape),
                new FrameworkPropertyMetadata(
                    new Point(double.PositiveInfinity, double.PositiveInfinity),
                    FrameworkPropertyMetadataOptions.AffectsMeasure));

        /// <summary>
        /// Dependency property to end point of line shape.
        /// </summary>
        public static readonly DependencyProperty EndPointProperty =
            DependencyProperty.Register(
                "Y",
                typeof(Point),
                typeof(ConnectorShape),
                new FrameworkPropertyMetadata(
                    new Point(double.PositiveInfinity, double.PositiveInfinity),
                    FrameworkPropertyMetadataOptions.AffectsMeasure));

        // PRIVATE/INTERNAL METHODS

        /// <summary>
        /// Produces the internal path that will be outlined.
        /// </summary>
        /// <returns>PointCollection with the path</returns>
        private PointCollection PopulateTrianglePointCollection()
        {
            double X1, X2, Y1, Y2;

            X1 = this.StartPoint.X;
            Y1 = this.StartPoint.Y;
            X2 = this.EndPoint.X;

            if (!bVertical)
            {
                if (this.oodLineEndAdjust.HasValue)
                {
                    Y2 = this.EndPoint.Y + this.oodLineEndAdjust.Value;
                }
                else
                {
                    Y2 = Y1;
                }
            }
            else
            {
                // In vertical mode, Y1 is changed as well, so both ends sit at the start's Y plus
                // the offset and EndPoint.Y is ignored.
                Y2 = Y1 += this.oodLineEndAdjust.Value;
            }

            var pc = new PointCollection();
            pc.Add(new Point(X1, Y1));

            if (odFlat)
            {
                // When the start lies to the right of the end, the line is routed around. It goes
                // to flatTop, which is 10 above the end, then to a corner 20% of the horizontal
                // gap short of the end's X, then down to the end's Y. For example, X1 200, X2 100
                // and EndPoint.Y 80 give flatTop 70 and a corner x of 80.
                if (X1 > X2)
                {
                    double flatTop = this.EndPoint.Y - 10;
                    // This keeps the routed top from sitting too close to the top edge. The value
                    // is 15 plus 20% of the vertical gap.
                    if (flatTop < 10)
                    {
                        flatTop = 15 + (Math.Abs(Y1 - Y2) * .2);
                    }
                    pc.Add(new Point(this.StartPoint.X, flatTop));
                    pc.Add(new Point(this.EndPoint.X - Math.Abs(X1 - X2) * .2,
                        flatTop));
                    pc.Add(new Point(this.EndPoint.X - Math.Abs(X1 - X2) * .2,
                        this.EndPoint.Y));
                }
                else
                {
                    pc.Add(new Point(this.StartPoint.X, this.EndPoint.Y));
                }
            }
            else
            {
                // If the ends share an X or a Y, no bend is added and the line is drawn straight.
                if (X1 != X2 && Y1 != Y2)
                {
                    double axisXVal = Math.Abs(X1 - X2);
                    Point middlePoint = new Point();

                    if (X1 < X2)
                    {
                        // The vertical jog is placed odLength beyond the halfway point in the
                        // direction of travel. For example, X1 0, X2 100 and odLength 10 put it at
                        // x 60.
                        middlePoint = new Point((X1 + odLength) + axisXVal / 2, Y1);
                    }
                    else
                    {
                        middlePoint = new Point((X1 - odLength) - axisXVal / 2, Y1);
                    }

                    pc.Add(middlePoint);
                    pc.Add(new Point(middlePoint.X, Y2));
                }
            }
            
            pc.Add(new Point(X2, Y2));
            return pc;
        }

        // Protected members.

        /// <summary>
        /// Gets a value that represents the <see cref="T:System.Windows.Media.Geometry"/> of the shape.
        /// </summary>
        /// <returns>
        /// A <see cref="T:System.Windows.Media.Geometry"/> that represents how to draw the shape.
        /// </returns>
        protected override Geometry DefiningGeometry
        {
            get
            {
                PointCollection myPointCollection = PopulateTrianglePointCollection();
                var myPathSegmentCollection = new PathSegmentCollection();
                myPathSegmentCollection.Add(
                    new PolyLineSegment(myPointCollection, false));
                var myPathFigure = new PathFigure();
                myPathFigure.StartPoint = myPointCollection[0];
                myPathFigure.Segments = myPathSegmentCollection;
                // In flat mode the figure is closed, which joins the last point back to the first.
                myPathFigure.IsClosed = odFlat;
                var myPathGeometry = new PathGeometry();
                myPathGeometry.Figures.Add(myPathFigure);
                return myPathGeometry;
            }
        }

        // Public Wrappers

        /// <summary>
        /// Accessor to wrap StartPoint property.
        /// </summary>
        public Point StartPoint
        {
            get { return (Point)GetValue(StartPointProperty); }
            set { SetValue(StartPointProperty, value); }
        }

        /// <summary>
        /// Accessor to wrap EndPoint property.
        /// </summary>
        public Point EndPoint
        {
            get { return (Point)GetValue(EndPointProperty); }
            set { SetValue(EndPointProperty, value); }
        }
    }
}
