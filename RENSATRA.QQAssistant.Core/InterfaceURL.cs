using RENSATRA.QQAssistant.Core.Service;

namespace RENSATRA.QQAssistant.Core
{
    public static class InterfaceURL
    {
        public const string Reg = "http://validate.vendor-portal.example/reg.asp";

        /// <summary>
        /// The sign-in server, read from the app setting InterfaceServer on every use.
        /// </summary>
        public static string Server
        {
            get { return AppCfgService.GetAppConfigSetting("InterfaceServer", "http://validate.vendor-portal.example").TrimEnd('/'); }
        }
    }
}
