/*
 * WPF shape that draws a connector from StartPoint to EndPoint as a polyline: straight, bent once
 * at a right angle, or an elbow whose vertical leg sits halfway across plus an offset. Both points
 * are dependency properties that affect measure, so changing either makes WPF rebuild
 * DefiningGeometry from CalculatePointCollection. The stroke defaults to black, 2 units thick.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Shapes;

namespace RendaNia.Diagramming.Connectors
{
    public class ShapeConnectorBase : System.Windows.Shapes.Shape, IShapeConnector
    {
        public static readonly DependencyProperty StartPointProperty =
            DependencyProperty.Register("StartPoint", typeof(Point), typeof(ShapeConnectorBase), new FrameworkPropertyMetadata(new Point(0, 0), FrameworkPropertyMetadataOptions.AffectsMeasure));
        public static readonly DependencyProperty EndPointProperty =
            DependencyProperty.Register("EndPoint", typeof(Point), typeof(ShapeConnectorBase), new FrameworkPropertyMetadata(new Point(0, 0), FrameworkPropertyMetadataOptions.AffectsMeasure));

        private double m_offsetX;
        /// <summary>
        /// A null vertical offset makes the end keep the start's Y, so the line finishes level with
        /// the start and no elbow is drawn.
        /// </summary>
        private double? m_offsetY;
        private bool m_useRightAngle = false;

        public ShapeConnectorBase(double offsetX, double? offsetY)
        {
            m_offsetX = offsetX;
            m_offsetY = offsetY;

            this.Stroke = System.Windows.Media.Brushes.Black;
            this.StrokeThickness = 2;
        }

        /// <summary>
        /// Chains with offsetY 0, not null, so the end Y is EndPoint.Y.
        /// </summary>
        public ShapeConnectorBase(bool useRightAngle) : this(0, 0)
        {
            m_useRightAngle = useRightAngle;
        }

        /// <summary>
        /// Example: start (0,0), end (100,50), offsetX 10, offsetY 0, no right angle: width 100, so
        /// the points are (0,0), (60,0), (60,50), (100,50). When X or Y is equal, only the two end
        /// points are used, giving a straight line.
        /// </summary>
        PointCollection CalculatePointCollection()
        {
            double x1 = this.StartPoint.X;
            double y1 = this.StartPoint.Y;

            double x2 = this.EndPoint.X;
            double y2 = m_offsetY != null ? this.EndPoint.Y + m_offsetY.Value : y1;

            PointCollection pts = new PointCollection
            {
                new Point(x1, y1)
            };

            // Right-angle mode goes vertically to EndPoint.Y first and then horizontally, using
            // EndPoint.Y rather than y2 for the corner.
            if (m_useRightAngle)
            {
                //Right Angle
                pts.Add(new Point(this.StartPoint.X, this.EndPoint.Y));
            }
            else if (x1 != x2 && y1 != y2)
            {
                //Left or Right
                double width = Math.Abs(x1 - x2);

                Point p1;
                if(x1 < x2)
                {
                    // Right
                    p1 = new Point(x1 + m_offsetX + width / 2, y1);
                }
                else 
                {
                    // Left
                    p1 = new Point(x1 - m_offsetX - width / 2, y1);
               }

                pts.Add(p1);
                pts.Add(new Point(p1.X, y2));
            }

            pts.Add(new Point(x2, y2));

            return pts;
        }

        protected override System.Windows.Media.Geometry DefiningGeometry
        {
            get
            {
                PointCollection pc = this.CalculatePointCollection();

                // The segment repeats the first point, adding a zero-length first leg; IsClosed
                // false keeps the path an open line.
                var figure = new PathFigure { StartPoint = pc[0] };
                figure.Segments.Add(new PolyLineSegment(pc, true));
                figure.IsClosed = false;
                return new PathGeometry { Figures = { figure } };
            }
        }

        public Point StartPoint
        {
            get
            {
                return (Point)GetValue(StartPointProperty);
            }
            set
            {
                SetValue(StartPointProperty, value);
            }
        }

        public Point EndPoint
        {
            get
            {
                return (Point)GetValue(EndPointProperty);
            }
            set
            {
                SetValue(EndPointProperty, value);
            }
        }
    }
}
