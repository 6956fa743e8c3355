/*
 * Runs a lander game whose state is kept by an HTTP server. The constructor requests a new game,
 * then a 12 ms timer sends the current engine flags on each tick and redraws from the reply. Key
 * handlers set those flags on the Lander. A one-line reply ends the game, stops the timer and sets
 * isDead, after which a canvas click starts a new game and restarts the timer. Settings carries
 * the game id and landing point between the start request and the ticks.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using System.Windows.Threading;

namespace Task
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        BitmapSource lunarLanderImg;
        Lander lander;
        DispatcherTimer dt;
        Rectangle landingPoint;
        double sizeRatio;
        bool isDead = false;

        public MainWindow()
        {
            InitializeComponent();
            Activate();

            lunarLanderImg = new BitmapImage(new Uri("lunar_lander.png", UriKind.Relative));
            // The lander starts at scale 1; its real position and scale arrive with the first
            // tick.
            lander = new Lander(new ImageBrush(lunarLanderImg), new Point(50, 50), new Size(20, 20), myCanvas, 1);

            // Must run before the timer starts, because it sets Settings.Id and
            // Settings.LandingPoint, which every tick reads.
            InitializeLanding();

            this.landingPoint = new Rectangle();
            landingPoint.Fill = Brushes.Black;

            myCanvas.Children.Add(landingPoint);

            // Timer
            dt = new DispatcherTimer();
            // GetResponse in the tick is synchronous, so each tick holds the UI thread until the
            // server answers.
            dt.Interval = new TimeSpan(0, 0, 0, 0, 12);
            dt.Tick += Dt_Tick;
            dt.Start();
        }

        private void Dt_Tick(object sender, EventArgs e)
        {
            // The flag sent as doleva comes from RightEngine and doprava from LeftEngine, matching
            // the A and D keys below.
            string bools = "nahoru=" + (lander.BottomEngine ? "1" : "0") + "&doleva=" +
                (lander.RightEngine ? "1" : "0") + "&doprava=" + (lander.LeftEngine ? "1" : "0");

            var request = (HttpWebRequest)HttpWebRequest.Create(new Uri(Settings.Uri, $"/stav?id={Settings.Id}&{bools}"));

            using (WebResponse response = request.GetResponse())
            {
                using (StreamReader sr = new StreamReader(response.GetResponseStream()))
                {
                    // Turning '.' into the current culture's decimal separator makes double.Parse
                    // work under any culture.
                    var msgSplit = sr.ReadToEnd().Replace(".", NumberFormatInfo.CurrentInfo.NumberDecimalSeparator).Split(new string[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries);
                    if (msgSplit.Length == 1)
                    {
                        // The timer is stopped before the dialog: the dialog's message loop would
                        // otherwise go on running ticks, each showing the dialog again.
                        isDead = true;
                        dt.Stop();
                        if (msgSplit[0] == "Zdar!")
                            MessageBox.Show("Přistání se zdařilo! Pro opětovný start klikněte na herní plochu");
                        else if (msgSplit[0] == "Krach!")
                            MessageBox.Show("Přistání se bohužel nezdařilo! Pro opětovný start klikněte na herní plochu");
                        return;
                    }
                    else
                    {
                        var posSplit = msgSplit[1].Split(' ');
                        lander.Position = new Point(double.Parse(posSplit[0]), double.Parse(posSplit[1]));

                        var velSplit = msgSplit[2].Split(' ');
                        lander.Velocity = new Vector(double.Parse(velSplit[0]), double.Parse(velSplit[1]));
                    }
                }
            }

            // xDiff keeps its sign, so a lander left of the pad is drawn left of centre. yDiff is
            // the height above the pad, whose Y is 0.
            var xDiff = lander.Position.X - Settings.LandingPoint.X;
            var yDiff = Math.Abs(lander.Position.Y - Settings.LandingPoint.Y);
            Console.WriteLine(yDiff);

            // The view must fit ±(|xDiff| + 15) across and yDiff + 30 upward, and never less than
            // 200 units either way. Example: canvas 800x600, xDiff 50, yDiff 100 gives 800/200 = 4
            // and 600/200 = 3, so the ratio is 3.
            var widthRatio = myCanvas.ActualWidth / Math.Max((Math.Abs(xDiff) + 15) * 2, 200);
            var heightRatio = myCanvas.ActualHeight / Math.Max(yDiff + 30, 200);
            this.sizeRatio = Math.Min(widthRatio, heightRatio);


            // SizeRatio must be set before RelativePosition, because the position setter uses it
            // to place the shapes.
            lander.SizeRatio = this.sizeRatio;
            lander.RelativePosition = new Point(xDiff, yDiff);

            // The pad is 20 world units wide and 5 tall, centred on the canvas where xDiff 0 maps.
            landingPoint.Width = 2*10 * sizeRatio;
            landingPoint.Height = sizeRatio * 5;
            Canvas.SetLeft(landingPoint, myCanvas.ActualWidth / 2 - (landingPoint.Width/2));
            Canvas.SetTop(landingPoint, myCanvas.ActualHeight - 5);

        }

        /// <summary>
        /// Asks /start for a new game. Reply lines hold the id, start position, velocity and mass,
        /// then two numbers whose mean becomes the landing X, with Y at 0.
        /// </summary>
        private Tuple<Vector, double> InitializeLanding() {
            Vector vel = new Vector();
            double mass = 0;
            var request = (HttpWebRequest)HttpWebRequest.Create(new Uri(Settings.Uri, $"/start"));
            using (WebResponse response = request.GetResponse())
            {
                using (StreamReader sr = new StreamReader(response.GetResponseStream()))
                {
                    var msgSplit = sr.ReadToEnd().Replace(".", NumberFormatInfo.CurrentInfo.NumberDecimalSeparator).Split(new string[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries);
                    Settings.Id = uint.Parse(msgSplit[0]);

                    var posSplit = msgSplit[1].Split(' ');
                    Settings.StartingPosition = new Point(double.Parse(posSplit[0]), double.Parse(posSplit[1]));

                    var velSplit = msgSplit[2].Split(' ');
                    vel = new Vector(double.Parse(velSplit[0]), double.Parse(velSplit[1]));

                    mass = double.Parse(msgSplit[3]);

                    var landSplit = msgSplit[4].Split(' ');
                    // Example: "100 140" gives landing point (120, 0).
                    Settings.LandingPoint = new Point((double.Parse(landSplit[0])+double.Parse(landSplit[1]))/2, 0);
                }
            }
            return new Tuple<Vector, double>(vel, mass);
        }

        /// <summary>
        /// A sets RightEngine and D sets LeftEngine; KeyUp clears the same flags, so an engine
        /// fires while its key is held. Changes reach the server only on the next tick.
        /// </summary>
        private void Window_KeyDown(object sender, KeyEventArgs e)
        {
            switch (e.Key)
            {
                case Key.A:
                    lander.RightEngine = true;
                    break;

                case Key.W:
                    lander.BottomEngine = true;
                    break;

                case Key.D:
                    lander.LeftEngine = true;
                    break;
            }
        }

        private void Window_KeyUp(object sender, KeyEventArgs e)
        {
            switch (e.Key)
            {
                case Key.A:
                    lander.RightEngine = false;
                    break;

                case Key.W:
                    lander.BottomEngine = false;
                    break;

                case Key.D:
                    lander.LeftEngine = false;
                    break;
            }
        }

        /// <summary>
        /// Clicks are ignored while a game runs. After a game ends, a new game and id are fetched
        /// before the timer restarts.
        /// </summary>
        private void myCanvas_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (!isDead) return;
            InitializeLanding(); // znovu udat vstup
            isDead = false;
            dt.Start();
        }
    }
}
