// Stand-in for the landing-simulation server, which is not part of this project: a plain
// simulation that lets StartConsole (MainWindow) and StartAuto run against this machine.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;

namespace LandingServer
{
    class Landing
    {
        public double X = 50, Y = 100, VX, VY, Fuel = 100;
        public bool Bottom, Left, Right;
        public DateTime Last = DateTime.Now;
        public string Result;
    }

    class Program
    {
        const double Gravity = 7, BottomThrust = 14, SideThrust = 2, ZoneLeft = 40, ZoneRight = 60, SafeSpeed = 5;
        static readonly Dictionary<uint, Landing> landings = new Dictionary<uint, Landing>();

        static void Main(string[] args)
        {
            var listener = new HttpListener();
            listener.Prefixes.Add("http://localhost:8000/");
            listener.Prefixes.Add("http://127.0.0.1:8000/");
            listener.Start();
            Console.WriteLine("Listening on http://localhost:8000/");
            while (true)
            {
                var context = listener.GetContext();
                using (var writer = new StreamWriter(context.Response.OutputStream))
                {
                    writer.NewLine = Environment.NewLine;
                    var query = context.Request.QueryString;
                    if (context.Request.Url.AbsolutePath == "/start")
                    {
                        uint id = (uint)landings.Count + 1;
                        landings[id] = new Landing();
                        Write(writer, id, landings[id]);
                        writer.WriteLine(Number(ZoneLeft) + " " + Number(ZoneRight));
                    }
                    else if (context.Request.Url.AbsolutePath == "/stav"
                        && uint.TryParse(query["id"], out uint id) && landings.TryGetValue(id, out Landing landing))
                    {
                        if (query["nahoru"] != null) landing.Bottom = query["nahoru"] == "1";
                        if (query["doleva"] != null) landing.Left = query["doleva"] == "1";
                        if (query["doprava"] != null) landing.Right = query["doprava"] == "1";
                        if (landing.Result == null) Advance(id, landing);
                        if (landing.Result != null) writer.WriteLine(landing.Result);
                        else Write(writer, id, landing);
                    }
                    else context.Response.StatusCode = 404;
                }
            }
        }

        /// <summary>
        /// Moves the craft by the real time since its previous request under constant acceleration.
        /// </summary>
        static void Advance(uint id, Landing landing)
        {
            DateTime now = DateTime.Now;
            double dt = (now - landing.Last).TotalSeconds;
            landing.Last = now;
            bool fuel = landing.Fuel > 0;
            double ax = fuel ? ((landing.Right ? SideThrust : 0) - (landing.Left ? SideThrust : 0)) : 0;
            double ay = (fuel && landing.Bottom ? BottomThrust : 0) - Gravity;
            if (fuel)
            {
                int burning = (landing.Bottom ? 1 : 0) + (landing.Left ? 1 : 0) + (landing.Right ? 1 : 0);
                landing.Fuel = Math.Max(0, landing.Fuel - burning * dt);
            }
            landing.X += landing.VX * dt + ax * dt * dt / 2;
            landing.Y += landing.VY * dt + ay * dt * dt / 2;
            landing.VX += ax * dt;
            landing.VY += ay * dt;
            if (landing.Y > 0) return;
            bool inZone = landing.X >= ZoneLeft && landing.X <= ZoneRight;
            landing.Result = inZone && Math.Abs(landing.VX) <= SafeSpeed && Math.Abs(landing.VY) <= SafeSpeed ? "Zdar!" : "Krach!";
            Console.WriteLine(id + " " + landing.Result);
        }

        static void Write(StreamWriter writer, uint id, Landing landing)
        {
            writer.WriteLine(id);
            writer.WriteLine(Number(landing.X) + " " + Number(landing.Y));
            writer.WriteLine(Number(landing.VX) + " " + Number(landing.VY));
            writer.WriteLine(Number(landing.Fuel));
        }

        static string Number(double value) => value.ToString(CultureInfo.InvariantCulture);
    }
}
