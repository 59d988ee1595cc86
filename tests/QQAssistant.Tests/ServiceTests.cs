/*
 * Tests the core services against the real config file, folders, registry and temp files: app
 * settings, per-user folder creation, registry values, multi-pattern file search, and saving and
 * reloading service configs. The tests share static state such as PathService.UserName, so
 * parallel runs are switched off, and tests that set a user name clear it at the end.
 */
using System;
using System.Configuration;
using System.IO;
using System.Linq;
using RENSATRA.QQAssistant.Core;
using RENSATRA.QQAssistant.Core.Service;
using RENSATRA.QQAssistant.Core.Util;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace RENSATRA.QQAssistant.Tests
{
    public class ServiceTests
    {
        [Fact]
        public void DebugModeSetting_IsInTheFileAfterSave()
        {
            // A key that is absent returns the supplied default.
            Assert.Equal("False", AppCfgService.GetAppConfigSetting("NoSuchSetting", "False"));
            AppCfgService.SetAppConfigSetting("IsDebugMode", "True");
            AppCfgService.SaveAppConfig();
            // Reopening the file from disk shows the value was written, not just held in memory.
            Configuration saved = ConfigurationManager.OpenMappedExeConfiguration(
                new ExeConfigurationFileMap { ExeConfigFilename = AppDomain.CurrentDomain.SetupInformation.ConfigurationFile }, ConfigurationUserLevel.None);
            Assert.Equal("True", saved.AppSettings.Settings["IsDebugMode"].Value);
        }

        [Fact]
        public void UserFolder_IsMadeOnlyOnceUserNameIsSet()
        {
            // With no user name, the shared folders are still created and UserDir stays null.
            PathService.UserName = null;
            Assert.True(PathService.CheckAndCreateAllDir());
            Assert.True(Directory.Exists(Path.Combine(PathService.ThemeDir, "Default")));
            Assert.True(Directory.Exists(PathService.PluginDir));
            Assert.Null(PathService.UserDir);
            // Once a name is set, a folder with that name appears under ConfigDir.
            PathService.UserName = "folder-test";
            Assert.True(PathService.CheckAndCreateAllDir());
            Assert.True(Directory.Exists(Path.Combine(PathService.ConfigDir, "folder-test")));
        }

        [Fact]
        public void AutorunEntry_IsWrittenReadBackAndDeleted()
        {
            const string run = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Run";
            ConfigRegistry.RegistryRootKeyNameEnum root = ConfigRegistry.RegistryRootKeyNameEnum.LOCAL_MACHINE;
            // A missing key returns the default instead of failing.
            Assert.Equal("0.0.0.0", ConfigRegistry.GetRegistryValue(root, @"SOFTWARE\NoSuchKey", "DisplayVersion", "0.0.0.0"));
            // The value is a quoted program path followed by an AUTORUN argument.
            ConfigRegistry.SetRegistryValue(root, run, "QQAssistantTest", "\"C:\\Q\\QQAssistant.exe\" AUTORUN");
            Assert.Equal("\"C:\\Q\\QQAssistant.exe\" AUTORUN", ConfigRegistry.GetRegistryValue(root, run, "QQAssistantTest", ""));
            ConfigRegistry.DelRegistryValue(root, run, "QQAssistantTest");
            // After deletion the lookup falls back to its default, which shows the value is gone.
            Assert.Equal("", ConfigRegistry.GetRegistryValue(root, run, "QQAssistantTest", ""));
        }

        [Fact]
        public void ThemeFiles_AreFoundByEachPattern()
        {
            // A new GUID-named folder keeps this test apart from other files in the temp path.
            string dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            Directory.CreateDirectory(dir);
            foreach (string name in new[] { "Tray.ico", "Logo.png", "Note.txt" })
            {
                File.WriteAllText(Path.Combine(dir, name), "");
            }
            // Note.txt matches no pattern and nothing matches *.jpg, so two files are expected.
            // The names are sorted first because the result order is not asserted.
            string[] files = ExDirectory.GetFiles(dir, "*.ico", "*.jpg", "*.png");
            Assert.Equal(new[] { "Logo.png", "Tray.ico" }, Array.ConvertAll(files, Path.GetFileName).OrderBy(n => n));
            Directory.Delete(dir, true);
        }

        [Fact]
        public void ServiceConfigs_SurviveSaveAndLoad_PasswordOnlyWhenSaved()
        {
            // A user name is set so that UserDir exists for the save and the load.
            PathService.UserName = "config-test";
            PathService.CheckAndCreateAllDir();
            ShareService.Config.SoundPath = @"D:\ding.wav";
            FastMenuService.Config.FastMenuIsSend = true;
            BindingService.Config.MountDirection = DirectionEnum.QQLeft;
            // With SavePassword false, the password should not come back after a reload.
            UserService.Config = new UserConfig { UserName = "demo", Password = "secret", SavePassword = false };
            AppInfo.SaveAllServiceConfig();
            // Clearing these three configs makes LoadConfig rebuild them from the saved files.
            ShareService.Config = null;
            FastMenuService.Config = null;
            BindingService.Config = null;

            ShareService.LoadConfig(PathService.UserDir);
            FastMenuService.LoadConfig(PathService.UserDir);
            BindingService.LoadConfig(PathService.UserDir);
            // InitService reloads UserService's own config, replacing the in-memory password.
            UserService.InitService();
            Assert.Equal(@"D:\ding.wav", ShareService.Config.SoundPath);
            Assert.True(FastMenuService.Config.FastMenuIsSend);
            Assert.Equal(DirectionEnum.QQLeft, BindingService.Config.MountDirection);
            Assert.Equal("demo", UserService.Config.UserName);
            Assert.Equal("", UserService.Config.Password);

            // Loading from a user folder that does not exist still gives a config, with an empty
            // SoundPath.
            ShareService.LoadConfig(Path.Combine(PathService.ConfigDir, "no-such-user"));
            Assert.Equal("", ShareService.Config.SoundPath);
            // Reset so later tests start with no user.
            PathService.UserName = null;
        }
    }
}
