/*
 * Exercises the drop directory page through WebForms postbacks. Each click is a POST of the
 * current page with __EVENTTARGET set to a control name, and the listing is read back from the
 * __doPostBack targets in the HTML. Those targets are a folder or file name followed by a control
 * suffix, so a test can name anything, including entries the page never listed, to see what the
 * server opens or serves. Several tests undo the files or settings they change in finally blocks,
 * because the sites and their upload folder are shared across the collection.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Text.RegularExpressions;
using Xunit;

namespace MimeTro.Tests
{
    [Collection("Sites")]
    public class DropSiteTests
    {
        const string Page = "Drop/Default.aspx";
        readonly Sites _sites;

        public DropSiteTests(Sites sites)
        {
            _sites = sites;
        }

        /// <summary>
        /// Text of the HeadingLabel element, HTML-decoded so that backslashes in folder paths
        /// compare as plain characters; it is empty if the label is missing.
        /// </summary>
        static string Heading(string page)
        {
            return WebUtility.HtmlDecode(Regex.Match(page, "id=\"HeadingLabel\">([^<]*)<").Groups[1].Value);
        }

        /// <summary>
        /// Every postback target in document order, taken from __doPostBack calls whose quotes the
        /// page renders as &amp;#39;.
        /// </summary>
        static List<string> Listed(string page)
        {
            var names = new List<string>();
            foreach (Match m in Regex.Matches(page, "__doPostBack\\(&#39;([^&]+)&#39;"))
                names.Add(m.Groups[1].Value);
            return names;
        }

        /// <summary>
        /// Stands in for clicking a link or image button by posting the page with only
        /// __EVENTTARGET added; the caller disposes the response.
        /// </summary>
        static HttpWebResponse Click(Site site, string page, string target)
        {
            return site.Post(Page, page, new Dictionary<string, string> { { "__EVENTTARGET", target } });
        }

        [Fact]
        public void ListsOpensGoesUpAndDownloadsBehindTheGate()
        {
            Site site = _sites.Gated;
            string root = site.Get(Page);
            Assert.Equal("Welcome to Kestrel Transfer Services Drop Directory", Heading(root));
            // Folders come first, then a.txt's name link and download button; temp, thumbs.db and
            // UserFolderConfig.xml exist in the folder but must not be listed.
            Assert.Equal(new[] { "Empty$FolderNameLinkButton", "Sub$FolderNameLinkButton", "a.txt$FileNameLinkButton", "a.txt$DownloadImageButton" }, Listed(root));
            // a.txt holds the 15 characters Site writes into it.
            Assert.Contains("15 Bytes", root);

            string sub = Site.Text(Click(site, root, "Sub$FolderNameLinkButton"));
            // Below the root, the heading shows the path from the upload folder, and an up link
            // leads the listing.
            Assert.Equal("\\Sub", Heading(sub));
            Assert.Equal(new[] { "UpFolderUserControl1$UpLinkButton", "Deep$FolderNameLinkButton", "b.pdf$FileNameLinkButton", "b.pdf$DownloadImageButton" }, Listed(sub));

            string deep = Site.Text(Click(site, sub, "Deep$FolderNameLinkButton"));
            Assert.Equal("\\Sub\\Deep", Heading(deep));
            Assert.Contains("There are no files to display in this folder.", deep);

            // An empty file is added so a zero-length download is checked alongside b.pdf.
            File.WriteAllBytes(Path.Combine(site.Uploads, "Sub/empty.txt"), new byte[0]);
            foreach (string file in new[] { "b.pdf", "empty.txt" })
                using (HttpWebResponse download = Click(site, sub, file + "$DownloadImageButton"))
                using (MemoryStream bytes = new MemoryStream())
                {
                    download.GetResponseStream().CopyTo(bytes);
                    Assert.Contains(download.ContentLength, new[] { -1, bytes.Length }); // no length promised and not sent
                    Assert.Equal(file == "b.pdf" ? "application/pdf" : "text/plain", download.ContentType);
                    Assert.Equal("attachment; filename=" + file, download.Headers["Content-Disposition"]);
                    Assert.Equal(File.ReadAllBytes(Path.Combine(site.Uploads, "Sub", file)), bytes.ToArray());
                }

            string up = Site.Text(Click(site, sub, "UpFolderUserControl1$UpLinkButton"));
            Assert.Equal("Welcome to Kestrel Transfer Services Drop Directory", Heading(up));
        }

        [Fact]
        public void ServesNothingOutsideTheUploadFolderOrHiddenFromTheListing()
        {
            Site site = _sites.Gated;
            string root = site.Get(Page);
            // Neither the parent folder nor the temp folder opens; the page stays on the root
            // heading and listing.
            foreach (string folder in new[] { "..", "temp" })
            {
                string outside = Site.Text(Click(site, root, folder + "$FolderNameLinkButton"));
                Assert.Equal("Welcome to Kestrel Transfer Services Drop Directory", Heading(outside));
                Assert.Contains("a.txt$FileNameLinkButton", outside);
            }

            string locked = Path.Combine(site.Uploads, "locked.txt");
            File.WriteAllText(locked, "x");
            // Clearing every permission bit leaves the file unreadable to a non-root server;
            // finally deletes it so other tests see the usual root.
            Process.Start("chmod", "000 " + locked).WaitForExit();
            try
            {
                Assert.DoesNotContain("locked.txt$FileNameLinkButton", Listed(site.Get(Page)));
                // A path climbing out of the folder, the config file, thumbs.db and the unreadable
                // file must not be served, so each answer is an ordinary HTML page with no
                // attachment header.
                foreach (string file in new[] { "..\\..\\etc\\hostname", "UserFolderConfig.xml", "thumbs.db", "locked.txt" })
                    using (HttpWebResponse response = Click(site, root, file + "$FileNameLinkButton"))
                    {
                        Assert.Null(response.Headers["Content-Disposition"]);
                        Assert.StartsWith("text/html", response.ContentType);
                    }
            }
            finally
            {
                File.Delete(locked);
            }
        }

        [Fact]
        public void DownloadsCarryTheContentTypeOfTheirExtension()
        {
            Site site = _sites.Gated;
            // Deleted in finally so the root listing that other tests assert on exactly stays as
            // Site seeded it.
            File.WriteAllText(Path.Combine(site.Uploads, "c.zip"), "zip");
            File.WriteAllText(Path.Combine(site.Uploads, "d.unknown"), "?");
            try
            {
                string root = site.Get(Page);
                var types = new List<string>();
                foreach (string file in new[] { "a.txt", "c.zip", "d.unknown" })
                    using (HttpWebResponse response = Click(site, root, file + "$FileNameLinkButton"))
                        types.Add(response.ContentType);
                Assert.Equal(new[] { "text/plain", "application/zip", "application/x-unknown" }, types);
            }
            finally
            {
                File.Delete(Path.Combine(site.Uploads, "c.zip"));
                File.Delete(Path.Combine(site.Uploads, "d.unknown"));
            }
        }

        [Fact]
        public void IsNotEnabledWithoutTheLicenceOrTheSetting()
        {
            Assert.Equal("Kestrel Transfer Services Drop site is not enabled.", Heading(_sites.Refused.Get(Page)));

            Site site = _sites.Gated;
            // Changing the setting restarts the gated site, and finally turns it back on for later
            // tests.
            site.SetSettings("EnableDropDirectory", "no");
            try
            {
                Assert.Equal("Kestrel Transfer Services Drop site is not enabled.", Heading(site.Get(Page)));
            }
            finally
            {
                site.SetSettings("EnableDropDirectory", "yes");
            }
        }
    }
}
