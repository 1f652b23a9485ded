/*
 * Hosts the application's page frame and chooses its first page: Main if any user file under
 * Documents\HubSafe\User has "Login" true, otherwise Login. Start is public because Main calls it
 * again after logout or account deletion. F11 switches between borderless maximised and normal
 * windowed mode, and a nested helper registers or removes a per-user autostart entry.
 */
using System.IO;

using System.Diagnostics;
using Microsoft.Win32;
using Newtonsoft.Json.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using System.Data;

namespace WELVIMEX
{
    /// <summary>
    /// Interaktionslogik für MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Tracks the current display mode so that F11 knows which way to switch.
        /// </summary>
        private bool isFullscreen = true;

        /// <summary>
        /// Reads and writes the value "WELVIMEX" under the current user's Run key.
        /// </summary>
        public static class AutostartManager
        {
            private const string RunKey = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Run";
            private const string AppName = "WELVIMEX";

            public static void SetAutostart(bool aktivieren)
            {
                using (RegistryKey? key = Registry.CurrentUser.OpenSubKey(RunKey, true))
                {
                    // If the Run key cannot be opened, nothing is changed.
                    if (key == null) return;

                    if (aktivieren)
                    {
                        // Pfad zur EXE
                        string pfad = Process.GetCurrentProcess().MainModule?.FileName ?? "";
                        // The executable path is quoted, which keeps paths containing spaces
                        // intact, and the "/background" argument is added to it.
                        key.SetValue(AppName, $"\"{pfad}\" /background");
                    }
                    else
                    {
                        // Passing false means no exception is thrown when the value does not
                        // exist.
                        key.DeleteValue(AppName, false);
                    }
                }
            }

            public static bool IstAutostartAktiviert()
            {
                using (RegistryKey? key = Registry.CurrentUser.OpenSubKey(RunKey, false))
                {
                    // Only checks whether the value exists; its path is not compared.
                    return key?.GetValue(AppName) != null;
                }
            }
        }
        public MainWindow()
        {
            InitializeComponent();
            Start();
        }
        /// <summary>
        /// Picks the page for the frame; the break stops at the first flagged user file.
        /// </summary>
        public void Start()
        {
            // Holt den sicheren Dokumenten-Ordner (wie bei C:\Users\Admin\Documents\HubSafe)
            string dokumenteOrdner = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);
            string hubSafeOrdner = Path.Combine(dokumenteOrdner, "HubSafe");
            string userOrdner = Path.Combine(hubSafeOrdner, "User");
            string check = "";

            // Prüft, ob der Ordner über aupt noch existirt
            if (Directory.Exists(userOrdner))
            {
                // Holt sich alle Dateien im Ordner, die mit *.json enden
                string[] userDateien = Directory.GetFiles(userOrdner, "*.json");
                foreach (string userDatei in userDateien)
                {
                    if (File.Exists(userDatei))
                    {
                        string jsonText = File.ReadAllText(userDatei);
                        JObject json = JObject.Parse(jsonText);
                        string login = json["Login"]?.ToString();

                        if (login?.ToLower() == "true")
                        {
                            MainPage.Navigate(new Main());
                            check = "1";
                            break;
                        }
                    }
                }
            }
            // An empty check means no flagged user file was found, or the folder does not exist.
            if (check == "")
            {
                MainPage.Navigate(new Login());
            }
		}

        private void X_Click(object sender, RoutedEventArgs e)
        {

            this.Close();

        }

        private void Window_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.F11)
            {
                // Each press flips all three window properties together with the flag, so the two
                // modes alternate.
                if (isFullscreen)
                {
                    // Wechsel zur normalen Ansicht
                    this.WindowStyle = WindowStyle.SingleBorderWindow;
                    this.WindowState = WindowState.Normal;
                    this.ResizeMode = ResizeMode.CanResize;
                    isFullscreen = false;
                }
                else
                {
                    // Wechsel zum Vollbild
                    this.WindowStyle = WindowStyle.None;
                    this.WindowState = WindowState.Maximized;
                    this.ResizeMode = ResizeMode.NoResize;
                    isFullscreen = true;
                }
            }
        }
    }
}
