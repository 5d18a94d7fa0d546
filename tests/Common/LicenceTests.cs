using Talbenor.Web.UI.Common.Util;
using Xunit;

namespace Talbenor.Web.UI.Tests.Common
{
    /// <summary>
    /// The licence check stays in force: the licence server here refuses everything.
    /// </summary>
    public class LicenceTests
    {
        [Theory]
        [InlineData("FindMyNearest", "1.0")]
        [InlineData("", "")]
        [InlineData(null, null)]
        public void LicenceIsRefused(string feature, string version)
        {
            Assert.False(Licence.IsLicenced(feature, version));
        }
    }
}
