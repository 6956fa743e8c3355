/*
 * Holds a lander's server-reported state and draws it on a canvas as an image-filled rectangle
 * plus a blue line showing velocity. The constructor adds both shapes to the canvas. Setting
 * SizeRatio resizes the rectangle, and setting RelativePosition places both shapes using the
 * current SizeRatio and Velocity, so those two must be set first each frame. The engine flags are
 * only stored here for the caller to read.
 */
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;

namespace Task
{
    public class Lander
    {
        private Brush brush;
        private Point position;
        private Point relPos;
        private Size size;
        private Rectangle rect;
        private Canvas canvas;
        private double sizeRatio;
        private Vector velocity;
        private Line velocityLine;

        public Lander(Brush brush, Point pos, Size size, Canvas canvas, double sizeRatio)
        {
            this.brush = brush;
            this.size = size;
            this.position = pos;
            
            this.canvas = canvas;
            this.rect = new Rectangle();
            // Goes through the property rather than the field so the rectangle gets its pixel
            // size; this needs rect to exist already.
            this.SizeRatio = sizeRatio;
            rect.Fill = brush;

            this.velocityLine = new Line();
            velocityLine.Stroke = Brushes.Blue;
            velocityLine.StrokeThickness = 5;

            // The line is added before the rectangle, so the rectangle draws on top where the two
            // overlap.
            canvas.Children.Add(velocityLine);
            canvas.Children.Add(rect);
        }

        public Point Position { get => position; set => position = value; }
        public Vector Velocity { get => velocity; set => velocity = value; }

        public Point RelativePosition
        {
            get => relPos;
            set
            {            
                relPos = value;
                // X is centred on the canvas middle. Example: canvas width 400, ratio 2, size
                // width 20, X = 10 gives (10 - 10) * 2 + 200 = 200.
                Canvas.SetLeft(rect, (value.X - size.Width / 2) * SizeRatio + canvas.ActualWidth / 2);
                // Y is flipped so larger Y is higher. Example: canvas height 300, Y = 0, ratio 2,
                // rect height 40 gives 300 - 20 - 40 = 240.
                Canvas.SetTop(rect, canvas.ActualHeight - (value.Y + 10) * SizeRatio - rect.Height);

                Point velocityLineStart = new Point(value.X * SizeRatio + canvas.ActualWidth / 2, canvas.ActualHeight - 5 - value.Y * SizeRatio);
                velocityLine.X1 = velocityLineStart.X;
                velocityLine.Y1 = velocityLineStart.Y;
                // Velocity is drawn at the same scale as position, and its Y is subtracted because
                // canvas Y grows downward.
                velocityLine.X2 = velocityLineStart.X + velocity.X * SizeRatio;
                velocityLine.Y2 = velocityLineStart.Y - velocity.Y * SizeRatio;
            }
        }

        public double SizeRatio
        {
            get => sizeRatio;
            set
            {
                sizeRatio = value;
                rect.Width = size.Width * value;
                rect.Height = size.Height * value;
            }
        }
        public Point Offset { get; set; }

        public bool LeftEngine { get; set; }
        public bool RightEngine { get; set; }
        public bool BottomEngine { get; set; }
    }
}
