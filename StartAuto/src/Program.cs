/*
 * Runs a control loop for a landing simulation served over HTTP. Main calls /start once to read an
 * id, position, velocity, fuel and a landing interval whose midpoint becomes the target, then
 * calls Update forever. Each Update sends the three engine flags and the id to /stav, parses the
 * new state, pads the cycle to at least 500 ms, and then chooses the flags for the next request.
 * Position, velocity, fuel and the flag strings are static state shared by both methods, so flags
 * chosen at the end of one Update are only sent at the start of the next.
 */
using System;
using System.Windows;

namespace StartAuto
{
    class Program
    {
        static Point pos;
        static Vector speed;
        static double fuel;
        /// <summary>
        /// Each holds a ready "name=0" or "name=1" query fragment that is pasted verbatim into the
        /// /stav URL; all start at 0.
        /// </summary>
        static string engineRight, engineLeft, engineBottom;

        static void Main(string[] args)
        {
            args = new string[] { "http://127.0.0.1:8000", "0" };
            Task.Settings.Uri = new Uri(args[0]);
            // Dots become the current culture's decimal separator so double.Parse reads the value
            // under any culture. The same is done to every server response.
            Task.Settings.MaxSpeed = double.Parse(args[1].Replace(".", System.Globalization.NumberFormatInfo.CurrentInfo.NumberDecimalSeparator));
            engineBottom = $"nahoru=0";
            engineLeft = $"doprava=0";
            engineRight = $"doleva=0";
            var request = (System.Net.HttpWebRequest)System.Net.WebRequest.Create(new Uri(Task.Settings.Uri, "/start"));
            string[] values;
            using (var response = request.GetResponse())
            using (var reader = new System.IO.StreamReader(response.GetResponseStream()))
            {
                // Lines are split on Environment.NewLine, so the server's line endings must match
                // this machine's. The lines are read in order as the id, the position "x y", the
                // speed "x y", the fuel, and then two numbers for the landing interval.
                values = reader.ReadToEnd().Replace(".", System.Globalization.NumberFormatInfo.CurrentInfo.NumberDecimalSeparator)
                    .Split(new string[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries);
                Task.Settings.Id = uint.Parse(values[0]);
                string[] position = values[1].Split(' ');
                pos = new Point(double.Parse(position[0]), double.Parse(position[1]));
                string[] spd = values[2].Split(' ');
                speed = new Vector(double.Parse(spd[0]), double.Parse(spd[1]));
                fuel = double.Parse(values[3]);
                string[] lp = values[4].Split(' ');
                // The two interval numbers are averaged, so an interval of 40 and 60 gives a
                // target X of 50 at height 0.
                Task.Settings.LandingPoint = new Point(
                    (double.Parse(lp[0]) + double.Parse(lp[1])) / 2, 0);
            }
            while (true) Update();
        }

        static void Update()
        {
            DateTime start = DateTime.Now;
            var request = (System.Net.HttpWebRequest)System.Net.WebRequest.Create(new Uri(Task.Settings.Uri,
                $"/stav?id={Task.Settings.Id}&{engineBottom}&{engineLeft}&{engineRight}"));
            Console.WriteLine(pos);
            Console.WriteLine(Task.Settings.LandingPoint);

            using (var response = request.GetResponse())
            using (var reader = new System.IO.StreamReader(response.GetResponseStream()))
            {
                string[] values = reader.ReadToEnd().Replace(".", System.Globalization.NumberFormatInfo.CurrentInfo.NumberDecimalSeparator)
                    .Split(new string[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries);
                // A single-line reply means the landing has ended, so the autopilot stops.
                if (values.Length == 1)
                {
                    Environment.Exit(0);
                }
                // The id is read again on every step, and the next request uses whatever id the
                // last reply gave.
                Task.Settings.Id = uint.Parse(values[0]);
                string[] position = values[1].Split(' ');
                pos = new Point(double.Parse(position[0]), double.Parse(position[1]));
                string[] spd = values[2].Split(' ');
                speed = new Vector(double.Parse(spd[0]), double.Parse(spd[1]));
                fuel = double.Parse(values[3]);
            }
            // Only the rest of a 500 ms cycle is slept; a request that took 700 ms leads to no
            // sleep at all.
            double remainingSleep = 500 - (DateTime.Now - start).TotalMilliseconds;
            if (remainingSleep > 0)
                System.Threading.Thread.Sleep(
                    (int)remainingSleep);
            engineLeft = $"doprava=0";
            engineRight = $"doleva=0";
            // dt spans the whole cycle including the sleep, so it is usually about 0.5 s.
            double dt = (DateTime.Now - start).TotalMilliseconds / 1000;
            // Predicts the vertical speed one more dt ahead, losing 7 per second; for example -1.4
            // with dt 0.5 gives -4.9, which is at most -4.8 and so sets nahoru=1.
            double newSpeed = speed.Y - 7 * dt;
            if (newSpeed <= -4.8) engineBottom = $"nahoru=1"; else engineBottom = $"nahoru=0";
            // A dead band of 8 on each side of the target X keeps both sideways flags at 0.
            if (pos.X - Task.Settings.LandingPoint.X < -8)
            {
                double sp = speed.X;
                // doprava is set when the speed is below 4 in size or below -4.8, and doleva when
                // it is above 4.8. A speed between 4 and 4.8 sets neither flag.
                if (Math.Abs(sp) < 4) engineLeft = $"doprava=1"; else engineLeft = $"doprava=0";
                if (sp < -4.8) engineLeft = $"doprava=1";
                if (sp > 4.8) engineRight = $"doleva=1";
            }
            else if (pos.X - Task.Settings.LandingPoint.X > 8)
            {
                double sp = speed.X;
                // This mirrors the case above: doleva is set for a speed below 4 in size or above
                // 4.8, and doprava for a speed below -4.8.
                if (Math.Abs(sp) < 4) engineRight = $"doleva=1"; else engineRight = $"doleva=0";
                if (sp > 4.8) engineRight = $"doleva=1";
                if (sp < -4.8) engineLeft = $"doprava=1";
            }
            else
            {
                engineLeft = $"doprava=0";
                engineRight = $"doleva=0";
            }
        }
    }
}
