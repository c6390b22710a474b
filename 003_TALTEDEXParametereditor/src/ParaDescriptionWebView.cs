/*
 * Shows help for a device parameter or error in the parameter editor's WebView2 control, and
 * mirrors console output into a ListView. ParaDescription builds each help page from the
 * parameter's description text and an HTML template under the help folder, turning <PARA n> and
 * <ERROR n> tags into links that post short messages back to the host.
 * WebView2Control_WebMessageReceived dispatches those messages to open a parameter group, look up
 * an error definition on the device, or switch the page language. Linked parameters are added to
 * the transfer list and watched, so value changes are pushed into the open page. The Parameters
 * list and dev field are state shared by these steps, and cleanUp releases the linked parameters
 * before each new page is built.
 */
using TALTEDEX.Interface;
using TALTEDEX.Log;
using Microsoft.Web.WebView2.Core;
using System;
using WeifenLuo.WinFormsUI.Docking;
using System.Windows.Forms;
using System.IO;
using ZedGraph;
using System.Collections.Generic;
using System.Drawing;
using System.Resources;
using System.Runtime.InteropServices;
using System.Security.Permissions;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Threading;
using System.Security.Cryptography;
using static TALTEDEX.Interface.Parameter;
using TALTEDEX.Interface.FirmwareUpdate;
using System.Linq;
using System.Xml.Linq;
using System.Xml.XPath;

namespace TALTEDEX.Parametereditor
{
    /// <summary>
    /// Bundles a parameter and one of its sub IDs with a ZedGraph point list and the color to draw
    /// it in; the constructor only stores the four values as given.
    /// </summary>
    public class ParameterPointPairList
    {
        public TALTEDEX.Interface.Parameter Parameter;
        public ZedGraph.PointPairList PointPairList;
        public ushort SubID;
        public Color Color;

        public ParameterPointPairList(Parameter p, ushort sub, PointPairList l, Color col)
        {
            Parameter = p;
            PointPairList = l;
            SubID = sub;
            Color = col;
        }
    }

    /// <summary>
    /// Wraps a sample rate so that ToString adds the unit, e.g. 5 becomes "5 s".
    /// </summary>
    class SampleRateItem
    {
        public int SampleRate;
        public override string ToString()
        {
            return SampleRate + " s";
        }
        public SampleRateItem(int SampleRate)
        {
            this.SampleRate = SampleRate;
        }
    }

    /// <summary>
    /// ListViewTextWriter is an implementation of TextWriter that sends its output to a Winforms ListView.
    /// </summary>
    public class ListViewTextWriter : System.IO.TextWriter
    {
        private class StringEventArgs : EventArgs
        {
            public string value;

            public StringEventArgs(string value)
            {
                this.value = value;
            }
        }

        /// <summary>
        /// Target list; each WriteLine adds one item here, always on the thread that owns the list.
        /// </summary>
        private ListView View;
        private delegate void InvokeEventDelegate(object sender, EventArgs args);
        private delegate void InvokeWriteLineDelegate(object sender, EventArgs args);

        /// <summary>
        /// Initializes a new instance of the ListViewTextWriter class for the specified ListView.
        /// </summary>
        public ListViewTextWriter(ListView View, bool standard = true)
        {
            this.View = View;
            // With standard left true, Console.Out and Console.Error both point at this writer, so
            // Console.WriteLine calls in the process end up as list items.
            if (standard)
            {
                System.Console.SetOut(this);
                System.Console.SetError(this);
            }
        }

        /// <summary>
        /// Writes the specified string value to ListView.
        /// </summary>
        public override void WriteLine(string value)
        {
            InvokeEventDelegate AddText = new InvokeEventDelegate(InvokedWriteLine);
            // Invoke rather than BeginInvoke, so a caller on another thread waits until its line
            // has been added to the list.
            if (View.InvokeRequired)
            {
                View.Invoke(AddText, new object[] { this, new StringEventArgs(value) });
            }
            else
            {
                InvokedWriteLine(this, new StringEventArgs(value));
            }
        }

        private void InvokedWriteLine(object sender, EventArgs args)
        {
            string value = (args as StringEventArgs).value;
            // The item text is the current short time, and the message goes into the first
            // subitem, so the message appears in the list's second column.
            ListViewItem Line = new ListViewItem();
            Line.Text = DateTime.Now.ToShortTimeString();
            ListViewItem.ListViewSubItem LineText = new ListViewItem.ListViewSubItem();
            LineText.Text = value;
            Line.SubItems.Add(LineText);

            View.Items.Add(Line);
            // The tab is brought to the front only when the list sits directly on a TabPage; a
            // list nested deeper adds its line without switching tabs.
            if (View.Parent != null && typeof(TabPage) == View.Parent.GetType())
            {
                TabPage tp = (TabPage)View.Parent;
                if (tp != null)
                {
                    TabControl tc = (TabControl)tp.Parent;

                    //to force update, Visible is insufficient
                    tc.Enabled = false;
                    tc.SelectedTab = tp;
                    tc.Enabled = true;
                }
            }
        }

        public override System.Text.Encoding Encoding
        {
            get { throw new NotImplementedException(); }
        }
    }
    [ComVisible(true)]
    [PermissionSetAttribute(SecurityAction.Demand, Name = "FullTrust")]
    public class ParaDescription
    {
        /// <summary>
        /// Device of the parameter last shown, set by ShowDescription. Link handling, ShowError and
        /// cleanUp all use it, so ShowError needs a page to have been shown first.
        /// </summary>
        Device dev;
        TALTEDEXParaInterface ParaInterface;
        Parametereditor ParaEditor;
        /// <summary>
        /// IDs linked into the current page, one entry per resolved &lt;PARA&gt; tag, so a repeated
        /// ID appears twice and is also subscribed twice; null while nothing is subscribed.
        /// </summary>
        List<ushort> Parameters;
        Parameter p;

        /// <summary>
        /// Lets showErrorHelp queue itself onto the WebView2 control's thread through BeginInvoke.
        /// </summary>
        private delegate void showErrorHelpDelegate(object sender, EventArgs e);

        public ParaDescription(TALTEDEXParaInterface _ParaInterface, Parametereditor _ParaEditor)
        {
            ParaInterface = _ParaInterface;
            ParaEditor = _ParaEditor;
            // Subscribed once, for the object's lifetime; every message posted by any page this
            // class loads arrives in WebView2Control_WebMessageReceived.
            ParaEditor.webView2Control.WebMessageReceived += WebView2Control_WebMessageReceived;
        }

        public void Show(Parameter _p)
        {
            if (ParaEditor.webView2Control == null) return;
            p = _p;
            // Same forced tab update as in ListViewTextWriter. SetDescription only starts the
            // asynchronous page build, so the tab control is enabled again before the new page has
            // loaded.
            ParaEditor.tabControlMain.Enabled = false;
            ParaEditor.tabControlMain.SelectedTab = ParaEditor.tabPageHelp;
            SetDescription();
            ParaEditor.tabControlMain.Enabled = true;
        }

        private void WebView2Control_WebMessageReceived(object sender, CoreWebView2WebMessageReceivedEventArgs e)
        {
            string webMessageAsJson = e.WebMessageAsJson;
            if (string.IsNullOrEmpty(webMessageAsJson)) return;

            // Greedy .* makes the last letter P, E or L that is followed by digits count. E.g.
            // postMessage('P12') arrives as the JSON string "P12" in quotes, giving group 1 = "P"
            // and group 2 = "12".
            Regex rx = new Regex(@".*([PEL])(\d+).*");
            Match mt = rx.Match(webMessageAsJson);
            if (!mt.Success) return;

            if(mt.Groups[1].Value == "P")
            {
                // Parameter links carry P<ID>; dev is the device whose page produced the link.
                ParaEditor.OpenParameterGroup(dev, ushort.Parse(mt.Groups[2].Value));
            }
            if (mt.Groups[1].Value == "E")
            {
                ShowError(ushort.Parse(mt.Groups[2].Value));
            }
            if (mt.Groups[1].Value == "L")
            {
                // L1 and L2 come from the language links ShowDescription writes into the page; any
                // other number is ignored.
                switch (mt.Groups[2].Value)
                {
                    case "1":
                        ShowDescription("en").ContinueWith(ReportNotShown, TaskContinuationOptions.OnlyOnFaulted);
                        break;
                    case "2":
                        ShowDescription("de").ContinueWith(ReportNotShown, TaskContinuationOptions.OnlyOnFaulted);
                        break;
                }

            }

        }

        /// <summary>
        /// Gives "read", "write", "read/write" or "non", depending on which of the two given access
        /// bits are set in the parameter's AccessModes.
        /// </summary>
        private string AccesRestrictionsStrDe(Parameter p, Parameter.AccesRestrictions read, Parameter.AccesRestrictions write)
        {
            string str = "";

            if ((p.AccessModes & read) != 0)
            {
                str += "read";
            }
            if ((p.AccessModes & write) != 0)
            {
                if (str != "") str += "/";
                str += "write";
            }
            if (str == "")
            {
                str = "non";
            }
            return (str);
        }
               
        /// <summary>
        /// Error help takes a device round trip: the error ID is written to parameter 341, the
        /// value read back is a device address, and the error definition is then fetched from that
        /// address asynchronously. The page is shown later, from ErrorDescriptionsReadCompleted.
        /// </summary>
        public void ShowError(ushort ErrorID)
        {
            if (!dev.ParameterExists(341))
            {
                MessageBox.Show("Device is not compatible. Please update firmware.");
                return;
            }
            dev.Parameters[341].WriteToDevice((UInt32)ErrorID, 0);
            UInt32 address = dev.Parameters[341].ReadFromDevice<UInt32>(0);
            // A read-back address of zero is treated as "no definition for this ID" and ends the
            // lookup.
            if (address == 0)
            {
                MessageBox.Show("Error not found on device");
                return;
            }
            // Reads exactly one ErrorDefinition record at the returned address; the transfer list
            // raises ReadCompleted once the bytes have arrived.
            MemoryArea errDefMem = new MemoryArea(address, (uint)Logfenster.DeviceEntryLogmessage.ErrorDefinition.SizeErrorDefinition, dev);
            errDefMem.ReadCompleted += ErrorDescriptionsReadCompleted;
            ParaInterface.TransferListAddMemoryAreaOnce(errDefMem);
        }

        public void ErrorDescriptionsReadCompleted(object sender, EventArgs e)
        {
            // Exact type comparison, so a sender of a type derived from MemoryArea is ignored.
            if (typeof(MemoryArea) != sender.GetType()) return;
            MemoryArea ErrorDefMA = (MemoryArea)sender;

            Logfenster.DeviceEntryLogmessage devEntry = new Logfenster.DeviceEntryLogmessage(dev, ParaInterface);
            Logfenster.DeviceEntryLogmessage.ErrorDefinition errdef = new Logfenster.DeviceEntryLogmessage.ErrorDefinition(ErrorDefMA.Data, 0, devEntry);
            // The definition may still need more data; showErrorHelp is then deferred to its
            // ErrorIsCompleted event and is not called here.
            if (!errdef.IsComplete)
            {
                errdef.ErrorIsCompleted += showErrorHelp;
                return;
            }
            showErrorHelp(errdef, null);
        }

        void showErrorHelp(object sender, EventArgs e)
        {           
                      
            ParaEditor.Nav.Add(null);
            if (ParaEditor.webView2Control.InvokeRequired)
            {
                // The call here on the wrong thread adds a null entry to Nav; its repeat on the UI
                // thread adds none, because Nav.Add leaves a repeat of the current entry out.
                ParaEditor.webView2Control.BeginInvoke(new showErrorHelpDelegate(showErrorHelp), sender, e);
                return;
            }
            // "Auto" passes the UI culture's code unchanged, e.g. "fr", to toHTML.
            // ShowDescription, by contrast, maps any code other than "de" to the English page.
            string language;
            switch (OnlineHelp.Language)
            {
                case "Auto":
                    language = Thread.CurrentThread.CurrentUICulture.TwoLetterISOLanguageName;
                    break;
                case "German":
                    language = "de";
                    break;
                case "English":
                default:
                    language = "en";
                    break;
            }
            // Releases the parameters linked by the previous parameter page, since the error page
            // shows no live values.
            cleanUp();
            string html = ((Logfenster.DeviceEntryLogmessage.ErrorDefinition)sender).toHTML(language);
            // Printf-style placeholders left in the error text are shown as "??". E.g. "%d",
            // "%5.2f" and "%1$s" each become "??".
            html = Regex.Replace(html, @"%(?:\d+\$)?[+-]?(?:[ 0]|'.{1})?-?\d*(?:\.\d+)?[bcdeEufFgGosxX]", "??");
            ParaEditor.webView2Control.CoreWebView2.NavigateToString(html);

        }

        /// <summary>
        /// Replaces every &lt;PARA n&gt; tag, case-insensitive, in the description with a clickable
        /// link plus the parameter's current value. It records each linked ID in Parameters and
        /// subscribes to its value changes; cleanUp later undoes both.
        /// </summary>
        void ProcessParameters(ref string Description)
        {
            Parameters = new List<ushort>();
            const string pattern = @"<PARA([^>]*)>";
            ushort ID;
            Regex tagExp = new Regex(pattern, RegexOptions.IgnoreCase);
            Match m = tagExp.Match(Description);
            // Each replacement changes the string and shifts indexes, so the search restarts from
            // the beginning after every tag. Replaced text contains no <PARA tag of its own.
            while (m.Success)
            {
                System.Text.RegularExpressions.Group g = m.Groups[0];
                try
                {
                    // Text between "<PARA" and ">" must be a number from 0 to 65535; anything
                    // else, such as an unresolved define name, is replaced by a red note quoting
                    // that text and the exception message.
                    ID = Convert.ToUInt16(m.Groups[1].Value);
                }
                catch (Exception e)
                {
                    StringBuilder markedDescription = new StringBuilder(Description);
                    markedDescription.Remove(g.Index, g.Length);
                    markedDescription.Insert(g.Index, "<span style=\"color:red;\"><b>\"" + m.Groups[1].Value + "\" " + e.Message + " Parameter ID define not included or Parameter ID not defined?</b></span>");
                    Description = markedDescription.ToString();
                    m = tagExp.Match(Description);
                    continue;
                }
                if (dev.Parameters.ContainsKey(ID))
                {
                    Parameter linkedParameter = dev.Parameters[ID];
                    Parameters.Add(ID);
                    StringBuilder newDescription = new StringBuilder(Description);
                    newDescription.Remove(g.Index, g.Length);
                    // E.g. <PARA12> becomes a link posting 'P12', followed by the value in a span
                    // with id 12. P_ParameterValueChanged later passes that same ID to the page's
                    // UpdateValue script.
                    newDescription.Insert(g.Index, "<a href=\"#\" onclick=\"window.chrome.webview.postMessage('P" + ID.ToString() + "')\" title=\"Parameter ID: " + ID.ToString() + "\">Parameter " + System.Net.WebUtility.HtmlEncode(linkedParameter.Name) + "</a> <em>(<span id=" + ID.ToString() + ">" + System.Net.WebUtility.HtmlEncode(Convert.ToString(linkedParameter.Value())) + "</span>)</em>");
                    Description = newDescription.ToString();
                    // Putting the parameter on the transfer list keeps its value read from the
                    // device, which raises ParameterValueChanged for the live update.
                    ParaInterface.TransferListAddParameter(linkedParameter);
                    linkedParameter.ParameterValueChanged += P_ParameterValueChanged;
                }
                else
                {
                    StringBuilder newDescription = new StringBuilder(Description);
                    newDescription.Remove(g.Index, g.Length);
                    // The ID is numeric but the device has no such parameter; a red note names it
                    // as P<ID>.
                    newDescription.Insert(g.Index, "<span style=\"color:red;\"><b>ParamterID P" + ID.ToString() + " is missing</b></span>");
                    Description = newDescription.ToString();
                }
                m = tagExp.Match(Description);
            }
        }

        /// <summary>
        /// Same replace-and-rescan loop as ProcessParameters, for &lt;ERROR n&gt; tags, but no
        /// device lookup happens. E.g. &lt;ERROR7&gt; becomes a link text "Error (7)" that posts
        /// 'E7', which leads to ShowError(7).
        /// </summary>
        void ProcessError(ref string Description)
        {
            ushort ID;
            const string pattern = @"<ERROR([^>]*)>";
            Regex tagExp = new Regex(pattern, RegexOptions.IgnoreCase);
            Match m = tagExp.Match(Description);
            while (m.Success)
            {
                System.Text.RegularExpressions.Group g = m.Groups[0];
                try
                {
                    ID = Convert.ToUInt16(m.Groups[1].Value);
                }
                catch (Exception e)
                {
                    StringBuilder markedDescription = new StringBuilder(Description);
                    markedDescription.Remove(g.Index, g.Length);
                    markedDescription.Insert(g.Index, "<span style=\"color:red;\"><b>\"" + m.Groups[1].Value + "\" " + e.Message + " Error ID define not included or Error ID not defined?</b></span>");
                    Description = markedDescription.ToString();
                    m = tagExp.Match(Description);
                    continue;
                }
                StringBuilder newDescription = new StringBuilder(Description);
                newDescription.Remove(g.Index, g.Length);
                newDescription.Insert(g.Index, "<a href=\"#\" onclick=\"window.chrome.webview.postMessage('E" + ID.ToString() + "')\" title=\"Error ID: " + ID.ToString() + "\">Error (" + ID.ToString() + ")</a>");
                Description = newDescription.ToString();
                m = tagExp.Match(Description);
            }
        }

        void SetDescription()
        {
            string language;
            // Maps the help-language setting to a two-letter code; any unknown setting falls back
            // to "en".
            switch (OnlineHelp.Language)
            {
                case "Auto":
                    language = Thread.CurrentThread.CurrentUICulture.TwoLetterISOLanguageName;
                    break;
                case "German":
                    language = "de";
                    break;
                case "English":
                default:
                    language = "en";
                    break;
            }
            ShowDescription(language).ContinueWith(ReportNotShown, TaskContinuationOptions.OnlyOnFaulted);
        }

        // A description that can't be shown is told in the Events list instead of being lost with its task.
        static readonly Action<Task> ReportNotShown = t => Console.WriteLine("Parameter description not shown: " + t.Exception.InnerException.Message);

      /// <summary>
      /// Builds the parameter page and navigates to it. Errors, for example a missing template
      /// file, end up in the returned task and are reported by ReportNotShown.
      /// </summary>
      async Task ShowDescription(string TwoLetterLanguageName)
        {
            
            // cleanUp must run before dev is replaced, because it looks up the previously linked
            // IDs on the device they came from.
            cleanUp();

            dev = p.Device;
            // For an unknown parameter nothing new is shown; the old page stays visible, but its
            // live value updates have already been released.
            if (!dev.ParameterExists(p.ParameterID)) return;          

            string Header, Description;

            switch (TwoLetterLanguageName)
            {
                case "de":
                    Header = "DOC_D";                    
                    break;
                case "en":
                default:
                    Header = "DOC_E";
                    // Help pages exist in English and German only; any other language gets the
                    // English page.
                    TwoLetterLanguageName = "en";
                    break;
            }
            Description = "";
            Regex reg = new Regex(@"(DOC_\S+)");
            // The split keeps the DOC_ markers as separate tokens. E.g. "x DOC_E eng DOC_D ger"
            // gives ["x ", "DOC_E", " eng ", "DOC_D", " ger"]; with Header DOC_D the loop ends on
            // " ger".
            string[] tokens = reg.Split(p.Description);
            for (int i = 0; i < tokens.Length; i++)
            {
                if (tokens[i] == Header)
                {
                    Description = tokens[i + 1];
                    break;
                }
                // Keeps the English text as a fallback when the requested header is missing; an
                // empty description results if there is no DOC_E either.
                if (tokens[i] == "DOC_E") Description = tokens[i + 1];
            }

            ProcessParameters(ref Description);
            // Error tags are handled after parameter tags; the links inserted for parameters
            // contain no <ERROR text.
            ProcessError(ref Description);
            
            // The template is read from help/<language>/Parameter.html under the application base
            // directory.
            string htmlCode = File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "help", TwoLetterLanguageName, "Parameter.html"));
            // Makes relative CSS url( references absolute file paths with forward slashes, because
            // a page loaded by NavigateToString has no base location of its own.
            htmlCode = htmlCode.Replace("url(", "url(" + AppDomain.CurrentDomain.BaseDirectory.Replace(@"\", "/") + @"help/" + TwoLetterLanguageName + "/");
            htmlCode = htmlCode.Replace("{Header}", System.Net.WebUtility.HtmlEncode(p.Name));
            // The name is HTML-encoded, but the description goes in as raw HTML, so the markup and
            // links added above stay active.
            htmlCode = htmlCode.Replace("{Description}", Description);
            string Language = "";
            if (TwoLetterLanguageName != "en" && p.Description.Contains("DOC_E"))
            {
                Language = "<a href=\"#\" onclick=\"window.chrome.webview.postMessage('L1')\">English</a> ";
            }
            if (TwoLetterLanguageName != "de" && p.Description.Contains("DOC_D"))
            {
                // At most one language link appears: a German page offers English, an English page
                // offers Deutsch, and only if the description holds the other language's block.
                Language = "<a href=\"#\" onclick=\"window.chrome.webview.postMessage('L2')\">Deutsch</a> ";
            }
            htmlCode = htmlCode.Replace("{Language}", Language);
            htmlCode = htmlCode.Replace("{ParaID}", p.ParameterID.ToString());
            if (p.HasSubstitutionalTexts)
            {
                string s = "";
                foreach (Wertersatztext wer in p.AllSubstitutionalTexts)
                {
                    s += System.Net.WebUtility.HtmlEncode(Convert.ToString(wer.DeviceText)) + " = " + System.Net.WebUtility.HtmlEncode(Convert.ToString(wer.ErsatzText)) + "<br/>";
                }
                htmlCode = htmlCode.Replace("{SubstitutionalTexts}", s);
            }
            else
            {
                // The greedy match removes everything from the first start marker to the last end
                // marker when the parameter has no substitution texts.
                htmlCode = Regex.Replace(htmlCode, @"<!-- SubstitutionalTexts { -->(?:.|\n)*<!-- SubstitutionalTexts } -->", "");
            }
            if (p.HasSubstitutionalGroups)
            {
                string s = "";
                foreach (WETGruppe substGroup in p.AllSubstitutionalGroups)
                {
                    s += System.Net.WebUtility.HtmlEncode(Convert.ToString(substGroup.bits)) + " = " + System.Net.WebUtility.HtmlEncode(Convert.ToString(substGroup.Name)) + "<br/>";
                }
                htmlCode = htmlCode.Replace("{SubstitutionalGroups}", s);
            }
            else
            {
                htmlCode = Regex.Replace(htmlCode, @"<!-- SubstitutionalGroups { -->(?:.|\n)*<!-- SubstitutionalGroups } -->", "");
            }
            htmlCode = htmlCode.Replace("{SubIDCount}", p.SubIDCount.ToString());
            htmlCode = htmlCode.Replace("{Datatype}", p.DataTypeString());
            // Minimum, maximum and default are filled in only when AccessModes shares a bit with
            // 0xAA; otherwise the whole Values block is cut from the template.
            if (((int)p.AccessModes & 0xAA) != 0)
            {
                htmlCode = htmlCode.Replace("{Minimum}", System.Net.WebUtility.HtmlEncode(p.MinValueStr.ToString()));
                htmlCode = htmlCode.Replace("{Maximum}", System.Net.WebUtility.HtmlEncode(p.MaxValueStr.ToString()));
                htmlCode = htmlCode.Replace("{Default}", System.Net.WebUtility.HtmlEncode(p.DefaultValueStr));
            }
            else
            {
                htmlCode = Regex.Replace(htmlCode,@"<!-- Values { -->(?:.|\n)*<!-- Values } -->", "");
            }
            htmlCode = htmlCode.Replace("{AccesViewer}", AccesRestrictionsStrDe(p, AccesRestrictions.VIEWER_READ, AccesRestrictions.VIEWER_WRITE));
            htmlCode = htmlCode.Replace("{AccesUser}", AccesRestrictionsStrDe(p, AccesRestrictions.USER_READ, AccesRestrictions.USER_WRITE));
            htmlCode = htmlCode.Replace("{AccesProfessional}", AccesRestrictionsStrDe(p, AccesRestrictions.PROFESSIONAL_READ, AccesRestrictions.PROFESSIONAL_WRITE));
            htmlCode = htmlCode.Replace("{AccesDeveloper}", AccesRestrictionsStrDe(p, AccesRestrictions.DEVELOPER_READ, AccesRestrictions.DEVELOPER_WRITE));
            // The two flag notes are kept only when their flag is set on the parameter; otherwise
            // their marked blocks are removed.
            if (!p.FlagIsNoFileRead)
            {
                htmlCode = Regex.Replace(htmlCode, @"<!-- ParameterFlagNoFileOverwrite { -->(?:.|\n)*<!-- ParameterFlagNoFileOverwrite } -->", "");
            }
            if (!p.FlagSpecialWriteEnableNeccessary)
            {
                htmlCode = Regex.Replace(htmlCode, @"<!-- ParameterFlagSpecialWriteEnableNeccessary { -->(?:.|\n)*<!-- ParameterFlagSpecialWriteEnableNeccessary } -->", "");
            }

            // The mail body is percent-encoded, so line breaks travel as %0D%0A and the parameter
            // name cannot break the link.
            string mailinglink = Uri.EscapeDataString("Hello\r\nI have a suggestion to improve the Parameter Description of '" + p.Name + "':\r\n\r\nDevice: " + dev.Name + "\r\nRevision " + dev.Version + "\r\nParameter ID: P" + p.ParameterID.ToString());

            // "&amp;" inside the HTML attribute becomes a plain & in the mailto URL, separating
            // the subject from the body.
            htmlCode = htmlCode.Replace("<!-- HelpToImprove -->", " <a href=\"mailto:feedback@devicemaker.example?subject=Improvement%20of%20Parameter%20P" + p.ParameterID.ToString() + "%20in%20" + Uri.EscapeDataString(Convert.ToString(dev.Name)) + "%20" + Uri.EscapeDataString(Convert.ToString(dev.Version)) + "&amp;body=" + mailinglink + "\">Help to Improve</a>");

            // The help tab stays disabled from before the first navigation until the timer below
            // enables it again, about one second after the navigation call.
            ParaEditor.tabPageHelp.Enabled = false;
            // Creates the CoreWebView2 on first use and only waits on later calls, so CoreWebView2
            // is not null for NavigateToString.
            await ParaEditor.webView2Control.EnsureCoreWebView2Async(null);
            ParaEditor.webView2Control.CoreWebView2.NavigateToString(htmlCode);
            System.Threading.Timer timer = null;
            // One-shot timer (period -1) on a thread-pool thread, hence the BeginInvoke back to
            // the tab page's thread. It disposes itself after its single run.
            timer = new System.Threading.Timer((obj) =>
            {
                ParaEditor.tabPageHelp.BeginInvoke((Action)(() =>
                {
                    ParaEditor.tabPageHelp.Enabled = true;
                }));
                timer.Dispose();
            }, null, 1000, -1);
        }

        /// <summary>
        /// Called for each linked parameter whose value changes, from whichever thread raised the
        /// event; the script call is marshalled onto the WebView2 control's thread.
        /// </summary>
        void P_ParameterValueChanged(object sender, EventArgs e)
        {
            Parameter p = (Parameter)sender;
            try
            {
                ParaEditor.webView2Control.BeginInvoke((Action)(() =>
                {
                    // The value is escaped with EscapeJs because it is placed inside a JavaScript
                    // string literal.
                    ParaEditor.webView2Control.ExecuteScriptAsync("UpdateValue(\"" + p.ParameterID.ToString() + "\",\"" + EscapeJs(p.Value().ToString()) + "\")");
                }));
            }
            catch { }

        }

        private static string EscapeJs(string s)
        {
            StringBuilder sb = new StringBuilder();
            foreach (char c in s ?? "")
            {
                if (char.IsLetterOrDigit(c) || c == ' ' || c == '.' || c == ',' || c == '-' || c == '_')
                    sb.Append(c);
                else
                    sb.Append("\\u").Append(((int)c).ToString("x4"));
            }
            return sb.ToString();
        }

        void cleanUp()
        {
            // Nothing is subscribed until ProcessParameters has run once. The list is dropped
            // here, so a second call does not release the same parameters again.
            if (Parameters == null) return;
            foreach (ushort pID in Parameters)
            {
                // Each ID is looked up on dev, which still refers to the device that supplied the
                // IDs, because both callers run this before showing something new.
                Parameter linkedParameter = dev.Parameters[pID];
                linkedParameter.ParameterValueChanged -= P_ParameterValueChanged;
                ParaInterface.TransferListRemoveParameter(linkedParameter);
            }
            Parameters = null;
        }
        ~ParaDescription()
        {
            cleanUp();
        }
    }
}
