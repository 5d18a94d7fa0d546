using Talbenor.Configuration;
using Talbenor.Web.UI.OpenLayers;
using Xunit;

namespace Talbenor.Web.UI.Tests.Configuration.Model
{
    public class UrlTests
    {
        /// <summary>
        /// The map's url collection keeps one entry for equal urls (same full url, however built)
        /// and writes them as the shared client array.
        /// </summary>
        [Fact]
        public void UrlCollectionAddsEqualUrlsOnce()
        {
            UrlCollection urls = new UrlCollection();
            Url built = new Url("http://127.0.0.1/wms");
            built.AddParameter("map", "a b");

            Assert.Equal(0, urls.Add(new Url("http://127.0.0.1/wms?map=a%20b")));
            Assert.Equal(1, urls.Add(new Url("http://127.0.0.1/wfs")));
            Assert.Equal(0, urls.Add(built));
            Assert.Equal("window.m = ['http://127.0.0.1/wms?map=a%20b','http://127.0.0.1/wfs'];", urls.ToJSON("m"));
        }

        /// <summary>
        /// An overlay's urls carry its api key and go through its proxy when it uses one.
        /// </summary>
        [Fact]
        public void OverlayUrlsCarryApiKeyThroughProxy()
        {
            WMTS wmts = new WMTS
            {
                BaseUrl = new[] { new Url("http://127.0.0.1/wmts") },
                ApiKey = "k1",
                ApiKeyParam = "key",
                UseProxy = true,
                ProxyUrl = "proxy.ashx"
            };
            Assert.Equal("proxy.ashx?url=http%3A%2F%2F127.0.0.1%2Fwmts%3Fkey%3Dk1", wmts.GetUrls()[0].GetFullUrl());
        }
    }
}
