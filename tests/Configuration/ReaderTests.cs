/*
 * Seeds rows with ConfigDatabase, then reads them back through the read connector. The tests cover
 * the lookup lists behind the admin drop-downs, maps with their default flag, bookmarks and font
 * sizes, and layer credentials. Each test reads only what it inserted, apart from the lookup
 * lists.
 */
using System.Linq;
using Talbenor.Configuration;
using Talbenor.Configuration.Connectors;
using Talbenor.Configuration.Configuration.Exceptions;
using Talbenor.Configuration.Util;
using Xunit;

namespace Talbenor.Web.UI.Tests.Configuration
{
    /// <summary>
    /// The admin's lookup lists and map tables, read through Utilities.GetConfigConnector().
    /// </summary>
    [Collection("Configuration database")]
    public class ReaderTests : System.IDisposable
    {
        /// <summary>
        /// xUnit builds a new class instance for each test, so every test gets its own
        /// ConfigDatabase, disposed in Dispose once the test ends; the shared collection keeps
        /// these tests from running in parallel.
        /// </summary>
        private readonly ConfigDatabase m_db = new ConfigDatabase();

        public void Dispose()
        {
            m_db.Dispose();
        }

        [Fact]
        public void LookupListsFillTheAdminDropDowns()
        {
            IDBConfigReader reader = Utilities.GetConfigConnector();
            Assert.Equal(1, reader.GetAllProjections()["EPSG:27700"]);
            Assert.Contains("image/png", reader.GetAllImageFormats().Keys);
            Assert.NotEmpty(reader.GetAllTransitionEffects());
            Assert.NotEmpty(reader.GetAllPhotometricInterpretations());
            Assert.NotEmpty(reader.GetAllBingOverlayTypes());
            Assert.NotEmpty(reader.GetAllGoogleLayerTypes());
            Assert.Equal(reader.GetAllImageFormats()["image/jpeg"], reader.GetImageFormatIDFromName("image/jpeg"));
            // A projection name the store does not hold gives -1, not an exception.
            Assert.Equal(-1, reader.GetProjectionIDFromName("EPSG:0"));
        }

        [Fact]
        public void MapsAreReadWithTheirFlagsAndBookmarks()
        {
            long mapId = m_db.AddMap("alpha", true);
            m_db.AddMap("beta");
            // Leaving beta's DefaultMap NULL checks that the reader keeps a null flag apart from
            // false.
            m_db.Insert("UPDATE Map SET DefaultMap = NULL WHERE MapName = 'beta'");
            long extentId = m_db.Insert("INSERT INTO Extents (Name, MinX, MinY, MaxX, MaxY) VALUES (@p0, 1, 2, 3, 4)", "Town centre");
            m_db.Insert("INSERT INTO Bookmarks (MapID, ExtentID) VALUES (@p0, @p1)", mapId, extentId);
            // Sizes go in as 12 then 8; the reader is expected to return them ascending, 8 then
            // 12.
            m_db.Insert("INSERT INTO MapFontSizes (MapID, FontSize) VALUES (@p0, 12), (@p0, 8)", mapId);

            IDBConfigReader reader = Utilities.GetConfigConnector();
            ConfigurationDataSet.MapDataTable maps = reader.GetMaps();
            Assert.Equal(new[] { "alpha", "beta" }, maps.Select(m => m.MapName));
            Assert.True(maps[0].DefaultMap);
            Assert.True(maps[1].IsDefaultMapNull());
            Assert.Equal(mapId, reader.GetMap("alpha")[0].MapID);
            // An unknown map name gives an empty table rather than throwing.
            Assert.Equal(0, reader.GetMap("gamma").Count);
            Assert.Equal("Town centre", reader.GetBookmarks("alpha").Rows[0]["Name"]);
            Assert.Equal(new[] { 8, 12 }, reader.GetMapFontSizes("alpha"));
            // A map with no font sizes throws NoMapsException instead of returning an empty array.
            Assert.Throws<NoMapsException>(() => reader.GetMapFontSizes("beta"));
        }
        [Fact]
        public void LayerCredentialIsFoundByItsKindAndId()
        {
            // Both rows share LayerID 4, so the lookup must key on the layer kind as well as the
            // id.
            m_db.Insert("INSERT INTO LayerCredentials (LayerType, LayerID, UserName, Password) VALUES ('xyz', 4, 'tiles', 'secret'), ('wms', 4, 'maps', 'secret')");
            IDBConfigReader reader = Utilities.GetConfigConnector();
            Assert.Equal("tiles", reader.GetCredentialByLayerId(4, "xyz").UserName);
            Assert.Equal("maps", reader.GetCredentialByLayerId(4, "wms").UserName);
            // With no matching row the reader still returns a credential object, whose UserName is
            // null.
            Assert.Null(reader.GetCredentialByLayerId(4, "tilecache").UserName);
        }
    }
}
