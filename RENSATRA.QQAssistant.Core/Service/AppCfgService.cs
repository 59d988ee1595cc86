using System;
using System.Configuration;

namespace RENSATRA.QQAssistant.Core.Service
{
    /// <summary>
    /// The appSettings of the running program's config file (QQAssistant.exe.config).
    /// </summary>
    public static class AppCfgService
    {
        private static readonly Configuration config = ConfigurationManager.OpenMappedExeConfiguration(
            new ExeConfigurationFileMap { ExeConfigFilename = AppDomain.CurrentDomain.SetupInformation.ConfigurationFile }, ConfigurationUserLevel.None);

        public static string GetAppConfigSetting(string key, string defaultValue)
        {
            KeyValueConfigurationElement setting = config.AppSettings.Settings[key];
            return setting == null ? defaultValue : setting.Value;
        }

        /// <summary>
        /// Changes the value in memory only; SaveAppConfig writes it to the file.
        /// </summary>
        public static void SetAppConfigSetting(string key, string value)
        {
            if (config.AppSettings.Settings[key] == null)
            {
                config.AppSettings.Settings.Add(key, value);
            }
            else
            {
                config.AppSettings.Settings[key].Value = value;
            }
        }

        public static void SaveAppConfig()
        {
            config.Save(ConfigurationSaveMode.Modified);
        }
    }
}
