using System.Configuration;
using System.Web.Configuration;
using System.Web.Hosting;

namespace MimeTro
{
    /// <summary>
    /// The site's settings, kept in web.config's appSettings. Every reader goes through GetValue,
    /// so a value saved is the value read next, in the same request too.
    /// </summary>
    public class ZenbeTro
    {
        public static string GetValue(string name)
        {
            // Read from the file itself: under Mono, ConfigurationManager.AppSettings and the
            // cached web configuration keep the values they first read, after this application
            // saves new ones or web.config is edited by hand.
            ExeConfigurationFileMap file = new ExeConfigurationFileMap();
            file.ExeConfigFilename = HostingEnvironment.MapPath("~/web.config");
            KeyValueConfigurationElement setting = ConfigurationManager.OpenMappedExeConfiguration(file, ConfigurationUserLevel.None).AppSettings.Settings[name];
            return setting == null ? null : setting.Value;
        }

        public static void SetValue(string name, string value)
        {
            Configuration config = WebConfigurationManager.OpenWebConfiguration("~");
            KeyValueConfigurationElement setting = config.AppSettings.Settings[name];
            if (setting == null)
            {
                config.AppSettings.Settings.Add(name, value);
            }
            else
            {
                setting.Value = value;
            }
            config.Save(ConfigurationSaveMode.Modified);
        }
    }
}
