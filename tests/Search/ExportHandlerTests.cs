/*
 * Checks two export handlers that turn session values into CSV text. Each test builds a request
 * context, puts in the session keys the handler reads, and compares the text returned by Run with
 * the expected CSV. Neither test uses a database, so the class stays outside the configuration
 * collection.
 */
using System.Data;
using Talbenor.Web.UI.FindMyNearest;
using Talbenor.Web.UI.GazetteerControl;
using Talbenor.Web.UI.Tests.Map;
using Xunit;

namespace Talbenor.Web.UI.Tests.Search
{
    /// <summary>
    /// The CSV exports of spatial query results and of address search results. Their session values are written
    /// by the browser half's services (not in this repository), so each test puts them in as those would.
    /// </summary>
    public class ExportHandlerTests
    {
        [Fact]
        public void SpatialQueryResultsAreExportedABlockAnOverlay()
        {
            var request = new Requests("SQResultsExport.axd", "");
            // The handler groups results into blocks by OverlayName, so the two Shops results make
            // one block and the Wards result makes another.
            request.Context.Session["SQResultData"] = new object[]
            {
                new { OverlayName = "Shops", Attributes = new object[] { new { Name = "name", Value = "Bakery" }, new { Name = "kind", Value = "food" } } },
                new { OverlayName = "Shops", Attributes = new object[] { new { Name = "name", Value = "Garage" }, new { Name = "kind", Value = "cars" } } },
                new { OverlayName = "Wards", Attributes = new object[] { new { Name = "ward", Value = "Central" } } }
            };
            request.Context.Session["SQResultQuery"] = "kind <> 'none'";

            // Each block holds the quoted overlay name, then the query, then a header row of
            // attribute names, then one row per result, with a blank line between blocks and CRLF
            // line ends.
            Assert.Equal("\"Shops\"\r\n\"kind <> 'none'\"\r\n\"name\",\"kind\"\r\n\"Bakery\",\"food\"\r\n\"Garage\",\"cars\"\r\n" +
                "\r\n\"Wards\"\r\n\"kind <> 'none'\"\r\n\"ward\"\r\n\"Central\"\r\n", request.Run(new SQResultsExportHandler()));
            Assert.Equal("attachment;filename=ExportedSQResults.csv", request.Context.Response.Headers["Content-Disposition"]);
        }

        [Fact]
        public void NoSpatialQueryResultsGiveAnEmptyAnswer()
        {
            // When neither session key is set, the handler writes nothing at all.
            Assert.Equal("", new Requests("SQResultsExport.axd", "").Run(new SQResultsExportHandler()));
        }

        [Fact]
        public void AddressesAreExportedUpToTheConfiguredCount()
        {
            var table = new DataTable();
            table.Columns.Add("address", typeof(string));
            table.Columns.Add("x", typeof(double));
            table.Columns.Add("y", typeof(double));
            table.Columns.Add("uprn", typeof(double));
            // The x value 430100.5 has a fractional part so the expected text can show how
            // fractional numbers are written.
            table.Rows.Add("1 High Street", 430100.5, 290200, 11);
            table.Rows.Add("2 High Street", 430110, 290210, 12);
            table.Rows.Add("3 High Street", 430120, 290220, 13);
            var addresses = new DataSet();
            addresses.Tables.Add(table);
            var request = new Requests("ExportAddresses.axd", "");
            request.Context.Session["addresses"] = addresses;

            // Only two of the three rows are expected, which is the limit the test name calls the
            // configured count. Addresses are quoted and numbers are not. The CRLF in the expected
            // text is turned into the platform's newline, which the handler's line ends follow.
            Assert.Equal("Address,x,y,uprn\r\n\"1 High Street\",430100.5,290200,11\r\n\"2 High Street\",430110,290210,12\r\n".Replace("\r\n", System.Environment.NewLine),
                request.Run(new ExportAddressesHandler()));
        }
    }
}
