using System;
using Xunit;
using static velritix.Tests.TestWindow;

namespace velritix.Tests
{
    /// <summary>
    /// The page's bridge: a call through callBackObj (sendMessageToClient) reaches the program, and its
    /// reply comes back when the page polls webGetMessageFromClient. Runs under Xvfb.
    /// The window is never closed here: closing it ends the process, as the program does.
    /// </summary>
    public class PageBridgeTests
    {
        [Fact]
        public void FirstPageCallGetsItsReply()
        {
            JsHandler page = Page(StartWindow());
            page.sendMessageToClient("ControlApplicationAPI", "{\"GetDeviceInformation\":\"\"}");
            string reply = PollFor(page);
            Assert.NotNull(reply);
            Assert.Contains("\"key\": \"handleNativeEvent\"", reply);
            Assert.Contains("BrareLor.InformationDevice, BrareLor", reply);
            Assert.Contains(Environment.MachineName, reply);
        }
    }
}
