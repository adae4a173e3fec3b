using System.IO;
using System.Reflection;
using Xunit;

namespace MimeTro.Tests
{
    [Collection("Sites")]
    public class RulesTests
    {
        const BindingFlags Private = BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.Instance;
        readonly Sites _sites;

        public RulesTests(Sites sites)
        {
            _sites = sites;
        }

        [Theory]
        [InlineData("/srv/up\\Sub\\Deep", true)]
        [InlineData("/srv/up\\", true)]
        [InlineData("/srv/up\\Sub\\..\\..\\etc", false)]
        [InlineData("/srv/upper\\x.txt", false)]
        public void IsInsideFolderKeepsPathsUnderTheUploadFolder(string candidate, bool inside)
        {
            MethodInfo method = typeof(MimeTro.Drop.Default).GetMethod("IsInsideFolder", Private);
            Assert.Equal(inside, method.Invoke(null, new object[] { "/srv/up\\", candidate }));
        }

        [Fact]
        public void FormatFileSizeNamesTheUnit()
        {
            MethodInfo method = typeof(MimeTro.Drop.Default).GetMethod("FormatFileSize", Private);
            var page = new MimeTro.Drop.Default();
            var sizes = new[] { 0L, 1000L, 2048L, 5L << 20, 3L << 30 };
            var texts = System.Array.ConvertAll(sizes, size => (string)method.Invoke(page, new object[] { size }));
            Assert.Equal(new[] { "0 Bytes", "1000 Bytes", "2 KB", "5 MB", "3 GB" }, texts);
        }

        [Fact]
        public void GetFolderForUserFollowsTheUserFolderConfiguration()
        {
            Site site = _sites.Gated;
            File.WriteAllText(Path.Combine(site.Root, "Probe.aspx"), "<%@ Page Language=\"C#\" %>[<%= MimeTro.UsersAndFoldersConfiguration.GetFolderForUser(Request[\"user\"], Request[\"default\"] == \"1\") %>]");
            var folders = new System.Collections.Generic.List<string>();
            foreach (string query in new[] { "user=alice", "user=bob", "user=carol", "user=dave", "user=dave&default=1", "user=bob&default=1" })
                folders.Add(site.Get("Probe.aspx?" + query));
            Assert.Equal(new[] { "[Shared]", "[bob]", "[carol]", "[dave]", "[]", "[]" }, folders);
        }
    }
}
