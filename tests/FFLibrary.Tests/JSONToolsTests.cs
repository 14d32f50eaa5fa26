using System.Collections.Generic;
using FFLibrary;
using Xunit;

namespace FFLibrary.Tests
{
    public class JSONToolsTests
    {
        [Fact]
        public void RequestAndReplyRoundTripWithTheirTypes()
        {
            string err = null;
            string json = JSONTools.ObjectToJSON(new FFSearchRequestMessage { Username = "u1", PermissionPackageName = "Pro", Query = "SET" }, ref err);
            Assert.Null(err);
            Assert.Contains("\"$type\": \"FFLibrary.FFSearchRequestMessage, FFLibrary\"", json);
            var back = Assert.IsType<FFSearchRequestMessage>(JSONTools.JSONToObject(json, ref err));
            Assert.Equal("Pro", back.PermissionPackageName);
            Assert.Equal("SET", back.Query);

            json = JSONTools.ObjectToJSON(new GetFFPageListResponse { Pages = new[] { 3, 5 } }, ref err);
            Assert.Equal(new[] { 3, 5 }, Assert.IsType<GetFFPageListResponse>(JSONTools.JSONToObject(json, ref err)).Pages);
        }

        [Fact]
        public void BinderRefusesTypesFromOutsideTheLibrary()
        {
            string err = null;
            string json = "{\"$type\":\"System.IO.FileInfo, mscorlib\",\"fileName\":\"x\"}";
            Assert.Null(JSONTools.JSONToObject(json, ref err));
            Assert.Contains("not allowed", err);
        }
    }
}
