/*
 * Tests server helpers in two ways. Private members of MimeTro.Drop.Default are found by
 * reflection and invoked directly, with a null target for IsInsideFolder and a new page instance
 * for FormatFileSize. Code that needs the running site is compiled into the gated site by
 * Site.Probe, which wraps the string result in brackets.
 */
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

        /// <summary>
        /// A nested folder and the folder itself are inside; climbing out with .. and a sibling
        /// whose name merely starts with the folder's name are not.
        /// </summary>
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
            // 5L << 20 is 5 × 1,048,576 and 3L << 30 is 3 × 1,073,741,824, so units step by 1024,
            // and 1000 stays in bytes.
            var sizes = new[] { 0L, 1000L, 2048L, 5L << 20, 3L << 30 };
            var texts = System.Array.ConvertAll(sizes, size => (string)method.Invoke(page, new object[] { size }));
            Assert.Equal(new[] { "0 Bytes", "1000 Bytes", "2 KB", "5 MB", "3 GB" }, texts);
        }

        [Fact]
        public void CheckFileAccessGrantsTheMappedRightsThatTheFileAllows()
        {
            Site site = _sites.Gated;
            // Left open so that each use appends a flag name and the closing parenthesis.
            string check = "(int)MimeTro.PermissionCheck.CheckFileAccess(\"" + Path.Combine(site.Uploads, "a.txt") + "\", MimeTro.FilePermissions.";
            string granted = site.Probe("string.Join(\"|\", " + check + "GENERIC_READ), " + check + "GENERIC_WRITE), " + check + "FILE_GENERIC_WRITE))");
            Assert.Equal("[" + 0x120089 + "|" + 0x120116 + "|" + 0x120116 + "]", granted);
        }

        [Fact]
        public void GetFolderForUserFollowsTheUserFolderConfiguration()
        {
            Site site = _sites.Gated;
            string f = "MimeTro.UsersAndFoldersConfiguration.GetFolderForUser";
            // Against the seeded mapping: a named folder is returned as is. A blank-named folder,
            // no folder id and an unknown user each give the user's own name with false. Both
            // lookups made with true give empty.
            string folders = site.Probe("string.Join(\"|\", " + f + "(\"alice\", false), " + f + "(\"bob\", false), " + f + "(\"carol\", false), "
                + f + "(\"dave\", false), " + f + "(\"dave\", true), " + f + "(\"bob\", true))");
            Assert.Equal("[Shared|bob|carol|dave||]", folders);
        }
    }
}
