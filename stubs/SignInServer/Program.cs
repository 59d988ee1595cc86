// Stand-in for the vendor's sign-in server, so the program can log in on this machine. It
// listens on http://127.0.0.1:<port>/ and answers what QQAssistant.Core sends:
//   POST /login      user, pwd   "OK\n<session>", or UserOrPassError, AccountExpress, Lock
//   POST /heartbeat  session     "OK" and the user's NoAccess lines, or SessionClosed,
//                                SecurityChanged, AccountExpress
//   POST /logout     session     "OK"
//   GET  /CheckUpdate.php        the contents of update.txt
// Any other path answers empty; every reply carries the Date header. Files, in the folder given
// after the port:
//   accounts.txt  user<TAB>password<TAB>last day (yyyy-MM-dd), read at every request
//   notices.txt   user<TAB>kehuNick<TAB>kehuQQ<TAB>kefuName<TAB>kefuNum, each line sent once
//   update.txt    the newest version, then its download address
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Web;

namespace RENSATRA.QQAssistant.Stubs
{
    static class SignInServer
    {
        class Session
        {
            public string User, Password;
            public DateTime LastSeen;
        }

        /// <summary>
        /// A session that sent nothing for this long is no longer alive, and its user may log in
        /// again elsewhere.
        /// </summary>
        const int AliveSeconds = 120;

        static readonly Dictionary<string, Session> sessions = new Dictionary<string, Session>();
        static string dir;

        static void Main(string[] args)
        {
            dir = args.Length > 1 ? args[1] : ".";
            HttpListener listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:" + args[0] + "/");
            listener.Start();
            Console.WriteLine("Sign-in server stand-in on http://127.0.0.1:" + args[0] + "/");
            while (true)
            {
                HttpListenerContext context = listener.GetContext();
                NameValueCollection form = HttpUtility.ParseQueryString(new StreamReader(context.Request.InputStream).ReadToEnd());
                byte[] body = Encoding.UTF8.GetBytes(Answer(context.Request.Url.AbsolutePath, form));
                context.Response.OutputStream.Write(body, 0, body.Length);
                context.Response.Close();
            }
        }

        static string Answer(string path, NameValueCollection form)
        {
            switch (path)
            {
                case "/login":
                    return Login(form["user"], form["pwd"]);
                case "/heartbeat":
                    return Heartbeat(form["session"] ?? "");
                case "/logout":
                    sessions.Remove(form["session"] ?? "");
                    return "OK";
                case "/CheckUpdate.php":
                    return File.ReadAllText(Path.Combine(dir, "update.txt"));
                default:
                    return "";
            }
        }

        static string[] Account(string user)
        {
            return File.ReadAllLines(Path.Combine(dir, "accounts.txt")).Select(line => line.Split('\t'))
                .FirstOrDefault(account => account.Length == 3 && account[0] == user);
        }

        static bool Expired(string[] account)
        {
            return DateTime.Parse(account[2]) < DateTime.Today;
        }

        static string Login(string user, string pwd)
        {
            string[] account = Account(user);
            if (account == null || account[1] != pwd)
            {
                return "UserOrPassError";
            }
            if (Expired(account))
            {
                return "AccountExpress";
            }
            List<string> old = sessions.Where(s => s.Value.User == user).Select(s => s.Key).ToList();
            if (old.Any(id => (DateTime.Now - sessions[id].LastSeen).TotalSeconds < AliveSeconds))
            {
                return "Lock";
            }
            old.ForEach(id => sessions.Remove(id));
            string session = Guid.NewGuid().ToString("N");
            sessions[session] = new Session { User = user, Password = pwd, LastSeen = DateTime.Now };
            return "OK\n" + session;
        }

        static string Heartbeat(string id)
        {
            Session session;
            if (!sessions.TryGetValue(id, out session))
            {
                return "SessionClosed";
            }
            string[] account = Account(session.User);
            string cause = account == null || account[1] != session.Password ? "SecurityChanged" : Expired(account) ? "AccountExpress" : null;
            if (cause != null)
            {
                sessions.Remove(id);
                return cause;
            }
            session.LastSeen = DateTime.Now;
            string file = Path.Combine(dir, "notices.txt");
            string[] lines = File.Exists(file) ? File.ReadAllLines(file) : new string[0];
            string prefix = session.User + "\t";
            File.WriteAllLines(file, lines.Where(line => !line.StartsWith(prefix)));
            return "OK" + string.Concat(lines.Where(line => line.StartsWith(prefix)).Select(line => "\nNoAccess\t" + line.Substring(prefix.Length)));
        }
    }
}
