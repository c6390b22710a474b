namespace TALTEDEX.Log
{
    using System;
    using System.Net;
    using System.Text;
    using System.Text.RegularExpressions;
    using System.Threading;
    using System.Threading.Tasks;
    using Microsoft.Web.WebView2.Core;
    using TALTEDEX.Interface;

    /// <summary>
    /// Help page of an error: shows the selected error of the log window in its WebView2 pane, or
    /// renders one error definition as HTML for the Parametereditor. The help text holds one
    /// section per language after a DOC_ marker (DOC_E English, DOC_D German); a &lt;PARA n&gt; tag
    /// in it becomes a link that asks the Lab to open parameter n in the Parametereditor.
    /// </summary>
    public class ErrorDescription
    {
        public static readonly log4net.ILog logger =
            log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        Logfenster owner;
        EventHandler LabNotification;
        Device dev;
        Logfenster.DeviceEntryLogmessage.ErrorDefinition definition;

        public ErrorDescription(Logfenster _owner, EventHandler _LabNotification)
        {
            owner = _owner;
            LabNotification = _LabNotification;
            // There is no WebView2 runtime under Mono and the control's first paint ends the
            // application there, so the pane stays hidden (the object is kept).
            if (Type.GetType("Mono.Runtime") != null)
                owner.webView2Control.Visible = false;
            owner.webView2Control.WebMessageReceived += WebView2Control_WebMessageReceived;
        }

        public ErrorDescription(Device _dev, Logfenster.DeviceEntryLogmessage.ErrorDefinition _definition)
        {
            dev = _dev;
            definition = _definition;
        }

        /// <summary>
        /// The page of the definition given to the constructor, in the language asked for.
        /// </summary>
        public string toHTML(string TwoLetterLanguageName)
        {
            var body = new StringBuilder();
            body.Append("<p>" + Section(definition.HelptextArray, TwoLetterLanguageName) + "</p>");
            body.Append(Row("Reaction", definition.ErrorReaction, definition.ErrorReactionHelptext));
            body.Append(Row("Reset reaction", definition.ErrorResetReaction, definition.ErrorResetReactionHelptext));
            return Page("Error " + definition.ErrorID + ": " + WebUtility.HtmlEncode(definition.Description), body.ToString());
        }

        /// <summary>
        /// Shows the help of a selected error, its texts formatted with the error's data.
        /// </summary>
        public void Show(Logfenster.DeviceEntryLogmessage.LogLineError error)
        {
            dev = error.parent.device;
            definition = error._ErrorDefinition;
            var body = new StringBuilder();
            body.Append("<p>" + Section(error.Helptext, Language()) + "</p>");
            body.Append(Row("Source", error.SourceFile + ":" + error.SourceLine, ""));
            body.Append(Row("First", error.TimestampFirst, ""));
            body.Append(Row("Last", error.TimestampLast, ""));
            body.Append(Row("Count", error.Counter.ToString(), ""));
            if (definition != null)
            {
                body.Append(Row("Reaction", definition.ErrorReaction, definition.ErrorReactionHelptext));
                body.Append(Row("Reset reaction", definition.ErrorResetReaction, definition.ErrorResetReactionHelptext));
            }
            Navigate(Page("Error " + error.ErrorID + ": " + WebUtility.HtmlEncode(error.Errortext), body.ToString()));
        }

        public void Clear()
        {
            Navigate("<html><body></body></html>");
        }

        async Task Navigate(string html)
        {
            if (!owner.webView2Control.Visible)
                return;
            await owner.webView2Control.EnsureCoreWebView2Async(null);
            owner.webView2Control.CoreWebView2.NavigateToString(html);
        }

        /// <summary>
        /// Language of the help as the parameter help chooses it: the help setting, "Auto" being
        /// the UI culture.
        /// </summary>
        static string Language()
        {
            switch (OnlineHelp.Language)
            {
                case "Auto":
                    return Thread.CurrentThread.CurrentUICulture.TwoLetterISOLanguageName;
                case "German":
                    return "de";
                default:
                    return "en";
            }
        }

        /// <summary>
        /// The section after the language's DOC_ marker, else the English one, else all text.
        /// </summary>
        string Section(string[] helptext, string TwoLetterLanguageName)
        {
            string header = TwoLetterLanguageName == "de" ? "DOC_D" : "DOC_E";
            string text = string.Join("", helptext);
            for (int i = 1; i + 1 < helptext.Length; i += 2)
            {
                if (helptext[i] == header)
                {
                    text = helptext[i + 1];
                    break;
                }
                if (helptext[i] == "DOC_E")
                    text = helptext[i + 1];
            }
            text = WebUtility.HtmlEncode(text.Trim()).Replace("\n", "<br/>");
            return Regex.Replace(text, @"&lt;PARA\s*(\d+)&gt;", m => "<a href=\"#\" onclick=\"window.chrome.webview.postMessage('P" + m.Groups[1].Value + "')\">Parameter " + m.Groups[1].Value + "</a>");
        }

        static string Row(string name, string value, string help)
        {
            return "<p><b>" + name + ":</b> " + WebUtility.HtmlEncode(value) + (string.IsNullOrEmpty(help) ? "" : "<br/><i>" + WebUtility.HtmlEncode(help) + "</i>") + "</p>";
        }

        static string Page(string header, string body)
        {
            return "<html><head><meta charset=\"utf-8\"/></head><body style=\"font-family:sans-serif;font-size:small\"><h3>" + header + "</h3>" + body + "</body></html>";
        }

        /// <summary>
        /// A click on a parameter link asks the Lab to show that parameter of the error's device.
        /// </summary>
        private void WebView2Control_WebMessageReceived(object sender, CoreWebView2WebMessageReceivedEventArgs e)
        {
            Match m = Regex.Match(e.WebMessageAsJson ?? "", @"P(\d+)");
            if (!m.Success || dev == null || LabNotification == null)
                return;
            LabNotification(this, new LabNotificationEventArgs
            {
                command = LabNotificationEventArgs.commands.OpenParameterEditor,
                ParaID = ushort.Parse(m.Groups[1].Value),
                ParaDevice = dev,
            });
        }
    }
}
