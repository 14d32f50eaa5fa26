using TSNS;
using Xunit;

namespace TSNS.Tests
{
    public class JSONToolsTests
    {
        [Fact]
        public void PushMessageRoundTripsWithListsAndCustomData()
        {
            string err = null;
            var msg = new PushNotifcationMessage { Content = "hello", ServiceID = 7 };
            msg.ListOfLoginName.Add("alice");
            msg.CustomData["Type"] = "ALERT";
            string json = JSONTools.ObjectToJSON(msg, ref err);
            Assert.Null(err);
            Assert.Contains("TSNS.PushNotifcationMessage, TSNS", json);
            var back = Assert.IsType<PushNotifcationMessage>(JSONTools.JSONToObject(json, ref err));
            Assert.Equal("hello", back.Content);
            Assert.Equal(7, back.ServiceID);
            Assert.Equal(new[] { "alice" }, back.ListOfLoginName);
            Assert.Equal("ALERT", back.CustomData["Type"]);
        }

        [Fact]
        public void BinderRefusesTypesFromOutsideTheContracts()
        {
            string err = null;
            Assert.Null(JSONTools.JSONToObject("{\"$type\":\"System.IO.FileInfo, mscorlib\",\"fileName\":\"x\"}", ref err));
            Assert.StartsWith("JSONToObject:", err);
        }
    }
}
