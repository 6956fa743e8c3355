/*
 * Reads a server address from the console into Task.Settings.Uri, then shows the main window
 * modally.
 */
using System;

namespace StartConsole {
    class Program {
        [STAThread]
        static void Main(string[] args) {
            Console.WriteLine("Zadejte adresu serveru: (nechte volné pro defaultní)");
            var adres = Console.ReadLine();
            if (adres == "") Task.Settings.Uri = new Uri("http://localhost:8000");
            else Task.Settings.Uri = new Uri(adres, UriKind.Absolute);
            var mainW = new Task.MainWindow();
            mainW.ShowDialog();
        }
    }
}
