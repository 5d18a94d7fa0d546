using System.IO;
using System.Web;
using Xunit;

namespace Talbenor.Web.UI.Tests
{
    public class SmokeTests
    {
        [Fact]
        public void HttpContextCanBeMade()
        {
            var ctx = new HttpContext(new HttpRequest("a.aspx", "http://127.0.0.1/a.aspx", ""), new HttpResponse(new StringWriter()));
            Assert.NotNull(ctx.Request);
        }
    }
}
