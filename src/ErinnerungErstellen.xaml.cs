/*
 * Creates a new reminder file from the form. The save handler first builds the file name from a
 * logged-in user's id (the user file's name up to its first dot) joined to a random nine-digit
 * number. It then validates the date, serializes the fields and writes them to
 * Documents\HubSafe\Erinnerung. On success it hands the display name and that file name to the
 * main page, so the list gains an entry. The Checked handlers keep at most one interval unit
 * ticked.
 */
using Newtonsoft.Json;
using System.IO;
using System.Windows;
using System.Windows.Controls;

namespace WELVIMEX
{
    /// <summary>
    /// Interaction logic for ErinnerungErstellen.xaml
    /// </summary>
    public partial class ErinnerungErstellen : Page
    {
        public ErinnerungErstellen()
        {
            InitializeComponent();
        }

        private void Speichern_Click(object sender, RoutedEventArgs e)
        {
            string name = Namebox.Text;
            
            string info = Infobox.Text;
            string datumbox = Datumbox.Text;
            string intervallbox = Intervallbox.Text;
            bool jahrbox = Jahrbox.IsChecked == true;
            bool monatbox = Monatbox.IsChecked == true;
            bool tagbox = Tagbox.IsChecked == true;
            string intervallDateum = "";


            var rand = new Random();
            // Next excludes its upper bound, so the number lies between 100000000 and 999999999
            // and always has nine digits.
            int zufallsZahl = rand.Next(100000000, 1000000000);
            string? user = "";
            var Root = Path.Combine(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "HubSafe"), "User");

            if (Directory.Exists(Root))
            {
                var userDateien = Directory.GetFiles(Root, "*.json");



                // Every user file whose Login value reads "true", in any case, overwrites user, so
                // the last such file in GetFiles order wins; if there is none, user stays empty.
                foreach (var userDatei in userDateien)
                {
                    // For "123456789.json" this gives "123456789", so user becomes, for example,
                    // "123456789_482913057".
                    var userId = Path.GetFileName(userDatei).Split('.')[0];
                    if (File.Exists(userDatei))
                    {
                        var json = Newtonsoft.Json.Linq.JObject.Parse(File.ReadAllText(userDatei));
                        string? login = json["Login"]?.ToString();
                        if (login?.ToLower() == "true")
                        {
                            user = userId + "_" + zufallsZahl;
                        }
                    }
                }
            }
            // Only the parse result is checked; the text as typed is what gets saved.
            if (DateTime.TryParse(datumbox,out DateTime gültigesDatum))
            {
                if (jahrbox)
                {
                    intervallDateum = "Jahr";
                }
                if (monatbox)
                {
                    intervallDateum = "Monat";
                }
                if (tagbox)
                {
                    intervallDateum = "Tag";
                }


                var data = new
                {
                    Name = name,
                    Info = info,
                    Datum = datumbox,
                    Intervall = intervallbox,
                    IntervallDatum = intervallDateum

                };



                try
                {
                    // Root is reused here for the reminder folder, replacing the user folder path
                    // set above.
                    Root = Path.Combine(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "HubSafe"), "Erinnerung");
                    if (!Directory.Exists(Root))
                    {
                        Directory.CreateDirectory(Root);
                    }

                    string file = Path.Combine(Root, user + ".json");

                    //Data zu JSON-Format zuweisen
                    string json = JsonConvert.SerializeObject(data);

                    // JSON-Text in Datei schreiben
                    File.WriteAllText(file, json);


                    // Datei mit gespeicherter Info überpschreiben
                    File.WriteAllText(file, json);
                }
                //FEHLER erkennen
                catch (Exception ex)
                {
                    err.Text = "Speichern fehlgeschlagen: " + ex.Message;
                    return;
                }

                // The list entry is added only once the file is written.
                Main.SeitenManager.MainSeite?.ErinnerungHinzufügen(name, user);
            }
            else
            {
                err.Text = "Falsches Datum bitte: dd.mm.jjjj";
            }
        }

        /// <summary>
        /// Ticking one unit unticks the other two; only Checked is handled, so unticking a box
        /// leaves no unit selected.
        /// </summary>
        private void Jahrbox_Checked(object sender, RoutedEventArgs e)
        {
            Monatbox.IsChecked = false;
            Tagbox.IsChecked = false;
        }

        private void Monatbox_Checked(object sender, RoutedEventArgs e)
        {
            Jahrbox.IsChecked = false;
            Tagbox.IsChecked = false;
        }

        private void Tagbox_Checked(object sender, RoutedEventArgs e)
        {
            Monatbox.IsChecked = false;
            Jahrbox.IsChecked = false;
        }
    }
}
