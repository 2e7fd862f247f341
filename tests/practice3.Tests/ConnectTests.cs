using System;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;
using System.Windows.Forms;
using galdeRia;
using Xunit;

namespace practice3.Tests
{
    // The jobs of practice3 and galdeRia against the SQL Server stand-in (stubs/sqlserver).
    public class ConnectTests
    {
        private const string Made = "Connection has been made!";
        private const string Problem = "Connection level problem";
        // The SQL login of stubs/sqlserver/users, the file that the start script names in NTLM_USER_FILE.
        private static readonly string[] login = File.ReadAllLines(Environment.GetEnvironmentVariable("NTLM_USER_FILE"))[0].Split(':');

        [Fact]
        public void ConnectButtonShowsConnectionMadeAndLeavesNoConnectionOpen()
        {
            int before = ServerConnections();
            using (var form = new Form1())
            {
                form.Show();
                for (int click = 0; click < 3; click++)
                {
                    ((Button)form.Controls["connect"]).PerformClick();
                    Assert.Equal(Made, form.Controls["connectMessage"].Text);
                }
            }
            // Closed connections go back to the client's pool, so three clicks take at most one more.
            Assert.InRange(ServerConnections(), before, before + 1);
        }

        [Fact]
        public void SqlLoginOpensOnlyWithRightPasswordAndCatalog()
        {
            Assert.Equal(Made, Open(new CsqlHandler("DBHOST01\\SQLEXPRESS", "cm", login[1], login[2])));
            Assert.Equal(Problem, Open(new CsqlHandler("DBHOST01\\SQLEXPRESS", "cm", login[1], "wrong")));
            Assert.Equal(Problem, Open(new CsqlHandler("DBHOST01\\SQLEXPRESS", "nope", login[1], login[2])));
        }

        [Fact]
        public void SetValuesCollapsesDoubledBackslash()
        {
            var handler = new CsqlHandler();
            handler.setDBConnectValues("DBHOST01\\\\SQLEXPRESS", "cm", "trusted", "");
            Assert.Equal(Made, Open(handler));
        }

        [Fact]
        public void OpenWhileOpenKeepsMessageAndCloseOrDisposeLetsItOpenAgain()
        {
            var handler = new CsqlHandler("DBHOST01\\SQLEXPRESS", "cm", "trusted", "");
            Assert.Equal(Made, Open(handler));
            string message = "kept";
            Assert.True(handler.openOurConn(ref message));
            Assert.Equal("kept", message);
            handler.closeLytecConn(ref message);
            Assert.Equal(Made, Open(handler));
            handler.Dispose();
            Assert.Equal(Made, Open(handler));
        }

        // openOurConn's message, checked against its result: true goes with the success message alone.
        private static string Open(CsqlHandler handler)
        {
            string message = "";
            bool opened = handler.openOurConn(ref message);
            Assert.Equal(message == Made, opened);
            return message;
        }

        // The connections open from this machine to the stand-in's port.
        private static int ServerConnections()
        {
            return IPGlobalProperties.GetIPGlobalProperties().GetActiveTcpConnections()
                .Count(c => c.RemoteEndPoint.Port == 1433 && c.State == TcpState.Established);
        }
    }
}
