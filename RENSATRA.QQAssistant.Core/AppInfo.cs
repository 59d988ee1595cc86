using RENSATRA.QQAssistant.Core.Service;

namespace RENSATRA.QQAssistant.Core
{
    /// <summary>
    /// Starts and stops the services that need a logged-in user.
    /// </summary>
    public static class AppInfo
    {
        /// <summary>
        /// Runs after login, once PathService knows the user, so the per-user configs are read
        /// from that user's folder.
        /// </summary>
        public static void InitAllService()
        {
            ShareService.LoadConfig(PathService.UserDir);
            FastMenuService.LoadConfig(PathService.UserDir);
            BindingService.LoadConfig(PathService.UserDir);
            ShareService.LoadSound();
            UserService.StartHeartbeat();
        }

        /// <summary>
        /// Without a logged-in user nothing was loaded, so nothing is saved over the files.
        /// </summary>
        public static void UninitAllService()
        {
            UserService.Logout();
            if (PathService.UserName != null)
            {
                SaveAllServiceConfig();
            }
        }

        public static void SaveAllServiceConfig()
        {
            ShareService.SaveConfig(PathService.UserDir);
            FastMenuService.SaveConfig(PathService.UserDir);
            BindingService.SaveConfig(PathService.UserDir);
            UserService.SaveConfig();
        }
    }
}
