/*
 * Logs in or registers a user against JSON files in Documents\HubSafe\User, one file per user
 * named by a numeric id. Both handlers hash the typed password with SHA-256 into lowercase hex and
 * compare it with the stored Passwort value. A successful login sets Login to true in the matching
 * file, and registration writes a new file with Login already true. ErinnerungErstellen later
 * reads that flag to choose the id for new reminder files. Either path then calls Start on the
 * hosting MainWindow.
 */
using Newtonsoft.Json;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Windows;
using System.Windows.Controls;

namespace WELVIMEX
{
    /// <summary>
    /// Interaction logic for Login.xaml
    /// </summary>
    public partial class Login : Page
    {
        public Login()
        {
            InitializeComponent();
        }

        private void Einloggen_Click(object sender, RoutedEventArgs e)
        {
            var Root = Path.Combine(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "HubSafe"), "User");
            string name = BenutzerBox.Text;
            string passwort = PasswortBox.Text;
            // BitConverter gives dash-separated uppercase byte pairs; removing the dashes and
            // lowering the case yields the 64-character lowercase hex form stored in Passwort.
            string passwortHash = BitConverter.ToString(SHA256.Create().ComputeHash(Encoding.UTF8.GetBytes(passwort))).Replace("-", "").ToLower();
            if (Directory.Exists(Root))
            {
                var userDateien = Directory.GetFiles(Root, "*.json");

                foreach (var userDatei in userDateien)
                {
                    // The id is the file name up to its first dot, the same rule
                    // ErinnerungErstellen uses.
                    var userId = Path.GetFileName(userDatei).Split('.')[0];
                    if (File.Exists(userDatei))
                    {
                        var json = Newtonsoft.Json.Linq.JObject.Parse(File.ReadAllText(userDatei));
                        string? nameWert = json["Name"]?.ToString();
                        string? passwortWert = json["Passwort"]?.ToString();

                        if (name != null && passwortHash != null)
                        {

                            // A file without "Name" gives null here and never matches.
                            if (nameWert?.ToLower() == name.ToLower() && passwortWert == passwortHash)
                            {
                                // Only the matching file's flag is set here; other files keep
                                // whatever Login value they already had.
                                json["Login"] = true;
                                // Rebuilds the same path as userDatei from the id.
                                string datei = Path.Combine(Root, userId + ".json");



                                string jsonveraendern = JsonConvert.SerializeObject(json);

                                File.WriteAllText(datei, jsonveraendern);
                                // Start is called only when this page is hosted in a MainWindow;
                                // the loop then goes on over the remaining files.
                                if (Window.GetWindow(this) is MainWindow mainWindow)
                                {
                                    mainWindow.Start();
                                }
                            }
                        }
                    }
                }
            }
        }

        private void Regestrieren_Click(object sender, RoutedEventArgs e)
        {
            var Root = Path.Combine(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "HubSafe"), "User");
            string name = BenutzerBox.Text;
            string passwort = PasswortBox.Text;
            string passwortHash = BitConverter.ToString(SHA256.Create().ComputeHash(Encoding.UTF8.GetBytes(passwort))).Replace("-", "").ToLower();
            var rand = new Random();
            // The new id lies between 100000000 and 999999999 and becomes the file name.
            int zufallsZahl = rand.Next(100000000, 1000000000);
            bool vorhanden = false;
            if (Directory.Exists(Root))
            {
                var userDateien = Directory.GetFiles(Root, "*.json");



                foreach (var userDatei in userDateien)
                {
                    if (File.Exists(userDatei))
                    {
                        var json = Newtonsoft.Json.Linq.JObject.Parse(File.ReadAllText(userDatei));
                        string? nameWert = json["Name"]?.ToString();
                        string? passwortWert = json["Passwort"]?.ToString();

                        if (name != null && passwort != null)
                        {

                            // Unlike in login, the name comparison here is case-sensitive, and an
                            // existing entry counts only when both name and password hash match.
                            if (nameWert == name && passwortWert == passwortHash)
                            {
                                vorhanden = true;

                            }
                        }
                    }
                }
            }

            if (name != null && passwort != null && !vorhanden)
            {
                if (!Directory.Exists(Root))
                {
                    Directory.CreateDirectory(Root);
                }

                // The new user is saved as already logged in, so no separate login step follows.
                var data = new
                {
                    Name = name,
                    Passwort = passwortHash,
                    Login = true


                };
                string datei = Path.Combine(Root, zufallsZahl + ".json");






                string json = JsonConvert.SerializeObject(data);

                File.WriteAllText(datei, json);
                if (Window.GetWindow(this) is MainWindow mainWindow)
                {
                    mainWindow.Start();
                }
            }
        }
    }
}
