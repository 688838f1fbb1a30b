/*
 * Drives the page handler in-process as a test browser, rendering each response into a string that
 * later calls read with regular expressions. Open builds an HttpContext whose request carries the
 * given query, restores the test's configuration, runs UID02110AUI and keeps the HTML. Click
 * rebuilds a request from that HTML: it takes the input and select values, adds the query in the
 * clicked button's formaction and the caller's overrides, then opens again. Value, List and
 * Exceptions read pieces of the last page. The patterns rely on the exact attribute order the page
 * writes.
 */
using System.Collections.Generic;
using System.Configuration;
using System.Reflection;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Web;
using Ixlelin.UserPanel;

namespace Ixlelin.Tests
{
    /// <summary>
    /// Drives UID02110AUI through ProcessRequest as a browser would: it posts the page's inputs
    /// with the query of the button it clicks.
    /// </summary>
    public class Browser
    {
        /// <summary>
        /// This holds the last rendered page; Click, Value, List and Exceptions all read it.
        /// </summary>
        public string Html = "";

        // Outside a host, Mono's web configuration can't find the application's folder: once
        // System.Web has taken over the configuration, the test's own App.config is put back.
        private static readonly FieldInfo ConfigSystem = typeof(ConfigurationManager).GetField("configSystem", BindingFlags.NonPublic | BindingFlags.Static);
        private static readonly object ClientConfig = ConfigSystem.GetValue(null);

        public string Open(string query)
        {
            StringWriter writer = new StringWriter();
            // The fields go in the query string, not a posted body, and the page reads them
            // through Request's indexer.
            HttpContext.Current = new HttpContext(new HttpRequest("", "http://localhost/UID02110A.aspx", query), new HttpResponse(writer));
            ConfigSystem.SetValue(null, ClientConfig);
            new UID02110AUI().ProcessRequest(HttpContext.Current);
            return Html = writer.ToString();
        }

        public string Click(string caption, params string[] sets)
        {
            Dictionary<string, string> fields = new Dictionary<string, string>();
            // Attributes must come in the order type, name, value. A checkbox counts only when
            // "checked" follows its value, and every other input always counts.
            foreach (Match m in Regex.Matches(Html, "<input type=\"(\\w+)\" name=\"([^\"]*)\" value=\"([^\"]*)\"([^>]*)>"))
            {
                if (m.Groups[1].Value != "checkbox" || m.Groups[4].Value.Contains("checked"))
                    fields[HttpUtility.HtmlDecode(m.Groups[2].Value)] = HttpUtility.HtmlDecode(m.Groups[3].Value);
            }
            // Without RegexOptions.Singleline, ".*?" stops at a newline, so a select and its
            // selected option must sit on one line.
            foreach (Match m in Regex.Matches(Html, "<select name=\"([^\"]*)\">.*?value=\"([^\"]*)\" selected"))
                fields[m.Groups[1].Value] = HttpUtility.HtmlDecode(m.Groups[2].Value);
            // The button is found by its exact caption right after formaction. If none matches,
            // action is "", which adds an empty field name to the query.
            string action = HttpUtility.HtmlDecode(Regex.Match(Html, "formaction=\"\\?([^\"]*)\">" + Regex.Escape(caption) + "<").Groups[1].Value);
            foreach (string pair in action.Split('&'))
                fields[pair.Split('=')[0]] = HttpUtility.UrlDecode(pair.Substring(pair.IndexOf('=') + 1));
            foreach (string set in sets)
                fields[set.Split('=')[0]] = set.Substring(set.IndexOf('=') + 1);
            return Open(string.Join("&", fields.Select(f => f.Key + "=" + HttpUtility.UrlEncode(f.Value))));
        }

        public string Value(string name)
        {
            // The name goes into the pattern unescaped, and only the first match counts. The
            // result is "" when nothing matches.
            return HttpUtility.HtmlDecode(Regex.Match(Html, "name=\"" + name + "\" value=\"([^\"]*)\"").Groups[1].Value);
        }

        /// <summary>The region codes of the list; the current one starred.</summary>
        public string List()
        {
            // Each row's code gets a "*" when the row has class "current", for example
            // "R01,R02*,R03".
            return string.Join(",", Regex.Matches(Html, "<tr( class=\"current\")?><td><button[^>]*>Pick</button></td><td>([^<]*)<")
                .Cast<Match>().Select(m => m.Groups[2].Value + (m.Groups[1].Success ? "*" : "")));
        }

        public string Exceptions()
        {
            // Each <li> text is HTML-decoded, and the texts are joined with commas.
            return string.Join(",", Regex.Matches(Html, "<li>([^<]*)</li>").Cast<Match>().Select(m => HttpUtility.HtmlDecode(m.Groups[1].Value)));
        }
    }
}
