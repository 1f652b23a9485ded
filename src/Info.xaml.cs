/*
 * Shows one reminder read from Documents\HubSafe\Erinnerung and offers three actions on it.
 * Verarbeitung fills the display boxes and copies the file name into the Tag of the delete, edit
 * and confirm buttons, and each handler reads it back from there. Delete removes the file and
 * reloads the main list. Edit asks the main page to open the edit view. Confirm moves the stored
 * date forward by the interval and rewrites the file, relying on the unit being shown as
 * "Intervall in <unit>" in IntavallDatumBox.
 */
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using System.Globalization;
using System.IO;
using System.Windows;
using System.Windows.Controls;

namespace WELVIMEX
{
    /// <summary>
    /// Interaction logic for Info.xaml
    /// </summary>
    public partial class Info : Page
    {
        public Info(string name)
        {
            InitializeComponent();
            Verarbeitung(name);

        }

        private void Verarbeitung(string name)
        {
            var Root = Path.Combine(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "HubSafe"), "Erinnerung");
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
                    InfoBox.Text = infoWert;
                    DatumBox.Text = datumWert;
                    IntervallBox.Text = intervallWert;
                    // Bestätigen_Click splits this text on spaces, so the fixed two-word prefix
                    // puts the unit in third place.
                    IntavallDatumBox.Text = "Intervall in " + intervallDatum;
                    Löschen.Tag = name;
                    Bearbeiten.Tag = name;
                    Bestätigen.Tag = name;

                }
            }
        }

        private void Löschen_Click(object sender, RoutedEventArgs e)
        {
            // Datei-Name
            string id = ((Button)sender).Tag as string ?? "kein Tag";
            // Builds the same path Verarbeitung loaded from; if the file is gone, nothing is
            // deleted and only a console line is written.
            string file = Path.Combine(Path.Combine(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "HubSafe"), "Erinnerung"), id + ".Json");

            // Prüfen, ob die Datei existiert
            if (File.Exists(file))
            {
                // Datei löschen
                File.Delete(file);

                // Optional: Erfolgsmeldung
                Console.WriteLine("Datei erfolgreich gelöscht.");
                Main.SeitenManager.MainSeite?.LadeDateien();
            }
            else
            {
                // Optional: Hinweis, dass die Datei nicht existiert
                Console.WriteLine("Datei existiert nicht.");
            }
        }

        private void Bearbeiten_Click(object sender, RoutedEventArgs e)
        {
            string id = ((Button)sender).Tag as string ?? "kein Tag";
            // Only passes the file name on; the main page decides how to show the edit form.
            Main.SeitenManager.MainSeite?.Bearbeiten(id);
        }

        private void Bestätigen_Click(object sender, RoutedEventArgs e)
        {
            string id = ((Button)sender).Tag as string ?? "kein Tag";
            string file = Path.Combine(Path.Combine(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "HubSafe"), "Erinnerung"), id + ".Json");
            // The whole object is loaded so that writing it back keeps Name, Info and the interval
            // fields; only Datum is replaced below.
            var data = JObject.Parse(File.ReadAllText(file));
            string datum = DatumBox.Text;
            string intervalldbox = IntavallDatumBox.Text;
            string intervallbox = IntervallBox.Text;
            // Example: "Intervall in Monat" splits into "Intervall", "in" and "Monat", so
            // checkIntervall[2] is "Monat".
            string[] checkIntervall = intervalldbox.Split(' ');
            // An empty unit gives an empty third word, which matches no unit below.
            string intervall = checkIntervall[2];

            // The interval count comes from the display box, for example "3"; a value that is not
            // a number stops the method before anything changes.
            if (!int.TryParse(intervallbox, out int intervallValue))
            {
                MessageBox.Show("Ungültiges Intervall!");
                return;
            }


             // The forms store the date as typed, so a date not in dd.MM.yyyy is read as they
             // accepted it, in the current culture.
             if (!DateTime.TryParseExact(
                datum,
                "dd.MM.yyyy",
                CultureInfo.InvariantCulture,
                DateTimeStyles.None,
                out DateTime newDate) && !DateTime.TryParse(datum, out newDate))
            {
                // Reached only when neither the fixed format nor the current culture can read the
                // text.
                MessageBox.Show("Falsches Datum bitte: dd.mm.jjjj");
                return;
            }




            // Only the branch matching the unit runs; an unknown unit leaves Datum unchanged, but
            // the file is still rewritten below.
            if (intervall == "Jahr")
            {
                DateTime aktuallesDatum = newDate.AddYears(intervallValue);

                // The new date is stored as dd.MM.yyyy whatever the current culture.
                DatumBox.Text = aktuallesDatum.ToString("dd.MM.yyyy", CultureInfo.InvariantCulture);

                data["Datum"] = aktuallesDatum.ToString("dd.MM.yyyy", CultureInfo.InvariantCulture);
            }
            if (intervall == "Monat")
            {
                // AddMonths clamps to the last valid day, so the 31st plus one month into a 30-day
                // month gives the 30th.
                DateTime aktuallesDatum = newDate.AddMonths(intervallValue);
                DatumBox.Text = aktuallesDatum.ToString("dd.MM.yyyy", CultureInfo.InvariantCulture);

                data["Datum"] = aktuallesDatum.ToString("dd.MM.yyyy", CultureInfo.InvariantCulture);
            }
            if (intervall == "Tag")
            {
                DateTime aktuallesDatum = newDate.AddDays(intervallValue);
                DatumBox.Text = aktuallesDatum.ToString("dd.MM.yyyy", CultureInfo.InvariantCulture);

                data["Datum"] = aktuallesDatum.ToString("dd.MM.yyyy", CultureInfo.InvariantCulture);
            }
            // The box and data now hold the same new date, so the page and the file agree; all
            // other keys are written back as read.
            var json = JsonConvert.SerializeObject(data);
            File.WriteAllText(file, json);

            File.WriteAllText(file, json);
        }
    }
}
