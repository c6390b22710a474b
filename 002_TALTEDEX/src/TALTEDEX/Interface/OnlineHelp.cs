using System.IO;
using System.Diagnostics;
using System.Threading;
using System.Globalization;
using System.Linq;
using System.Collections.Generic;

namespace TALTEDEX.Interface
{
    /// <summary>
    /// Resolves help documents under a per-language subfolder of a help directory, and maps the
    /// stored HelpLanguage setting to and from English culture names for display.
    /// </summary>
    public static class OnlineHelp
    {
        /// <summary>
        /// Öffnet ein Dokument im Hilfeverzeichnis. Die Sprache wird von den Einstellungen vorgegeben bzw. von der Systemsprache
        /// </summary>
        /// <param name="Document">Das Dokument</param>
        public static void OpenDocument(string Document)
        {
            OpenDocument("help", Document);
        }
        /// <summary>
        /// Öffnet ein Dokument im Hilfeverzeichnis. Die Sprache wird von den Einstellungen vorgegeben bzw. von der Systemsprache
        /// </summary>
        /// <param name="path">Der Pfad zum Hilfeverzeichnis</param>
        /// <param name="Document">Das Dokument</param>
        public static void OpenDocument(string path, string Document)
        {
            // The setting holds either "Auto" or a two-letter ISO code; "Auto" follows the UI
            // culture of the calling thread, so "de-DE" gives "de".
            string language;
            if (Properties.Settings.Default.HelpLanguage == "Auto")
            {
                language = Thread.CurrentThread.CurrentUICulture.TwoLetterISOLanguageName;
            }
            else
            {
                language = Properties.Settings.Default.HelpLanguage;
            }
            // A relative path resolves against the program's folder, not the current working
            // directory, which a file dialog may have changed, e.g. "<program>\help\de\manual.pdf".
            string document = Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, path, language, Document);
            // A missing document for the chosen language is ignored silently; nothing falls back
            // to another language.
            if (File.Exists(document))
                Process.Start(document);
        }

        /// <summary>
        /// Gibt alle verfügbaren Sprachen für die Hilfedateien zurück
        /// </summary>
        public static string[] AvailabeLanguages
        {
            get
            {
                // "Auto" is always the first entry, even when the help folder is missing or has no
                // subfolders.
                List<string> languages = new List<string>();
                languages.Add("Auto");
                DirectoryInfo directoryInfo = new DirectoryInfo(Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, "help"));
                if (directoryInfo.Exists)
                {
                    DirectoryInfo[] directoryInfos = directoryInfo.GetDirectories("*", System.IO.SearchOption.TopDirectoryOnly);
                    foreach (DirectoryInfo info in directoryInfos)
                    {
                        try
                        {
                            // Only subfolders whose names are valid culture names are listed;
                            // unknown names throw and are skipped.
                            CultureInfo culture = CultureInfo.GetCultureInfo(info.Name);
                            languages.Add(culture.EnglishName);
                        }
                        catch { }

                    }
                }
                return languages.ToArray();
            }
        }

        /// <summary>
        /// Zeichenfolge welche das Zielsprachverzeichnis angiebt
        /// </summary>
        public static string Language
        {
            get
            {
                if (Properties.Settings.Default.HelpLanguage == "Auto")
                    return "Auto";

                // The English name returned here must match an entry of AvailabeLanguages for the
                // setter to map it back.
                return CultureInfo.GetCultureInfo(Properties.Settings.Default.HelpLanguage).EnglishName;
            }
            set
            {
                if (value == "Auto")
                {

                    Properties.Settings.Default.HelpLanguage = value;
                }
                else
                {

                    // Several cultures can share one English name; the first match is taken, and
                    // only its two-letter code is stored, so "English (United States)" is saved as
                    // "en".
                    ILookup<string, CultureInfo> cultureNamesLookup = CultureInfo.GetCultures(CultureTypes.AllCultures).ToLookup(x => x.EnglishName);
                    // A name with no matching culture makes FirstOrDefault return null and this
                    // line throws.
                    Properties.Settings.Default.HelpLanguage = cultureNamesLookup[value].FirstOrDefault().TwoLetterISOLanguageName;
                }
                Properties.Settings.Default.Save();




            }
        }
    }
}
