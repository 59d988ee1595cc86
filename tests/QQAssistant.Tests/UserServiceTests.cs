/*
 * Tests UserService login, heartbeat and logout, and the network time lookup, against a
 * LocalServer whose callback acts as the remote host. A successful reply is OK followed by a
 * session id on the next line. The session from /login goes on the later /heartbeat and /logout
 * requests. Heartbeat answers come back as LoginOut or NoAccess events raised off the test thread.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using RENSATRA.QQAssistant.Core;
using RENSATRA.QQAssistant.Core.Service;
using RENSATRA.QQAssistant.Core.Util;
using Xunit;

namespace RENSATRA.QQAssistant.Tests
{
    public class UserServiceTests
    {
        [Theory]
        [InlineData("", " ", UserLoginStatus.NullUserNameOrNullPassword)]
        [InlineData(" ", "pw", UserLoginStatus.NullUserName)]
        [InlineData("demo", "", UserLoginStatus.EmptyPassword)]
        public void Login_BlankFields_AreRefusedWithoutAsking(string user, string pwd, UserLoginStatus expected)
        {
            // Counts requests, so the test can show that blank input is refused before anything is
            // sent.
            int asked = 0;
            using (new LocalServer((path, body) => { asked++; return "OK\nS1"; }))
            {
                Assert.Equal(expected, UserService.Login(user, pwd));
            }
            Assert.Equal(0, asked);
        }

        [Theory]
        [InlineData("UserOrPassError", UserLoginStatus.UserOrPassError)]
        [InlineData("Nonsense", UserLoginStatus.NotDefined)]
        public void Login_ServerReply_GivesItsStatus(string reply, UserLoginStatus expected)
        {
            using (new LocalServer((path, body) => reply))
            {
                Assert.Equal(expected, UserService.Login("demo", "pw"));
            }
        }

        [Fact]
        public void Login_FailedRequest_IsNetworkError()
        {
            // Disposing at once leaves InterfaceServer pointing at a port where nothing is
            // listening.
            new LocalServer((path, body) => "OK\nS1").Dispose();
            Assert.Equal(UserLoginStatus.NetworkError, UserService.Login("demo", "pw"));
        }

        [Theory]
        [InlineData("SecurityChanged", LoginOutCauses.SecurityChanged)]
        [InlineData(null, LoginOutCauses.SessionClosed)]
        public void Heartbeat_CauseOrFailedRequest_RaisesLoginOut(string reply, LoginOutCauses expected)
        {
            LoginOutCauses? cause = null;
            ManualResetEventSlim raised = new ManualResetEventSlim();
            LoginOutHandle handler = c => { cause = c; raised.Set(); };
            // Only /login gets an OK reply; the heartbeat gets the reply under test.
            using (LocalServer server = new LocalServer((path, body) => path == "/login" ? "OK\nS1" : reply))
            {
                Assert.Equal(UserLoginStatus.OK, UserService.Login("demo", "pw"));
                // In the null case the server is shut after login, so the heartbeat request fails
                // and SessionClosed is expected.
                if (reply == null)
                {
                    server.Dispose();
                }
                UserService.LoginOut += handler;
                UserService.StartHeartbeat();
                // The event comes from the heartbeat, so the test waits for it for up to ten
                // seconds.
                Assert.True(raised.Wait(10000));
                UserService.LoginOut -= handler;
            }
            Assert.Equal(expected, cause);
        }

        [Fact]
        public void Heartbeat_NoAccessLine_RaisesNoAccess_AndExitLogsOut()
        {
            List<string> asked = new List<string>();
            string notice = null;
            ManualResetEventSlim raised = new ManualResetEventSlim();
            NoAccessHandle handler = (nick, qq, name, num) => { notice = nick + "|" + qq + "|" + name + "|" + num; raised.Set(); };
            using (new LocalServer((path, body) =>
            {
                // The callback runs on the listener thread, so the shared list is locked while a
                // request is recorded.
                lock (asked) asked.Add(path + "?" + body);
                // The heartbeat's second line is a tab-separated NoAccess record, followed by four
                // values the handler receives in this order.
                return path == "/login" ? "OK\nS7" : "OK\nNoAccess\tLily\t123456\tAmy\t8001";
            }))
            {
                // The & in the password checks that it is percent-encoded as %26 in the request
                // body.
                UserService.Login("demo", "p&w");
                PathService.UserName = UserService.LoginUserName;
                PathService.CheckAndCreateAllDir();
                UserService.NoAccess += handler;
                // Starting all services also starts the heartbeat, and uninitialising them sends
                // the logout.
                AppInfo.InitAllService();
                Assert.True(raised.Wait(10000));
                UserService.NoAccess -= handler;
                AppInfo.UninitAllService();
                PathService.UserName = null;
            }
            Assert.Equal("Lily|123456|Amy|8001", notice);
            // Exactly one heartbeat is expected between login and logout, and each request carries
            // session S7.
            Assert.Equal(new[] { "/login?user=demo&pwd=p%26w", "/heartbeat?session=S7", "/logout?session=S7" }, asked);
        }

        [Fact]
        public void NetworkTime_IsTheServersDateHeader_OrMinValue()
        {
            using (new LocalServer((path, body) => ""))
            {
                // Matches the fixed Date header that LocalServer sends with every response.
                Assert.Equal(new DateTime(2002, 1, 1, 8, 0, 0, DateTimeKind.Utc), RENSATRANetAndConst.GetDateTime().ToUniversalTime());
            }
            // With no server answering, the lookup returns DateTime.MinValue.
            Assert.Equal(DateTime.MinValue, RENSATRANetAndConst.GetDateTime());
        }
    }
}
