/*
 * Starts the demo site for the tests and drives it over HTTP the way a browser would. Site runs
 * start.sh under bash with PORT set and takes the last line the script prints as the base URL. It
 * stops the site again on Dispose, and xUnit builds one Site for the "site" collection. Browser
 * keeps the last page in Html, reads its form fields back out of that text, and posts them through
 * a cookie container, so all requests from one Browser stay in one server session. Grid, CellTags
 * and Error read the loaded page with regular expressions.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Text.RegularExpressions;
using Xunit;

namespace EasyXLSGrid.Tests
{
    /// <summary>The site, started as the README starts it, on a port of its own.</summary>
    public class Site : IDisposable
    {
        /// <summary>
        /// Handed to start.sh in the PORT environment variable by Run, for stopping as well as
        /// starting.
        /// </summary>
        public const string Port = "18080";
        /// <summary>
        /// Computed once, on first use of the class; Run and SessionFolder both rest on it.
        /// </summary>
        public static readonly string Root = FindRoot();
        /// <summary>
        /// The last line of start.sh's output, trimmed; every Browser posts to it and resolves
        /// links against it.
        /// </summary>
        public readonly string Url;

        public Site()
        {
            // Blocks until start.sh exits; a non-zero exit fails the fixture through the assertion
            // in Run.
            Url = Run("start.sh").Trim();
        }

        public void Dispose()
        {
            // Same script and same PORT as at start, so the stop reaches the server this fixture
            // started.
            Run("start.sh stop");
        }

        private static string FindRoot()
        {
            string dir = AppDomain.CurrentDomain.BaseDirectory;
            while (!File.Exists(Path.Combine(dir, "start.sh"))) dir = Path.GetDirectoryName(dir);
            return dir;
        }

        private static string Run(string arguments)
        {
            ProcessStartInfo info = new ProcessStartInfo("bash", arguments)
            {
                WorkingDirectory = Root, UseShellExecute = false, RedirectStandardOutput = true
            };
            info.EnvironmentVariables["PORT"] = Port;
            using (Process process = Process.Start(info))
            {
                // All output is read before WaitForExit; waiting first could stall once the script
                // fills the pipe buffer and blocks on writing.
                string output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                Assert.True(process.ExitCode == 0, "start.sh failed: " + output);
                // Only the last line counts, so the script may print other lines before the URL;
                // for example, two lines of output give back the second.
                string[] lines = output.Trim().Split('\n');
                return lines[lines.Length - 1];
            }
        }

        /// <summary>A folder of the site, as the server names it for a session.</summary>
        public static string SessionFolder(string folder, string session)
        {
            // Gives Root/site/<folder>/<session>, where the tests look for the files the server
            // keeps for one session.
            return Path.Combine(Root, "site", folder, session);
        }
    }

    /// <summary>
    /// Test classes marked [Collection("site")] share one Site, which starts before the first of
    /// them and is disposed after the last; tests in one collection do not run in parallel.
    /// </summary>
    [CollectionDefinition("site")]
    public class SiteCollection : ICollectionFixture<Site>
    {
    }

    /// <summary>Drives the page as a browser does: its form fields, its uploads and its postbacks, with the session cookie.</summary>
    public class Browser
    {
        /// <summary>
        /// One client per Browser, built over _cookies, so the session cookie set by the first
        /// response goes back with every later request.
        /// </summary>
        private readonly HttpClient _client;
        private readonly CookieContainer _cookies = new CookieContainer();
        public readonly string Url;
        /// <summary>
        /// The last page fetched or posted; Fields, Grid, CellTags and Error all read it, and Load
        /// fetches the page first while it is still empty.
        /// </summary>
        public string Html = "";

        public Browser(Site site)
        {
            Url = site.Url;
            _client = new HttpClient(new HttpClientHandler { CookieContainer = _cookies });
        }

        public string Session
        {
            get { return _cookies.GetCookies(new Uri(Url))["ASP.NET_SessionId"].Value; }
        }

        public string Get(string url = null)
        {
            // Also stores the text in Html, so a Get of a print link replaces the page the readers
            // below see.
            return Html = _client.GetStringAsync(url ?? Url).Result;
        }

        /// <summary>The form's fields as the browser would post them.</summary>
        public Dictionary<string, string> Fields()
        {
            Dictionary<string, string> fields = new Dictionary<string, string>();
            // Hidden inputs carry the page state the server needs back on postback, and text
            // inputs carry the user's values; other input types are not collected.
            foreach (Match input in Regex.Matches(Html, "<input[^>]*>"))
            {
                string name = Attribute(input.Value, "name"), type = Attribute(input.Value, "type");
                if (type == "hidden" || type == "text") fields[name] = WebUtility.HtmlDecode(Attribute(input.Value, "value"));
                // An unchecked box stays out, because browsers post nothing for it.
                if (type == "checkbox" && input.Value.Contains("checked")) fields[name] = "on";
            }
            foreach (Match select in Regex.Matches(Html, "<select name=\"([^\"]*)\"[^>]*>(.*?)</select>", RegexOptions.Singleline))
            {
                // Only an option written with selected before value is found; a select without
                // such an option is left out.
                Match selected = Regex.Match(select.Groups[2].Value, "<option selected=\"selected\" value=\"([^\"]*)\"");
                if (selected.Success) fields[select.Groups[1].Value] = selected.Groups[1].Value;
            }
            return fields;
        }

        private static string Attribute(string tag, string name)
        {
            Match match = Regex.Match(tag, name + "=\"([^\"]*)\"");
            // A missing attribute reads as empty, so an input without a type matches no branch in
            // Fields.
            return match.Success ? match.Groups[1].Value : "";
        }

        /// <summary>Fills the form, picks the file and clicks the load link.</summary>
        public string Load(string file, string sheet = "1", string left = "A1", string right = "F60",
            bool showPopulated = false, bool hideGridlines = false)
        {
            if (Html == "") Get();
            Dictionary<string, string> fields = Fields();
            fields["txtSheetNo"] = sheet;
            fields["txtLeftCorner"] = left;
            fields["txtRightCorner"] = right;
            // Both boxes are removed and set again only when asked, so a box checked on the
            // returned page does not carry into this load.
            fields.Remove("cbShowPopulated");
            fields.Remove("cbHideGridlines");
            if (showPopulated) fields["cbShowPopulated"] = "on";
            if (hideGridlines) fields["cbHideGridlines"] = "on";
            return PostBack("lbnSaveURL", fields, file);
        }

        /// <summary>Posts the form back as a control of the page does, with the values changed.</summary>
        public string PostBack(string target, Dictionary<string, string> changes = null, string file = null)
        {
            // The changes are the whole field set, so callers pass a dictionary from Fields with
            // their edits in it.
            Dictionary<string, string> fields = changes ?? Fields();
            // Names the control the server treats as having raised the postback.
            fields["__EVENTTARGET"] = target;
            fields["__EVENTARGUMENT"] = "";
            MultipartFormDataContent content = new MultipartFormDataContent();
            foreach (KeyValuePair<string, string> field in fields)
                content.Add(new StringContent(field.Value), field.Key);
            // The file part is always sent; with no file it is sent empty and with an empty name,
            // as a browser sends an unused file field.
            ByteArrayContent upload = new ByteArrayContent(file == null ? new byte[0] : File.ReadAllBytes(file));
            upload.Headers.ContentType = new System.Net.Http.Headers.MediaTypeHeaderValue("application/octet-stream");
            upload.Headers.ContentDisposition = new System.Net.Http.Headers.ContentDispositionHeaderValue("form-data")
            {
                Name = "\"txtBoxFileUrl\"", FileName = "\"" + (file == null ? "" : Path.GetFileName(file)) + "\""
            };
            content.Add(upload);
            HttpResponseMessage response = _client.PostAsync(Url, content).Result;
            Html = response.Content.ReadAsStringAsync().Result;
            Assert.True(response.IsSuccessStatusCode, Html);
            return Html;
        }

        /// <summary>The texts of the grid's cells, row by row, tags and comment tooltips left out.</summary>
        public List<List<string>> Grid()
        {
            // The tooltip div is cut out before tags are stripped, or the comment text would join
            // the cell's text.
            return Cells("<td[^>]*>(.*?)</td>", cell => WebUtility.HtmlDecode(Regex.Replace(
                Regex.Replace(cell.Groups[1].Value, "<div class='tooltip'.*?</div>", ""), "<[^>]*>", "")).Trim());
        }

        /// <summary>The opening tags of the grid's cells, row by row.</summary>
        public List<List<string>> CellTags()
        {
            return Cells("<td[^>]*>", cell => WebUtility.HtmlDecode(cell.Value));
        }

        private List<List<string>> Cells(string pattern, Func<Match, string> read)
        {
            List<List<string>> rows = new List<List<string>>();
            // When the grid is absent the failed match's Value is empty, so the result is an empty
            // list.
            Match table = Regex.Match(Html, "<table[^>]*id=\"grvEasyXLSGrid\".*?</table>", RegexOptions.Singleline);
            foreach (Match row in Regex.Matches(table.Value, "<tr[^>]*>(.*?)</tr>", RegexOptions.Singleline))
            {
                // Header rows hold th cells and are skipped, so index 0 is the first data row.
                if (row.Value.Contains("<th")) continue;
                List<string> cells = new List<string>();
                foreach (Match cell in Regex.Matches(row.Groups[1].Value, pattern, RegexOptions.Singleline))
                    cells.Add(read(cell));
                rows.Add(cells);
            }
            return rows;
        }

        public string Error()
        {
            Match label = Regex.Match(Html, "<span id=\"lblErrorURL\"[^>]*>(.*?)</span>", RegexOptions.Singleline);
            return label.Success ? WebUtility.HtmlDecode(label.Groups[1].Value) : "";
        }
    }
}
