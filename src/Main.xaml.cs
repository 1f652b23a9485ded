/*
 * Manages the logged-in user's reminders, all stored as JSON files under Documents\HubSafe: user
 * files sit in "User" and carry a "Login" flag, and reminder files sit in "Erinnerung". A
 * reminder's file name starts with its owner's user file name followed by '_'. On construction the
 * page opens the create form, registers itself in SeitenManager, fills the sidebar with one button
 * per reminder of the logged-in user, and raises Windows toast notifications for due, upcoming or
 * overdue reminders. Logout and account deletion both change the user files and then hand control
 * back to MainWindow.Start, which picks the next page.
 */
using Microsoft.Toolkit.Uwp.Notifications;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Globalization;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using Windows.UI.Notifications;
using Windows.UI.Text;

namespace WELVIMEX
{
    public partial class Main : Page
    {
        /// <summary>
        /// Holds a static reference to the current Main page, so that code outside this instance
        /// can reach it, for example to call LadeDateien.
        /// </summary>
        public static class SeitenManager
        {
            /// <summary>
            /// Set by each new Main in its constructor, so it always points to the Main page
            /// created most recently.
            /// </summary>
            public static Main? MainSeite;
        }

        public Main()
        {
            InitializeComponent();

            // The content frame starts on the create-reminder form before the sidebar is filled.
            MainPage.Navigate(new ErinnerungErstellen());
            // Registered before LadeDateien runs, because KontoLöschen_Click later refreshes the
            // sidebar through this reference.
            SeitenManager.MainSeite = this;
            LadeDateien();
            ZeitKotrolle();
        }

        /// <summary>
        /// Rebuilds the sidebar in two passes. The first pass finds the user file whose "Login"
        /// value reads "true" (case-insensitive) and takes its file name without extension as the
        /// user ID. The second pass adds a button for each reminder file whose name prefix matches
        /// that ID.
        /// </summary>
        public void LadeDateien()
        {
            // Holt den sicheren Dokumenten-Ordner (wie bei C:\Users\Admin\Documents\HubSafe)
            string dokumenteOrdner = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);
            string hubSafeOrdner = Path.Combine(dokumenteOrdner, "HubSafe");
            string erinnerungOrdner = Path.Combine(hubSafeOrdner, "Erinnerung");
            string userOrdner = Path.Combine(hubSafeOrdner, "User");

            // Prüft, ob der Ordner über haupt eben existirt
            string ID = "";
            // If the folder is missing or no file is flagged, ID stays "" and only reminder files
            // whose names begin with '_' match below.
            if (Directory.Exists(userOrdner))
            {
                // Holt sich alle Dateien im Ordner, die mit *.json enden
                string[] userDateien = Directory.GetFiles(userOrdner, "*.json");
                foreach (string userDatei in userDateien)
                {
                    // Keeps the file name up to its first dot, so "user1.json" gives "user1".
                    string Namen = Path.GetFileName(userDatei).Split('.')[0];
                    if (File.Exists(userDatei))
                    {
                        string jsonText = File.ReadAllText(userDatei);
                        JObject json = JObject.Parse(jsonText);
                        string login = json["Login"]?.ToString();
                        // There is no break, so if several files are flagged, the last one in
                        // enumeration order becomes ID.
                        if (login?.ToLower() == "true")
                        {
                            ID = Namen;
                        }
                    }
                }
            }
            if (Directory.Exists(erinnerungOrdner))
            {
                // Item 0 of the sidebar is kept; every later item is a reminder button from an
                // earlier load and is removed so that nothing is listed twice.
                while (Sidebar.Items.Count > 1)
                {
                    Sidebar.Items.RemoveAt(1);
                }
                // Holt sich alle Dateien im Ordner, die mit *.json enden
                string[] erinnerungDateien = Directory.GetFiles(erinnerungOrdner, "*.json");
                foreach (string erinnerungDatei in erinnerungDateien)
                {
                    string Namen = Path.GetFileName(erinnerungDatei).Split('.')[0];
                    string[] idTeile = Namen.Split('_');
                    // The prefix before the first '_' is compared case-insensitively, so
                    // "User1_3.json" gives "User1_3", whose first part "User1" matches the ID
                    // "user1".
                    if (idTeile[0].ToLower() == ID.ToLower())
                    {
                        if (File.Exists(erinnerungDatei))
                        {
                            string jsonText = File.ReadAllText(erinnerungDatei);
                            JObject json = JObject.Parse(jsonText);
                            string name = json["Name"]?.ToString();
                            // Passes the whole file stem, for example "user1_3", as the id that
                            // Erinnerung_Click later reads back from the button name.
                            ErinnerungHinzufügen(name, Namen);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Builds one sidebar button for a reminder. Its label is the reminder's "Name" field and
        /// its Name property holds "id" plus the file stem, which is how the click handler recovers
        /// which reminder was chosen.
        /// </summary>
        public void ErinnerungHinzufügen(string name, string id)
        {

            // Style für Button ohne Hover-Effekt
            Style noHoverStyle = new Style(typeof(Button));

            // Setze die transparente Hintergrundfarbe
            noHoverStyle.Setters.Add(new Setter(BackgroundProperty, Brushes.Transparent));

            // ControlTemplate erstellen, um den Standard-Hintergrund zu überschreiben
            ControlTemplate template = new ControlTemplate(typeof(Button));

            // A custom template replaces the default button chrome, so the system hover and press
            // highlight of the standard template does not appear.
            FrameworkElementFactory border = new FrameworkElementFactory(typeof(Border));
            Binding backgroundBinding = new Binding("Background")
            {
                RelativeSource = new RelativeSource(RelativeSourceMode.TemplatedParent)
            };
            // Background, BorderBrush and BorderThickness are bound through TemplatedParent, so
            // the Border shows whatever the button itself sets.
            border.SetBinding(Border.BackgroundProperty, backgroundBinding);
            Binding borderBrushBinding = new Binding("BorderBrush")
            {
                RelativeSource = new RelativeSource(RelativeSourceMode.TemplatedParent)
            };
            border.SetBinding(Border.BorderBrushProperty, borderBrushBinding);
            Binding borderThicknessBinding = new Binding("BorderThickness")
            {
                RelativeSource = new RelativeSource(RelativeSourceMode.TemplatedParent)
            };
            border.SetBinding(Border.BorderThicknessProperty, borderThicknessBinding);
            FrameworkElementFactory contentPresenter = new FrameworkElementFactory(typeof(ContentPresenter));
            // Centres the label inside the Border.
            contentPresenter.SetValue(HorizontalAlignmentProperty, HorizontalAlignment.Center);
            contentPresenter.SetValue(VerticalAlignmentProperty, VerticalAlignment.Center);
            border.AppendChild(contentPresenter);
            template.VisualTree = border;
            noHoverStyle.Setters.Add(new Setter(TemplateProperty, template));

            // Setze die neue Hoverfarbe
            Trigger hoverTrigger = new Trigger { Property = IsMouseOverProperty, Value = true };
            // Both this trigger and the style setter are outranked by the button's local
            // Background value below, so the button keeps that fully transparent black brush in
            // every state.
            hoverTrigger.Setters.Add(new Setter(BackgroundProperty, Brushes.Transparent));
            noHoverStyle.Triggers.Add(hoverTrigger);

            // zu dem Button
            Button button = new Button
            {
                Content = "◉ " + name,
                FontSize = 36,
                Background = new SolidColorBrush(Colors.Black) { Opacity = 0 },
                BorderBrush = null,
                Cursor = Cursors.Hand,
                Margin = new Thickness(20,10,0,0),
                Style = noHoverStyle,
                Name = "id" + id,
                Height = double.NaN,
                Width = 415,
                HorizontalAlignment = HorizontalAlignment.Left,

                // Farbverlauf für den Text
                Foreground = new LinearGradientBrush(
                    Colors.Black,
                    (Color)ColorConverter.ConvertFromString("#FFCC2323"),
                    new System.Windows.Point(0.5, 0),
                    new System.Windows.Point(0.5, 1)
                )
            };

            // Event-Handler für den Button hinzufügen
            button.Click += new RoutedEventHandler(Erinnerung_Click);

            // Button zur Sidebar hinzufügen
            Sidebar.Items.Add(button);
        }
        /// <summary>
        /// Public entry point that opens the edit page for the given reminder in this page's frame.
        /// </summary>
        public void Bearbeiten(string Tag)
        {
            MainPage.Navigate(new Bearbeitung(Tag));

        }
        /// <summary>
        /// Public entry point that opens the detail page for the given reminder in this page's
        /// frame.
        /// </summary>
        public void Betreten(string name)
        {
            MainPage.Navigate(new Info(name));

        }

        private void Erinnerung_Click(object sender, RoutedEventArgs e)
        {
            // Identifizieren, welcher Button geklickt wurde
            var button = sender as Button;
            // Drops the two-character "id" prefix added in ErinnerungHinzufügen, so the button
            // name "iduser1_3" gives "user1_3".
            string ID = (button.Name ?? "kein Name").Substring(2);


            MainPage.Navigate(new Info(ID));
        }

        private void NeueErinnerung_Click(object sender, RoutedEventArgs e)
        {
            MainPage.Navigate(new ErinnerungErstellen());
        }

        /// <summary>
        /// Logs out: each user file flagged "Login" true is set to false and written back, and
        /// MainWindow.Start is then asked to choose the next page.
        /// </summary>
        private void Abmelden_Click(object sender, RoutedEventArgs e)
        {
            // Holt den sicheren Dokumenten-Ordner (wie bei C:\Users\Admin\Documents\HubSafe)
            string dokumenteOrdner = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);
            string hubSafeOrdner = Path.Combine(dokumenteOrdner, "HubSafe");
            string userOrdner = Path.Combine(hubSafeOrdner, "User");

            // Prüft, ob der Ordner über aupt noch existirt
            if (Directory.Exists(userOrdner))
            {
                // Holt sich alle Dateien im Ordner, die mit *.json enden
                string[] userDateien = Directory.GetFiles(userOrdner, "*.json");
                foreach (string userDatei in userDateien)
                {
                    string Namen = Path.GetFileName(userDatei).Split('.')[0];

                    if (File.Exists(userDatei))
                    {
                        string jsonText = File.ReadAllText(userDatei);
                        JObject json = JObject.Parse(jsonText);
                        string login = json["Login"]?.ToString();

                        if (login?.ToLower() == "true")
                        {
                            // The value is stored as a JSON boolean, which the "true" string
                            // comparison in this file still reads correctly after ToString.
                            json["Login"] = false;

                            // Pfad der Benutzerdatei
                            string userPfad = Path.Combine(userOrdner, Namen + ".json");

                            // Die geänderte Datei speichern
                            string jsonveraendern = JsonConvert.SerializeObject(json);
                            // Rewrites the same file it was read from; SerializeObject without
                            // options writes the JSON on a single line.
                            File.WriteAllText(userPfad, jsonveraendern);

                            // Start runs once for each flagged file. After the flag is cleared it
                            // finds no logged-in user, unless another file is still flagged, and
                            // so shows the login page.
                            if (Window.GetWindow(this) is MainWindow mainWindow)
                            {
                                mainWindow.Start();
                            }

                        }
                    }
                }
            }

        }
        /// <summary>
        /// Checks the reminder files and raises one toast per reminder that is due today, due
        /// within the next 14 days, or already past. The target date is "Datum" moved forward by
        /// "Intervall" units of "IntervallDatum". Files of every user are checked, not only those
        /// of the logged-in user.
        /// </summary>
        public void ZeitKotrolle()
        {
            // Holt den sicheren Dokumenten-Ordner (wie bei C:\Users\Admin\Documents\HubSafe)
            string dokumenteOrdner = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);
            string hubSafeOrdner = Path.Combine(dokumenteOrdner, "HubSafe");
            string erinnerungOrdner = Path.Combine(hubSafeOrdner, "Erinnerung");

            if (Directory.Exists(erinnerungOrdner))
            {
                // Holt sich alle Dateien im Ordner, die mit *.json enden
                string[] erinnerungDateien = Directory.GetFiles(erinnerungOrdner, "*.json");
                foreach (string erinnerungDatei in erinnerungDateien)
                {
                    if (File.Exists(erinnerungDatei))
                    {
                        string jsonText = File.ReadAllText(erinnerungDatei);
                        JObject json = JObject.Parse(jsonText);
                        // Missing keys give null here; a null Intervall fails the TryParse below.
                        string date = json["Datum"]?.ToString();
                        string interval = json["Intervall"]?.ToString();
                        string intervalType = json["IntervallDatum"]?.ToString();
                        string name = json["Name"]?.ToString();

                        // A file with a non-numeric Intervall shows the message and is skipped;
                        // the scan goes on with the next file.
                        if (!int.TryParse(interval, out int ValInterval))
                        {
                            MessageBox.Show("Ungültiges Intervall!");
                            continue;
                        }

                        // The date is read as "dd.MM.yyyy", else in the current culture as the forms
                        // accept it. A date neither reads leaves specificDate at DateTime.MinValue.
                        if (!DateTime.TryParseExact(date, "dd.MM.yyyy", CultureInfo.InvariantCulture, DateTimeStyles.None, out var specificDate))
                        {
                            DateTime.TryParse(date, out specificDate);
                        }
                        DateTime heute = DateTime.Today;

                        DateTime endDate;
                        // "Jahr", "Monat" and "Tag" choose the unit; any other value, including
                        // null, uses the date unchanged. For example, Intervall 2 with "Monat"
                        // moves Datum two months forward.
                        if (intervalType == "Jahr")
                        {
                            endDate = specificDate.AddYears(ValInterval);
                        }
                        else if (intervalType == "Monat")
                        {
                            endDate = specificDate.AddMonths(ValInterval);
                        }
                        else if (intervalType == "Tag")
                        {
                            endDate = specificDate.AddDays(ValInterval);
                        }
                        else
                        {
                            endDate = specificDate;
                        }
                        // An equal date means a difference of zero, which neither of the later
                        // branches accepts, so a due reminder raises only this toast.
                        if (heute == endDate)
                        {
                            var toastContent = new ToastContentBuilder()
                            .AddText("Erinnerung")
                            .AddText($"Deine Erinnerung {name} ist heute")
                            .SetToastDuration(ToastDuration.Short)
                            .GetToastContent();

                            var toast = new ToastNotification(toastContent.GetXml());
                            ToastNotificationManagerCompat.CreateToastNotifier().Show(toast);
                        }

                        // Both dates are normally at midnight, so the difference is a whole number
                        // of days.
                        TimeSpan difference = endDate - heute;
                        // Covers 1 to 14 days ahead; an end date 10 days away gives Days 10 and
                        // the text "in 10 Tage/n".
                        if (difference.TotalDays <= 14 && difference.TotalDays > 0)
                        {
                            int Days = (int)Math.Ceiling(difference.TotalDays);

                            var toastContent = new ToastContentBuilder()
                            .AddText("Erinnerung" )
                            .AddText($"Deine Erinnerung {name} ist in {Days} Tage/n")
                            .SetToastDuration(ToastDuration.Short)
                            .GetToastContent();

                            var toast = new ToastNotification(toastContent.GetXml());
                            ToastNotificationManagerCompat.CreateToastNotifier().Show(toast);

                        }
                        if (difference.TotalDays < 0)
                        {
                            int Days = (int)Math.Ceiling(difference.TotalDays);
                            // Removes the leading minus sign from the negative count, so three
                            // days overdue gives Days -3, then "-3", then "3".
                            string tage = Days.ToString().Substring(1);

                            var toastContent = new ToastContentBuilder()
                            .AddText("Erinnerung")
                            .AddText($"Deine Erinnerung {name} ist seit {tage} Tag/en vorbei!")
                            .SetToastDuration(ToastDuration.Short)
                            .GetToastContent();

                            var toast = new ToastNotification(toastContent.GetXml());
                            ToastNotificationManagerCompat.CreateToastNotifier().Show(toast);

                        }
                    }
                }
            }
        }
        /// <summary>
        /// Deletes the account: first the flagged user file, whose stem is kept as ID, then every
        /// reminder file with that prefix, and finally returns to MainWindow.Start.
        /// </summary>
        private void KontoLöschen_Click(object sender, RoutedEventArgs e)
        {
            // Holt den sicheren Dokumenten-Ordner (wie bei C:\Users\Admin\Documents\HubSafe)
            string dokumenteOrdner = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);
            string hubSafeOrdner = Path.Combine(dokumenteOrdner, "HubSafe");
            string erinnerungOrdner = Path.Combine(hubSafeOrdner, "Erinnerung");
            string userOrdner = Path.Combine(hubSafeOrdner, "User");
            
            string ID = "";

            //  Die Datei des angemeldeten Benutzers wird gelöscht
            if (Directory.Exists(userOrdner))
            {
                // Holt sich alle Dateien im Ordner, die mit *.json enden
                string[] userDateien = Directory.GetFiles(userOrdner, "*.json");
                foreach (string userDatei in userDateien)
                {
                    string Namen = Path.GetFileName(userDatei).Split('.')[0];
                    if (File.Exists(userDatei))
                    {
                        string jsonText = File.ReadAllText(userDatei);
                        JObject json = JObject.Parse(jsonText);
                        string login = json["Login"]?.ToString();
                        if (login?.ToLower() == "true")
                        {
                            // ID has to be captured before the delete, because the reminder files
                            // are matched against it below.
                            ID = Namen;
                            File.Delete(userDatei);

                            Console.WriteLine("Datei erfolgreich gelöscht.");


                        }
                    }
                }
            }
            if (Directory.Exists(erinnerungOrdner))
            {
                while (Sidebar.Items.Count > 1)
                {
                    Sidebar.Items.RemoveAt(1);
                }
                // Holt sich alle Dateien im Ordner, die mit *.json enden
                string[] erinnerungDateien = Directory.GetFiles(erinnerungOrdner, "*.json");
                foreach (string erinnerungDatei in erinnerungDateien)
                {
                    string Namen = Path.GetFileName(erinnerungDatei).Split('.')[0];
                    string[] idTeile = Namen.Split('_');
                    // Uses the same prefix match as LadeDateien.
                    if (idTeile[0].ToLower() == ID.ToLower())
                    {
                        if (File.Exists(erinnerungDatei))
                        {
                            string jsonText = File.ReadAllText(erinnerungDatei);
                            JObject json = JObject.Parse(jsonText);
                            string name = json["Name"]?.ToString();
                            File.Delete(erinnerungDatei);

                            Console.WriteLine("Datei erfolgreich gelöscht.");

                            // The sidebar is reloaded after each reminder file is deleted.
                            SeitenManager.MainSeite?.LadeDateien();
                        }
                    }
                }
            }
            // With the user file gone, Start finds no logged-in user unless another file is
            // flagged, and so opens the login page.
            if (Window.GetWindow(this) is MainWindow mainWindow)
            {
                mainWindow.Start();
            }
        }
    }
}
