/*
 * Starts the WPF application as a single instance and wires clicks on toast notifications to a
 * message box. OnStartup creates a named mutex held for the life of the process; a second start
 * finds it already exists and shuts down. With the /background argument, the main window is
 * created and hidden once it has loaded. Otherwise the window is shown normally, and autostart is
 * then switched on.
 */
using Microsoft.Toolkit.Uwp.Notifications;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Threading;

[ClassInterface(ClassInterfaceType.None)]
[ComVisible(true)]
[Guid("495f6466-7bdd-4604-b855-bff034948ee7")]
public class MyNotificationActivator : NotificationActivator
{
    public override void OnActivated(string arguments, NotificationUserInput userInput, string appUserModelId)
    {

        MessageBox.Show("Toast geklickt: " + arguments);
    }
}

namespace WELVIMEX
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        private static Mutex? _mutex;
        protected override void OnStartup(StartupEventArgs e)
        {
            bool createdNew;
            // Keeping the mutex in a static field keeps it referenced, so it stays owned until the
            // process exits.
            _mutex = new Mutex(true, "SHRHUBPMutex", out createdNew);

            if (!createdNew)
            {
                // Bereits laufend, Anwendung beenden
                this.Shutdown();
                return;
            }
            // Event beim Klick auf die Benachrichtigung
            ToastNotificationManagerCompat.OnActivated += toastArgs =>
            {
                // Toast activation can arrive off the UI thread, so the message box is shown
                // through the dispatcher.
                Application.Current.Dispatcher.Invoke(() =>
                {
                    MessageBox.Show("Toast geklickt: " + toastArgs.Argument);
                });
            };
            bool isAutostart = e.Args.Contains("/background");
            // Prüfen, ob Debugger angehängt ist
            if (isAutostart && System.Diagnostics.Debugger.IsAttached)
            {
                this.Shutdown();
                return;
            }
            else if (isAutostart)
            {
                MainWindow = new MainWindow();
                // Show must still run so that Loaded fires, and the handler then hides the window;
                // this path returns before base.OnStartup and the autostart call.
                MainWindow.Loaded += (sender, args) => MainWindow.Hide();
                MainWindow.Show();
                return;
            }
            else
            {
                MainWindow = new MainWindow();
                MainWindow.Show();
            }
            base.OnStartup(e);

            WELVIMEX.MainWindow.AutostartManager.SetAutostart(true);
        }
    }
}
