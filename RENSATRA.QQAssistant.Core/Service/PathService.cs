/*
 * Builds every folder path from the program's base directory: Theme, Plugin, Component and Config
 * sit beside the exe, and each user's folder sits under Config, named by UserName. UserDir stays
 * null until UserName is set, so login must set the name before AppInfo loads per-user configs.
 * CheckAndCreateAllDir then creates the folders, adding the user's folder only when a name is set.
 */
using System;
using System.IO;
using System.Reflection;

namespace RENSATRA.QQAssistant.Core.Service
{
    /// <summary>
    /// The folders beside the exe. The per-user config folder exists only once UserName is set
    /// after login.
    /// </summary>
    public static class PathService
    {
        public static string ExeFile
        {
            get { return Assembly.GetEntryAssembly().Location; }
        }

        public static string ThemeDir
        {
            get { return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Theme"); }
        }

        public static string PluginDir
        {
            get { return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Plugin"); }
        }

        public static string ComponentDir
        {
            get { return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Component"); }
        }

        /// <summary>
        /// Holds the config of UserService, which is read before anyone logs in.
        /// </summary>
        public static string ConfigDir
        {
            get { return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Config"); }
        }

        public static string UserName;

        public static string UserDir
        {
            // A null UserName gives null here, so Path.Combine is never called with a null name.
            get { return UserName == null ? null : Path.Combine(ConfigDir, UserName); }
        }

        public static bool CheckAndCreateAllDir()
        {
            try
            {
                Directory.CreateDirectory(Path.Combine(ThemeDir, "Default"));
                Directory.CreateDirectory(PluginDir);
                Directory.CreateDirectory(ComponentDir);
                Directory.CreateDirectory(ConfigDir);
                // An empty name is skipped too, because UserDir would then be the same folder as
                // ConfigDir.
                if (!string.IsNullOrEmpty(UserName))
                {
                    Directory.CreateDirectory(UserDir);
                }
                return true;
            }
            catch (Exception)
            {
                // Any failure, such as a denied folder, gives false instead of an exception;
                // folders created before the failure remain.
                return false;
            }
        }
    }
}
