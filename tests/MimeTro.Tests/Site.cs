/*
 * Starts and removes throwaway copies of the web application. Site copies the source web root into
 * a fresh temp folder and seeds an upload tree. It rewrites web.config's settings and SMTP port,
 * and can write a Global.asax that sets a licence state. It then runs serve.sh on a free loopback
 * port and polls until a page answers. Its helpers fetch pages, post WebForms forms with the
 * page's hidden fields, and edit web.config, waiting for the restart this causes. Sites builds one
 * gated and one refused Site against a shared SMTP debugging server whose output it collects, and
 * SitesCollection makes xUnit share that fixture.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Xunit;

namespace MimeTro.Tests
{
    /// <summary>
    /// The site as the README serves it (MimeTro/serve.sh), from a temporary copy of the web
    /// root on a free loopback port, with an upload folder of its own. Behind the gate, a
    /// test-only Global.asax sets BrivoLix._State at Application_Start.
    /// </summary>
    public class Site : IDisposable
    {
        /// <summary>
        /// Four levels up from the test assembly's folder; serve.sh and the web source are found
        /// relative to it.
        /// </summary>
        public static readonly string Repo = Path.GetFullPath(Path.Combine(Path.GetDirectoryName(typeof(Site).Assembly.Location), "../../../../"));

        public readonly string Root;
        public readonly string Uploads;
        public readonly string Url;
        readonly Process _server;

        public Site(string licenceState, int smtpPort)
        {
            // A GUID-named folder keeps each site's files apart; Dispose deletes it through Root's
            // parent.
            string dir = Path.Combine(Path.GetTempPath(), "mimetro-" + Guid.NewGuid().ToString("N"));
            Root = Path.Combine(dir, "www");
            Uploads = Path.Combine(dir, "uploads");
            Copy(Path.Combine(Repo, "MimeTro/src"), Root);
            // temp holds uploads in progress; Empty and Sub/Deep are the folders the drop tests
            // open.
            Directory.CreateDirectory(Path.Combine(Uploads, "temp"));
            Directory.CreateDirectory(Path.Combine(Uploads, "Empty"));
            Directory.CreateDirectory(Path.Combine(Uploads, "Sub/Deep"));
            File.WriteAllText(Path.Combine(Uploads, "a.txt"), "hello drop site");
            File.WriteAllBytes(Path.Combine(Uploads, "Sub/b.pdf"), new byte[] { 37, 80, 68, 70, 0, 255, 10 });
            File.WriteAllText(Path.Combine(Uploads, "thumbs.db"), "x");
            // User-folder mapping read by GetFolderForUser: one user with a named folder, one with
            // a folder named by a single space, and one with no folder id.
            File.WriteAllText(Path.Combine(Uploads, "UserFolderConfig.xml"),
                "<UsersAndFoldersDataSet>" +
                "<ConfiguredFolders><FolderID>1</FolderID><FolderName>Shared</FolderName></ConfiguredFolders>" +
                "<ConfiguredFolders><FolderID>2</FolderID><FolderName> </FolderName></ConfiguredFolders>" +
                "<ConfiguredUsers><UserName>alice</UserName><FolderID>1</FolderID></ConfiguredUsers>" +
                "<ConfiguredUsers><UserName>bob</UserName><FolderID>2</FolderID></ConfiguredUsers>" +
                "<ConfiguredUsers><UserName>carol</UserName></ConfiguredUsers>" +
                "</UsersAndFoldersDataSet>");
            // _server is still null here, so SetSettings only rewrites the file and does not wait
            // for a restart.
            SetSettings("UploadDirectory", Uploads, "NotificationSMTPServer", "127.0.0.1");
            // Points SMTP at the shared debugging server by inserting a system.net section before
            // the closing tag of the configuration just written.
            File.WriteAllText(Path.Combine(Root, "web.config"), WebConfig.Replace("</configuration>",
                "<system.net><mailSettings><smtp><network port=\"" + smtpPort + "\" /></smtp></mailSettings></system.net></configuration>"));
            // With a state given, the written Global.asax sets BrivoLix._State by reflection to
            // the LicenseState member of that name at application start.
            if (licenceState != null)
            {
                File.WriteAllText(Path.Combine(Root, "Global.asax"),
                    "<%@ Application Language=\"C#\" %>\n<script runat=\"server\">\n" +
                    "void Application_Start(object sender, EventArgs e) {\n" +
                    "    System.Type t = System.Type.GetType(\"MimeTro.BrivoLix, MimeTro\");\n" +
                    "    t.GetField(\"_State\", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static)\n" +
                    "        .SetValue(null, System.Enum.Parse(t.GetNestedType(\"LicenseState\"), \"" + licenceState + "\"));\n" +
                    "}\n</script>\n");
            }

            int port = FreePort();
            Url = "http://127.0.0.1:" + port + "/";

            ProcessStartInfo start = new ProcessStartInfo("bash", "\"" + Path.Combine(Repo, "MimeTro/serve.sh") + "\"");
            start.UseShellExecute = false;
            // The port and web root reach serve.sh through environment variables.
            start.EnvironmentVariables["PORT"] = port.ToString();
            start.EnvironmentVariables["WEBROOT"] = Root;
            _server = Process.Start(start);
            WaitUntilUp();
        }

        /// <summary>
        /// Polls the drop page up to 600 times, 100 ms apart, which is about a minute. Any
        /// WebException, including an error status, counts as not up yet.
        /// </summary>
        void WaitUntilUp()
        {
            for (int i = 0; i < 600; i++)
            {
                try
                {
                    using (WebClient client = new WebClient()) client.DownloadString(Url + "Drop/Default.aspx");
                    return;
                }
                catch (WebException) { System.Threading.Thread.Sleep(100); }
            }
            throw new TimeoutException("the site did not start");
        }

        /// <summary>
        /// Checks the condition up to 100 times, 100 ms apart (about ten seconds), and returns its
        /// final value for the caller to assert on.
        /// </summary>
        public static bool WaitFor(Func<bool> done)
        {
            for (int i = 0; i < 100 && !done(); i++) System.Threading.Thread.Sleep(100);
            return done();
        }

        public static int FreePort()
        {
            // Port 0 lets the OS pick an unused loopback port, read back before the listener
            // stops.
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        /// <summary>Writes a test-only page into the web root and returns what it gives.</summary>
        public string Probe(string code)
        {
            // A fresh name per probe avoids collisions and forces a new compile; the brackets mark
            // where the expression's output starts and ends.
            string name = "Probe" + Guid.NewGuid().ToString("N") + ".aspx";
            File.WriteAllText(Path.Combine(Root, name), "<%@ Page Language=\"C#\" %>[<%= " + code + " %>]");
            return Get(name);
        }

        /// <summary>
        /// Recursive copy of files, then subfolders, into a folder created first.
        /// </summary>
        static void Copy(string from, string to)
        {
            Directory.CreateDirectory(to);
            foreach (string file in Directory.GetFiles(from)) File.Copy(file, Path.Combine(to, Path.GetFileName(file)));
            foreach (string sub in Directory.GetDirectories(from)) Copy(sub, Path.Combine(to, Path.GetFileName(sub)));
        }

        public string WebConfig
        {
            // Read from disk on every access, so it reflects the latest edits.
            get { return File.ReadAllText(Path.Combine(Root, "web.config")); }
        }

        /// <summary>Changes settings in web.config by hand, as an administrator would (names and
        /// values in turn), and waits for the site to restart with them.</summary>
        public void SetSettings(params string[] namesAndValues)
        {
            // Names and values alternate, so the array length must be even. Each name goes into
            // the pattern unescaped and replaces the whole add element for that key, while a key
            // absent from web.config stays absent.
            string config = WebConfig;
            for (int i = 0; i < namesAndValues.Length; i += 2)
                config = Regex.Replace(config, "<add key=\"" + namesAndValues[i] + "\"[^>]*/>", "<add key=\"" + namesAndValues[i] + "\" value=\"" + namesAndValues[i + 1] + "\" />");
            File.WriteAllText(Path.Combine(Root, "web.config"), config);
            if (_server != null)
            {
                // Gives the running server time to notice the changed file before WaitUntilUp
                // polls it.
                System.Threading.Thread.Sleep(2000);
                WaitUntilUp();
            }
        }

        public string Setting(string name)
        {
            // The value attribute is optional: a key without one gives an empty string and a
            // missing key gives null.
            Match m = Regex.Match(WebConfig, "<add key=\"" + name + "\"(?: value=\"([^\"]*)\")? />");
            return m.Success ? m.Groups[1].Value : null;
        }

        public string Get(string path)
        {
            using (WebClient client = new WebClient()) return client.DownloadString(Url + path);
        }

        /// <summary>Posts the page's form back with its hidden fields, as a browser does.</summary>
        public HttpWebResponse Post(string path, string page, IDictionary<string, string> fields)
        {
            // Collects hidden inputs written as name, id, value, HTML-decoded because the markup
            // encodes them; the given fields then override by name. For example, the pair
            // (__EVENTTARGET, Sub$FolderNameLinkButton) is sent as
            // __EVENTTARGET=Sub%24FolderNameLinkButton&. ASCII suffices because EscapeDataString
            // leaves only ASCII. An error status makes GetResponse throw WebException.
            var form = new Dictionary<string, string>();
            foreach (Match m in Regex.Matches(page, "<input type=\"hidden\" name=\"([^\"]+)\" id=\"[^\"]+\" value=\"([^\"]*)\""))
                form[m.Groups[1].Value] = WebUtility.HtmlDecode(m.Groups[2].Value);
            foreach (var field in fields) form[field.Key] = field.Value;
            var body = new StringBuilder();
            foreach (var field in form)
                body.Append(Uri.EscapeDataString(field.Key)).Append('=').Append(Uri.EscapeDataString(field.Value)).Append('&');
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(Url + path);
            request.Method = "POST";
            request.ContentType = "application/x-www-form-urlencoded";
            byte[] bytes = Encoding.ASCII.GetBytes(body.ToString());
            using (Stream s = request.GetRequestStream()) s.Write(bytes, 0, bytes.Length);
            return (HttpWebResponse)request.GetResponse();
        }

        public static string Text(HttpWebResponse response)
        {
            // Disposes the response after reading, so callers pass one they no longer need.
            using (response)
            using (StreamReader reader = new StreamReader(response.GetResponseStream())) return reader.ReadToEnd();
        }

        public void Dispose()
        {
            // SIGTERM through kill, then up to ten seconds for serve.sh to exit before the
            // temporary folder is deleted.
            Process.Start("kill", "-TERM " + _server.Id).WaitForExit();
            _server.WaitForExit(10000);
            Directory.Delete(Path.GetDirectoryName(Root), true);
        }
    }

    /// <summary>Both sites, started once for all the tests, one behind the gate, one refused,
    /// and the SMTP server (Python's smtpd) their notification mails go to.</summary>
    public class Sites : IDisposable
    {
        public Site Gated;
        /// <summary>
        /// Started without a Global.asax of its own; the tests expect it to report a refused
        /// licence.
        /// </summary>
        public Site Refused;
        readonly Process _smtp;
        /// <summary>
        /// Everything the SMTP server prints; locked because output events arrive on another
        /// thread.
        /// </summary>
        readonly StringBuilder _mail = new StringBuilder();

        public Sites()
        {
            int smtpPort = Site.FreePort();
            // -u keeps Python's output unbuffered so lines arrive as mail does; DebuggingServer
            // prints each message it receives.
            ProcessStartInfo start = new ProcessStartInfo("python3", "-u -m smtpd -n -c DebuggingServer 127.0.0.1:" + smtpPort);
            start.UseShellExecute = false;
            start.RedirectStandardOutput = true;
            start.RedirectStandardError = true;
            _smtp = Process.Start(start);
            _smtp.OutputDataReceived += (s, e) => { lock (_mail) _mail.AppendLine(e.Data); };
            _smtp.BeginOutputReadLine();
            // Stderr is drained as well, with its lines discarded.
            _smtp.BeginErrorReadLine();

            // The refused site starts on a worker thread while the gated one starts here; .Result
            // waits and rethrows a failure as AggregateException.
            Task<Site> refused = Task.Run(() => new Site(null, smtpPort));
            Gated = new Site("Enterprise", smtpPort);
            Refused = refused.Result;
        }

        /// <summary>The mails received so far.</summary>
        public string Mail
        {
            get { lock (_mail) return _mail.ToString(); }
        }

        public void Dispose()
        {
            Gated.Dispose();
            Refused.Dispose();
            // Kill throws on a process that has ended, and the SMTP server was once seen to end
            // before this cleanup, after every test had passed.
            if (!_smtp.HasExited) _smtp.Kill();
        }
    }

    /// <summary>
    /// xUnit creates Sites once for this collection, passes it to each member class's constructor,
    /// and runs those classes one after another.
    /// </summary>
    [CollectionDefinition("Sites")]
    public class SitesCollection : ICollectionFixture<Sites>
    {
    }
}
