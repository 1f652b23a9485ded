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

        /// <summary>
        /// Marks every account with matching name (case-insensitive) and password hash as logged in
        /// and starts the main window for each match.
        /// </summary>
        private void Einlogen1_Click(object sender, RoutedEventArgs e)
        {
            var Root = Path.Combine(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "HubSafe"), "User");
            string name = BenutzerBox.Text;
            string passwort = PasswortBox.Text;
            // Password stored as lower-case hex SHA-256 of the UTF-8 text, 64 characters.
            string passwortHash = BitConverter.ToString(SHA256.Create().ComputeHash(Encoding.UTF8.GetBytes(passwort))).Replace("-", "").ToLower();
            if (Directory.Exists(Root))
            {
                var file = Directory.GetFiles(Root, "*.json");

                foreach (var map in file)
                {
                    var username = Path.GetFileName(map).Split('.')[0];
                    if (File.Exists(map))
                    {
                        var json = Newtonsoft.Json.Linq.JObject.Parse(File.ReadAllText(map));
                        string? name2 = json["Name"]?.ToString();
                        string? passwort2 = json["Passwort"]?.ToString();

                        if (name != null && passwortHash != null)
                        {

                            // A file without "Name" gives null here and never matches.
                            if (name2?.ToLower() == name.ToLower() && passwort2 == passwortHash)
                            {
                                json["Login"] = true;
                                string datei = Path.Combine(Root, username + ".json");



                                string jsonveraendern = JsonConvert.SerializeObject(json);

                                File.WriteAllText(datei, jsonveraendern);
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

        /// <summary>
        /// Creates an account unless one with the same name and password hash already exists; the
        /// same name with another password is accepted.
        /// </summary>
        private void Regestrieren_Click(object sender, RoutedEventArgs e)
        {
            var Root = Path.Combine(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "HubSafe"), "User");
            string name = BenutzerBox.Text;
            string passwort = PasswortBox.Text;
            string passwortHash = BitConverter.ToString(SHA256.Create().ComputeHash(Encoding.UTF8.GetBytes(passwort))).Replace("-", "").ToLower();
            var rand = new Random();
            int Rand1 = rand.Next(100000000, 1000000000);
            bool abfrage = false;
            if (Directory.Exists(Root))
            {
                var file = Directory.GetFiles(Root, "*.json");



                foreach (var map in file)
                {
                    var username = Path.GetFileName(map).Split('.')[0];
                    if (File.Exists(map))
                    {
                        var json = Newtonsoft.Json.Linq.JObject.Parse(File.ReadAllText(map));
                        string? name2 = json["Name"]?.ToString();
                        string? passwort2 = json["Passwort"]?.ToString();

                        if (name != null && passwort != null)
                        {

                            // Unlike login, this comparison is case-sensitive.
                            if (name2 == name && passwort2 == passwortHash)
                            {
                                abfrage = true;

                            }
                        }
                    }
                }
            }

            if (name != null && passwort != null && !abfrage)
            {
                if (!Directory.Exists(Root))
                {
                    Directory.CreateDirectory(Root);
                }

                var data = new
                {
                    Name = name,
                    Passwort = passwortHash,
                    Login = true


                };
                // Accounts are stored under a random nine-digit file name; Login reads the user
                // key from this file name.
                string datei = Path.Combine(Root, Rand1 + ".json");






                // A new account is logged in immediately.
                string json = Newtonsoft.Json.JsonConvert.SerializeObject(data);

                File.WriteAllText(datei, json);
                if (Window.GetWindow(this) is MainWindow mainWindow)
                {
                    mainWindow.Start();
                }
            }
        }
    }
}
