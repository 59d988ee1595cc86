using System;
using RENSATRA.QQAssistant.Core.Util;
using RENSATRA.QQAssistant.Core.Util.ThreadTask;

namespace RENSATRA.QQAssistant.Core.Service
{
    public class UserConfig
    {
        public string UserName = "";
        public string Password = "";
        public bool SavePassword = false;
        public bool AutoLogin = false;
    }

    /// <summary>
    /// Logs in against the sign-in server and keeps the session alive with a heartbeat. Every
    /// reply is lines of text; the first line is a status or cause name.
    /// </summary>
    public class UserService : ConfigService<UserConfig>
    {
        public static string LoginUserName { get; private set; }

        public static event LoginOutHandle LoginOut;

        public static event NoAccessHandle NoAccess;

        private static string password;
        private static string session;
        private static HeartbeatTask heartbeat;

        public static void InitService()
        {
            LoadConfig(PathService.ConfigDir);
        }

        /// <summary>
        /// The password is written only when the user chose to save it.
        /// </summary>
        public static void SaveConfig()
        {
            string kept = Config.Password;
            if (!Config.SavePassword)
            {
                Config.Password = "";
            }
            SaveConfig(PathService.ConfigDir);
            Config.Password = kept;
        }

        public static UserLoginStatus Login(string user, string pwd)
        {
            if (string.IsNullOrWhiteSpace(user) && string.IsNullOrWhiteSpace(pwd))
            {
                return UserLoginStatus.NullUserNameOrNullPassword;
            }
            if (string.IsNullOrWhiteSpace(user))
            {
                return UserLoginStatus.NullUserName;
            }
            if (string.IsNullOrWhiteSpace(pwd))
            {
                return UserLoginStatus.EmptyPassword;
            }
            string[] reply;
            try
            {
                reply = Ask("login", "user=" + Uri.EscapeDataString(user) + "&pwd=" + Uri.EscapeDataString(pwd));
            }
            catch (Exception)
            {
                return UserLoginStatus.NetworkError;
            }
            UserLoginStatus status;
            if (!Enum.TryParse(reply[0], out status) || !Enum.IsDefined(typeof(UserLoginStatus), status))
            {
                return UserLoginStatus.NotDefined;
            }
            if (status == UserLoginStatus.OK)
            {
                LoginUserName = user;
                password = pwd;
                session = reply[1];
            }
            return status;
        }

        public static UserLoginStatus Relogin()
        {
            UserLoginStatus status = Login(LoginUserName, password);
            if (status == UserLoginStatus.OK)
            {
                StartHeartbeat();
            }
            return status;
        }

        public static void StartHeartbeat()
        {
            heartbeat = new HeartbeatTask(Heartbeat, 60000);
        }

        /// <summary>
        /// Stops the heartbeat and tells the server that the session ends; a failed request is
        /// ignored, as the program is closing.
        /// </summary>
        public static void Logout()
        {
            if (heartbeat != null)
            {
                heartbeat.Stop();
            }
            if (session == null)
            {
                return;
            }
            try
            {
                Ask("logout", "session=" + Uri.EscapeDataString(session));
            }
            catch (Exception)
            {
            }
            session = null;
        }

        /// <summary>
        /// One beat. Returns false, which ends the heartbeat, after raising LoginOut for a cause
        /// or a failed request; otherwise raises NoAccess for each NoAccess line.
        /// </summary>
        private static bool Heartbeat()
        {
            string[] reply;
            LoginOutCauses cause = LoginOutCauses.SessionClosed;
            try
            {
                reply = Ask("heartbeat", "session=" + Uri.EscapeDataString(session));
            }
            catch (Exception)
            {
                reply = null;
            }
            if (reply == null || Enum.TryParse(reply[0], out cause))
            {
                if (LoginOut != null)
                {
                    LoginOut(cause);
                }
                return false;
            }
            for (int i = 1; i < reply.Length; i++)
            {
                string[] fields = reply[i].Split('\t');
                long kehuQQ;
                if (fields.Length == 5 && fields[0] == "NoAccess" && long.TryParse(fields[2], out kehuQQ) && NoAccess != null)
                {
                    NoAccess(fields[1], kehuQQ, fields[3], fields[4]);
                }
            }
            return true;
        }

        private static string[] Ask(string page, string data)
        {
            return WinHttpRequest.ReadLines(InterfaceURL.Server + "/" + page, data);
        }
    }
}
