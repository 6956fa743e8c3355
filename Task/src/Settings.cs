/*
 * App-wide static values: the server address, plus the game id and positions filled in from each
 * new game's start reply.
 */
using System;
using System.Threading.Tasks;
using System.Windows;

namespace Task
{
	public static class Settings
    {
        public static Uri Uri { get; set; }
        public static double MaxSpeed { get; set; }
        public static Point StartingPosition { get; set; }
        public static Point LandingPoint { get; set; }
        public static uint Id { get; set; }
    }
}
