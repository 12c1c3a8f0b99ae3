/*
 * Starts the WPF application on an STA thread and opens the song backgrounds window as its startup
 * page.
 */
using System;
using System.Windows;

namespace SongBackgrounds
{
    public class App : Application
    {
        public void InitializeComponent()
        {
            this.StartupUri = new System.Uri("SongBackgroundsWindow.xaml", System.UriKind.Relative);
        }

        [STAThread]
        public static void Main()
        {
            App app = new App();
            app.InitializeComponent();
            app.Run();
        }
    }
}
