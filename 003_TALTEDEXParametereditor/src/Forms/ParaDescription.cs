/*
 * Builds an HTML help page for a single device parameter and shows it in an embedded browser. Show
 * or ShowDialog stores the parameter; SetDescription picks a language, and ShowDescription fills a
 * help template with the text for that language, the value ranges and the access rights. Each
 * <PARAn> reference in the description becomes a live link. The referenced parameters are added to
 * the transfer list and their value-change events push new values into the page. The form is its
 * own ObjectForScripting, so page links call ShowParameter and ShowDescription through
 * window.external. cleanUp reverses every subscription before a new page is built, on Escape and
 * on close.
 */
using System;
using System.IO;
using System.Net;
using System.Collections.Generic;
using System.Text;
using System.Threading;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using System.Security.Permissions;
using System.Windows.Forms;

using TALTEDEX.Interface;

namespace TALTEDEX.Parametereditor.Forms
{
    [ComVisible(true)]
    [PermissionSet(SecurityAction.Demand, Name = "FullTrust")]
    public partial class ParaDescription : Form
    {
        /// <summary>
        /// Device of the shown parameter; set in ShowDescription and used to look up referenced IDs
        /// in ProsessParameters, ShowParameter and cleanUp.
        /// </summary>
        Device dev;
        TALTEDEXParaInterface ParaInterface;
        Parametereditor ParaEditor;
        /// <summary>
        /// IDs linked on the current page, with repeats kept, so cleanUp can undo each subscription
        /// and transfer-list entry once per add; null when nothing is registered.
        /// </summary>
        List<UInt16> Parameters;

        public ParaDescription(TALTEDEXParaInterface _ParaInterface, Parametereditor _ParaEditor)
        {
            ParaInterface = _ParaInterface;
            ParaEditor = _ParaEditor;
            InitializeComponent();
            // Lets page script call the public methods here through window.external; this needs
            // the ComVisible attribute on the class.
            webBrowser.ObjectForScripting = this;
        }



        Parameter p;
        public DialogResult ShowDialog(Parameter _p)
        {
            p = _p;
            Text = "Description: " + _p.Name + " on " + _p.Device.Description;

            SetDescription();
            return ShowDialog();
        }

        public void Show(Parameter _p)
        {
            p = _p;
            Text = "Description: " + _p.Name + " on " + _p.Device.Description;

            SetDescription();
            // The form is reused: if it is already visible it only gains focus after its content
            // is rebuilt.
            if (Visible)
                Focus();
            else
                Show();
        }

        /// <summary>
        /// Returns "read", "write", "read/write" or "non" for one role. For example, with only
        /// USER_READ set and the USER pair passed, the result is "read".
        /// </summary>
        string AccesRestrictionsStrDe(Parameter p, Parameter.AccesRestrictions read, Parameter.AccesRestrictions write)
        {
            string str = "";
            if ((p.AccessModes & read) != 0)
                str += "read";
            if ((p.AccessModes & write) != 0)
            {
                if (str != "")
                    str += "/";
                str += "write";
            }
            if (str == "")
                str = "non";

            return str;
        }



        /// <summary>
        /// Called from page links built in ProsessParameters; opens the parameter group for the ID
        /// on the current device.
        /// </summary>
        public void ShowParameter(UInt16 ParameterID)
        {
            ParaEditor.OpenParameterGroup(dev, ParameterID);
        }

        /// <summary>
        /// Replaces each &lt;PARAn&gt; tag in place, ignoring case. The search restarts from the
        /// start after each replacement. The loop ends because neither replacement contains such a
        /// tag.
        /// </summary>
        private void ProsessParameters(ref string Description)
        {
            Parameters = new List<UInt16>();
            UInt16 ID;

            Regex r = new Regex("<PARA(\\d+)\\>", RegexOptions.IgnoreCase);
            Match m = r.Match(Description);
            while (m.Success)
            {
                System.Text.RegularExpressions.Group g = m.Groups[0];
                // An ID above 65535 makes Convert.ToUInt16 throw.
                ID = Convert.ToUInt16(m.Groups[1].Value);
                if (dev.Parameters.ContainsKey(ID))
                {
                    Parameter p = dev.Parameters[ID];
                    Parameters.Add(ID);
                    StringBuilder newString = new StringBuilder(Description);
                    newString.Remove(g.Index, g.Length);
                    // The link calls ShowParameter. The span's id is the parameter ID, which the
                    // page's UpdateValue script can later target. Name and value are HTML-encoded.
                    newString.Insert(g.Index,
                        "<a href=\"#\" onclick=\"window.external.ShowParameter(" + ID.ToString() + ")\" title=\"Parameter ID: " + ID.ToString() + "\">" + WebUtility.HtmlEncode(p.Name) + "</a> <em>(<span id=" + ID.ToString() + ">" + WebUtility.HtmlEncode(Convert.ToString(p.Value(0, 0))) + "</span>)</em>");
                    Description = newString.ToString();

                    // A parameter referenced twice is added and subscribed twice; cleanUp removes
                    // it the same number of times.
                    ParaInterface.TransferListAddParameter(p);
                    p.ParameterValueChanged += new EventHandler(P_ParameterValueChanged);

                }
                else
                {
                    StringBuilder newString = new StringBuilder(Description);
                    newString.Remove(g.Index, g.Length);
                    // An unknown ID is shown as a red notice and is not registered, so cleanUp
                    // never looks it up.
                    newString.Insert(g.Index,
                        "<span style=\"color:red;\"><b>ParamterID P" + ID.ToString() + " is missing</b></span>");
                    Description = newString.ToString();
                }
                m = r.Match(Description);
            }

        }

        private void SetDescription()
        {
            // lang
            string lang;
            // "Auto" takes the UI culture's two-letter code, such as "fr"; ShowDescription then
            // falls back to English for any code other than "de".
            switch (OnlineHelp.Language)
            {
                case "Auto":
                    lang = Thread.CurrentThread.CurrentUICulture.TwoLetterISOLanguageName;
                    break;
                case "German":
                    lang = "de";
                    break;
                case "English":
                default:
                    lang = "en";
                    break;
            }
            ShowDescription(lang);
        }

        public void ShowDescription(string TwoLetterLanguageName)
        {
            // Must run before dev is reassigned, because cleanUp looks up the old IDs in the
            // previous device.
            cleanUp();
            dev = p.Device;

            // lang
            string lang;
            switch (TwoLetterLanguageName)
            {
                case "de":
                    lang = "DOC_D";
                    break;
                case "en":
                default:
                    lang = "DOC_E";
                    TwoLetterLanguageName = "en";
                    break;
            }
            String ParaDesc = "";
            Regex r = new Regex(@"(DOC_\S+)");
            // Split keeps the captured markers. "DOC_E Hi DOC_D Hallo" gives ["", "DOC_E", " Hi ",
            // "DOC_D", " Hallo"]. For DOC_D the English text is taken first as a fallback and is
            // then replaced by " Hallo", where the loop breaks.
            string[] strElements = r.Split(p.Description);
            for (int i = 0; i < strElements.Length; i++)
                if (strElements[i] == lang)
                { ParaDesc = strElements[i + 1]; break; }
                else if (strElements[i] == "DOC_E")
                { ParaDesc = strElements[i + 1]; }

            ProsessParameters(ref ParaDesc);

            // Dokument mit Replacements laden
            string HtmlStr = File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "help", TwoLetterLanguageName, "Parameter.html"));

            // Turns relative CSS url( references into absolute paths under the help folder, since
            // the page is written into a blank document rather than loaded from disk.
            HtmlStr = HtmlStr.Replace("url(", "url(" + AppDomain.CurrentDomain.BaseDirectory.Replace(@"\", @"/") + @"help/" + TwoLetterLanguageName + @"/");


            // Header, Description
            HtmlStr = HtmlStr.Replace("{Header}", WebUtility.HtmlEncode(p.Name));
            // Not encoded, because ParaDesc already contains the generated link markup.
            HtmlStr = HtmlStr.Replace("{Description}", ParaDesc);

            //Language Change
            string remLang = "";
            if (TwoLetterLanguageName != "en" && p.Description.Contains("DOC_E"))
                remLang = @"<a href=""#"" onclick=""window.external.ShowDescription('en')"">English</a> ";
            if (TwoLetterLanguageName != "de" && p.Description.Contains("DOC_D"))
                remLang = @"<a href=""#"" onclick=""window.external.ShowDescription('de')"">Deutsch</a> ";
            HtmlStr = HtmlStr.Replace("{Language}", remLang);

            //Substitutional Texts
            if (p.HasSubstitutionalTexts)
            {
                string text = "";
                foreach (Wertersatztext wt in p.AllSubstitutionalTexts)
                {
                    text += WebUtility.HtmlEncode(Convert.ToString(wt.DeviceText)) + " = " + WebUtility.HtmlEncode(Convert.ToString(wt.ErsatzText)) + "<br/>";
                }
                HtmlStr = HtmlStr.Replace("{SubstitutionalTexts}", text);
            }
            else
            {
                // With no substitution texts, the marked block and everything between its comment
                // markers is removed.
                HtmlStr = Regex.Replace(HtmlStr, "<!-- SubstitutionalTexts { -->(?:.|\\n)*<!-- SubstitutionalTexts } -->", "");
            }

            //Substitutional Groups
            if (p.HasSubstitutionalGroups)
            {
                string text = "";
                foreach (WETGruppe g in p.AllSubstitutionalGroups)
                {
                    text += WebUtility.HtmlEncode(Convert.ToString(g.bits)) + " = " + WebUtility.HtmlEncode(Convert.ToString(g.Name)) + "<br/>";
                }
                HtmlStr = HtmlStr.Replace("{SubstitutionalGroups}", text);
            }
            else
            {
                HtmlStr = Regex.Replace(HtmlStr, "<!-- SubstitutionalGroups { -->(?:.|\\n)*<!-- SubstitutionalGroups } -->", "");
            }


            // Zugriffsrechte
            HtmlStr = HtmlStr.Replace("{SubIDCount}", p.SubIDCount.ToString());
            HtmlStr = HtmlStr.Replace("{Datatype}", p.DataTypeString());
            // Minimum, maximum and default are shown only if at least one role may read the
            // parameter; otherwise the Values block is removed.
            if ((p.AccessModes & (Parameter.AccesRestrictions.VIEWER_READ | Parameter.AccesRestrictions.USER_READ | Parameter.AccesRestrictions.PROFESSIONAL_READ | Parameter.AccesRestrictions.DEVELOPER_READ)) != 0)
            {
                HtmlStr = HtmlStr.Replace("{Minimum}", WebUtility.HtmlEncode(p.MinValueStr.ToString()));
                HtmlStr = HtmlStr.Replace("{Maximum}", WebUtility.HtmlEncode(p.MaxValueStr.ToString()));
                HtmlStr = HtmlStr.Replace("{Default}", WebUtility.HtmlEncode(Convert.ToString(p.DefaultValueStr)));
            }
            else
                HtmlStr = Regex.Replace(HtmlStr, "<!-- Values { -->(?:.|\\n)*<!-- Values } -->", "");

            HtmlStr = HtmlStr.Replace("{AccesViewer}", AccesRestrictionsStrDe(p, Parameter.AccesRestrictions.VIEWER_READ, Parameter.AccesRestrictions.VIEWER_WRITE));
            HtmlStr = HtmlStr.Replace("{AccesUser}", AccesRestrictionsStrDe(p, Parameter.AccesRestrictions.USER_READ, Parameter.AccesRestrictions.USER_WRITE));
            HtmlStr = HtmlStr.Replace("{AccesProfessional}", AccesRestrictionsStrDe(p, Parameter.AccesRestrictions.PROFESSIONAL_READ, Parameter.AccesRestrictions.PROFESSIONAL_WRITE));
            HtmlStr = HtmlStr.Replace("{AccesDeveloper}", AccesRestrictionsStrDe(p, Parameter.AccesRestrictions.DEVELOPER_READ, Parameter.AccesRestrictions.DEVELOPER_WRITE));
            // Each flag block stays in the page only when its flag is set.
            if (!p.FlagIsNoFileRead)
                HtmlStr = Regex.Replace(HtmlStr, "<!-- ParameterFlagNoFileOverwrite { -->(?:.|\\n)*<!-- ParameterFlagNoFileOverwrite } -->", "");
            if (!p.FlagSpecialWriteEnableNeccessary)
                HtmlStr = Regex.Replace(HtmlStr, "<!-- ParameterFlagSpecialWriteEnableNeccessary { -->(?:.|\\n)*<!-- ParameterFlagSpecialWriteEnableNeccessary } -->", "");

            if (webBrowser.Document == null)
            {
                webBrowser.Navigate("about: blank");
                webBrowser.Document.OpenNew(false);
            }
            // This first write exists only to get Body.InnerText, the rendered text without the
            // help link, which goes into the mail body below.
            webBrowser.Document.Write(HtmlStr);

            string HelpToImprove = Uri.EscapeDataString("Hello\r\n" +
                "I have a suggestion to improve the Parameter Description of '" + p.Name + "':\r\n\r\n" +
                webBrowser.Document.Body.InnerText +
                "\r\n\r\nDevice: " + dev.Name + "\r\n" +
                "Revision " + dev.Version + "\r\n" +
                "Parameter ID: P" + p.ParameterID.ToString() + "\r\n");
            // The mailto link is added to the template text; the page is then written again from
            // scratch so the browser shows the final version.
            HtmlStr = HtmlStr.Replace("<!-- HelpToImprove -->",
                " <a href=\"mailto:support@device-vendor.example?subject=Improvement%20of%20Parameter%20" +
                "P" + p.ParameterID.ToString() + "%20in%20" +
                Uri.EscapeDataString(Convert.ToString(dev.Name)) + "%20" + Uri.EscapeDataString(Convert.ToString(dev.Version)) + "&amp;body=" + HelpToImprove + "\">Help to Improve</a>");

            webBrowser.Navigate("about: blank");
            webBrowser.Document.OpenNew(false);
            webBrowser.Document.Write(HtmlStr);
            webBrowser.Refresh();
        }

        /// <summary>
        /// Invoke runs the script call on the form's thread whichever thread raises the event.
        /// UpdateValue receives the ID and the value at (0, 0).
        /// </summary>
        void P_ParameterValueChanged(object sender, EventArgs e)
        {
            Parameter p = (Parameter)sender;
            this.Invoke(new Action(() =>
                {
                    webBrowser.Document.InvokeScript("UpdateValue", new Object[] { p.ParameterID, p.Value(0, 0) });
                }));
        }

        private void ParaDescription_Load(object sender, EventArgs e)
        {
            // A zero width means no stored size, so Upgrade is tried once to bring earlier stored
            // settings forward.
            if (TALTEDEX.Parametereditor.Properties.Settings.Default.ParaDescriptionSize.Width == 0)
            {
                TALTEDEX.Parametereditor.Properties.Settings.Default.Upgrade();
            }
            // If there is still no stored size, the designer's size and manual start position
            // stay.
            if (TALTEDEX.Parametereditor.Properties.Settings.Default.ParaDescriptionSize.Width == 0 || TALTEDEX.Parametereditor.Properties.Settings.Default.ParaDescriptionSize.Height == 0)
            {
                return;
            }

            WindowState = TALTEDEX.Parametereditor.Properties.Settings.Default.ParaDescriptionState;
            // A stored minimized state is opened as Normal so the window is not hidden when it
            // appears.
            if (WindowState == FormWindowState.Minimized) WindowState = FormWindowState.Normal;
            Location = TALTEDEX.Parametereditor.Properties.Settings.Default.ParaDescriptionLocation;
            Size = TALTEDEX.Parametereditor.Properties.Settings.Default.ParaDescriptionSize;
        }

        /// <summary>
        /// Runs only when the form really closes; hiding with Escape does not save the bounds.
        /// </summary>
        private void ParaDescription_FormClosing(object sender, FormClosingEventArgs e)
        {
            cleanUp();
            TALTEDEX.Parametereditor.Properties.Settings.Default.ParaDescriptionState = WindowState;

            if (WindowState == FormWindowState.Normal)
            {
                TALTEDEX.Parametereditor.Properties.Settings.Default.ParaDescriptionLocation = this.Location;
                TALTEDEX.Parametereditor.Properties.Settings.Default.ParaDescriptionSize = this.Size;
            }
            else
            {
                // When maximized or minimized, RestoreBounds holds the normal-state bounds, so
                // those are saved instead of the current ones.
                TALTEDEX.Parametereditor.Properties.Settings.Default.ParaDescriptionLocation = this.RestoreBounds.Location;
                TALTEDEX.Parametereditor.Properties.Settings.Default.ParaDescriptionSize = this.RestoreBounds.Size;
            }
            TALTEDEX.Parametereditor.Properties.Settings.Default.Save();
        }

        void cleanUp()
        {
            // Setting Parameters to null at the end makes repeated calls do nothing.
            if (Parameters == null) return;

            foreach (UInt16 ID in Parameters)
            {
                Parameter p = dev.Parameters[ID];
                // A new delegate for the same method and target compares equal, so this removes
                // the handler added in ProsessParameters.
                p.ParameterValueChanged -= new EventHandler(P_ParameterValueChanged);
                ParaInterface.TransferListRemoveParameter(p);
            }
            Parameters = null;
        }

        /// <summary>
        /// Hides instead of closing, so the instance and its browser are kept for the next Show.
        /// </summary>
        private void ParaDescription_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Escape)
            {
                cleanUp();
                this.Hide();
            }
        }

        /// <summary>
        /// The browser usually has focus and its keys may not reach the form's KeyDown, so Escape
        /// is handled here as well.
        /// </summary>
        private void webBrowser_PreviewKeyDown(object sender, PreviewKeyDownEventArgs e)
        {
            if (e.KeyCode == Keys.Escape)
            {
                cleanUp();
                this.Hide();
            }
        }
    }
}
