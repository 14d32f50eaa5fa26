using System;
using System.Diagnostics;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

namespace velritix.Tests
{
    /// <summary>
    /// The page's bridge: a call through callBackObj (sendMessageToClient) reaches the program, and its
    /// reply comes back when the page polls webGetMessageFromClient. Runs under Xvfb.
    /// The window is never closed here: closing it ends the process, as the program does.
    /// </summary>
    public class PageBridgeTests
    {
        private static JsHandler StartWindow()
        {
            Form1 form = new Form1();
            form.Show();
            return (JsHandler)typeof(Form1).GetField("_jsHandler", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
        }

        private static string Poll(JsHandler page)
        {
            Stopwatch sw = Stopwatch.StartNew();
            while (sw.Elapsed < TimeSpan.FromSeconds(15))
            {
                string msg = page.webGetMessageFromClient();
                if (msg != null)
                    return msg;
                Application.DoEvents();
            }
            return null;
        }

        [Fact]
        public void FirstPageCallGetsItsReply()
        {
            JsHandler page = StartWindow();
            page.sendMessageToClient("ControlApplicationAPI", "{\"GetDeviceInformation\":\"\"}");
            string reply = Poll(page);
            Assert.NotNull(reply);
            Assert.Contains("\"key\": \"handleNativeEvent\"", reply);
            Assert.Contains("BrareLor.InformationDevice, BrareLor", reply);
            Assert.Contains(Environment.MachineName, reply);
        }

        [Fact]
        public void ConnectionToAClosedPortIsReportedToThePage()
        {
            JsHandler page = StartWindow();
            page.sendMessageToClient("promptUser", "{\"$type\":\"BrareLor.ConnectionServiceRequest, BrareLor\",\"ClientSessionID\":\"t1\",\"ServiceIP\":\"127.0.0.1:1\"}");
            string reply = Poll(page);
            Assert.NotNull(reply);
            Assert.Contains("BrareLor.ConnectionServiceResponse, BrareLor", reply);
            Assert.Contains("Connect Failed", reply);
        }
    }
}
