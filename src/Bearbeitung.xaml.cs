/*
 * Loads one reminder's JSON file from Documents\HubSafe\Erinnerung into an edit form and writes
 * the edited values back to the same file. The constructor passes the file name, without
 * extension, to Verarbeitung. Verarbeitung fills the text boxes and stores that name in the save
 * button's Tag. Speichern_Click reads the name back from the Tag, so the file written is the one
 * that was loaded. The three Checked handlers keep at most one interval unit ticked, and after a
 * successful write the main page reloads its list.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Security.Cryptography;

namespace WELVIMEX
{
    /// <summary>
    /// Interaction logic for Bearbeitung.xaml
    /// </summary>
    public partial class Bearbeitung : Page
    {
        public Bearbeitung(string tag)
        {
            InitializeComponent();
            // Must run after InitializeComponent, since Verarbeitung writes into the named
            // controls.
            Verarbeitung(tag);
        }
        void Verarbeitung(string name)
        {
            var Root = Path.Combine(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "HubSafe"), "Erinnerung");
            // Unless name itself contains a wildcard, the pattern matches at most the single file
            // name + ".json"; GetFiles throws if Root does not exist.
            var erinnerungDateien = Directory.GetFiles(Root, name + ".json");
            foreach (var erinnerungDatei in erinnerungDateien)
            {
                if (File.Exists(erinnerungDatei))
                {
                    var json = JObject.Parse(File.ReadAllText(erinnerungDatei));
                    string? nameWert = json["Name"]?.ToString();
                    string? infoWert = json["Info"]?.ToString();
                    string? datumWert = json["Datum"]?.ToString();
                    string? intervallWert = json["Intervall"]?.ToString();
                    string? intervallDatum = json["IntervallDatum"]?.ToString();
                   
                    Namebox.Text = nameWert;
                    Infobox.Text = infoWert;
                    Datumbox.Text = datumWert;
                    Intervallbox.Text = intervallWert;
                    Speichern.Tag = name;

                    // Only the exact strings "Tag", "Monat" or "Jahr" tick a box; an empty or
                    // missing IntervallDatum leaves all three unticked.
                    if (intervallDatum == "Tag")
                    {
                        Tagbox.IsChecked = true;
                    }
                    if (intervallDatum == "Monat")
                    {
                        Monatbox.IsChecked = true;
                    }
                    if (intervallDatum == "Jahr")
                    {
                        Jahrbox.IsChecked = true;
                    }

                }
            }
        }
        /// <summary>
        /// Unticking the other two boxes makes the three checkboxes act like radio buttons; setting
        /// IsChecked to false raises Unchecked, not Checked, so these handlers do not call each
        /// other.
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
            // The Tag holds the file name set in Verarbeitung; if no Tag is set, the fallback
            // string becomes the file name.
            string id = ((Button)sender).Tag as string ?? "kein Tag";
            DateTime gültigesDatum;

            // The date is only validated here, in the current culture; the text as typed, not
            // gültigesDatum, is what gets stored.
            if (DateTime.TryParse(datumbox, out gültigesDatum))
            {
                // The Checked handlers leave at most one box ticked; if none is ticked,
                // IntervallDatum is saved as an empty string.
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

                // The property names match the keys read by Verarbeitung here and in Info, so the
                // saved file loads again on both pages.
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
                    var Root = Path.Combine(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "HubSafe"), "Erinnerung");
                    if (!Directory.Exists(Root))
                    {
                        Directory.CreateDirectory(Root);
                    }

                    string file = Path.Combine(Root, id + ".json");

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
                    // On failure the method returns before the main page reloads its list.
                    err.Text = "Speichern fehlgeschlagen: " + ex.Message;
                    return;
                }

                // The list is reloaded only once the file is written.
                Main.SeitenManager.MainSeite?.LadeDateien();
            }
            else
            {
                err.Text =  "Falsches Datum bitte: dd.mm.jjjj";
            }
        }
    }
}
