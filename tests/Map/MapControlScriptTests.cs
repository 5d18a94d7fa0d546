using System.Reflection;
using Jint;
using Talbenor.Web.UI.OpenLayers;
using Talbenor.Web.UI.Util;
using Xunit;

namespace Talbenor.Web.UI.Tests.Map
{
    /// <summary>
    /// What the map's controls write into the map script where no licence check stands in the way: the GeognoSIS
    /// filter display and dialog, and the client event registrations the map and its controls emit. Each script
    /// is run against recording stand-ins for the client classes.
    /// </summary>
    public class MapControlScriptTests
    {
        /// <summary>
        /// The constructors keep their options as o. Each register function pushes
        /// "type:scope:handler result", so calling the handler shows which function was passed.
        /// Because window is the global object, the scope "window" shows as [object Object]. onInit
        /// returns 'init'.
        /// </summary>
        private const string Fakes =
            "var window = this; var Talbenor = { OpenLayers: { GeognosisFilterDisplayControl: function (o) { this.o = o; }, GeognosisFilterModalDialog: function (o) { this.o = o; } }," +
            " Framework: { events: { registered: [], register: function (t, s, h) { this.registered.push(t + ':' + s + ':' + h()); } } } };" +
            "var filter = { name: 'filter' }, display = { name: 'display' }, registered = [];" +
            "var sel = { events: { register: function (t, s, h) { registered.push(t + ':' + s + ':' + h()); } } };" +
            "function onInit() { return 'init'; }";

        [Fact]
        public void FilterDisplayAndDialogAreCreatedWithTheirOptions()
        {
            // Creates a request and makes it the current HttpContext before the controls are built
            // and rendered.
            new Requests("Map.aspx", "");
            var display = new GeognosisFilterDisplayControl("filter", "display", new GeognosisFilterDisplayLabels()) { ID = "filterDisplay", AutoActivate = true };
            var dialog = new GeognosisFilterModalDialog { ID = "filterDialog", TitleText = "Query 'link'" };

            var engine = new Engine();
            engine.Execute(Fakes);
            // The two variables the asserts read are declared before both controls' script runs in
            // the same engine.
            engine.Execute("var filterDisplay, filterDialog;" + display.Render("map") + dialog.Render("map"));

            Assert.Equal("filterDisplay filter display true No items found.",
                engine.Evaluate("var o = filterDisplay.o; o.id + ' ' + o.filterControl.name + ' ' + o.displayControl.name + ' ' + o.autoActivate + ' ' + o.labels.noItemsFound").ToString());
            Assert.Equal("filterDialog Query 'link'", engine.Evaluate("filterDialog.o.id + ' ' + filterDialog.o.titleText").ToString());
        }

        [Fact]
        public void FeatureInfoQueriesTheServersWithTheConfiguredToleranceAndFormat()
        {
            var info = new OLFeatureInfo { ID = "fi", ResponseType = FeatureInfoResponseType.html, Mode = FeatureInfoModeEnum.Hover, HoverDelay = 300 };
            // GetOptionsJS returns bare object members, which the engine script wraps in braces.
            string options = (string)typeof(OLFeatureInfo).GetMethod("GetOptionsJS", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(info, null);

            var engine = new Engine();
            engine.Execute("var Talbenor = { noVisibleOverlays: 'none visible' }; var o = {" + options + "};");

            // The html response type becomes "text/html". The pixel radius is 5 with no tolerance
            // set here. The hover delay is 300, hover is true for Hover mode, and the
            // nogetfeatureinfo listener is the Talbenor.noVisibleOverlays text.
            Assert.Equal("fi text/html 5 300 true none visible", engine.Evaluate("[o.id, o.infoFormat, o.vendorParams.PIXEL_RADIUS, o.handlerOptions.hover.delay, o.hover, o.eventListeners.nogetfeatureinfo].join(' ')").ToString());
        }

        [Fact]
        public void ZoomHomeReturnsTheMapTheMapControlCreatedToItsInitialLocation()
        {
            string options = (string)typeof(OLZoomHome).GetMethod("GetButtonOptionsJS", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(new OLZoomHome { ID = "home" }, new object[] { "map1" });

            var engine = new Engine();
            engine.Execute("var window = this; var Talbenor = { map1: { initialLocation: 'home', setCenter: function (l) { this.centre = l; } } }; var o = {" + options + "}; o.trigger();");

            Assert.Equal("home", engine.Evaluate("Talbenor.map1.centre").ToString());
        }

        /// <summary>
        /// Only an activation handler, both handlers, or only a measurement handler. The expected
        /// keys are the event names the control registers, in order.
        /// </summary>
        [Theory]
        [InlineData("on", null, "activate")]
        [InlineData("on", "done", "activate,measure")]
        [InlineData(null, "done", "measure")]
        public void MeasureHandlersAreRegisteredOnTheControl(string activated, string measured, string expected)
        {
            var measure = new OLMeasureLine { ID = "m1", ClientControlActivated = activated, ClientMeasurementHandler = measured };
            string handlers = (string)typeof(OLMeasureBase).GetMethod("GetClientEventHandlers", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(measure, null);

            var engine = new Engine();
            // on and done stand for the handler names passed as strings; the emitted script refers
            // to them by name, and events.on records the keys of the object it receives.
            engine.Execute("var on = 1, done = 2, m1 = { events: { on: function (o) { this.keys = Object.keys(o).join(); } } };");
            engine.Execute(handlers);

            Assert.Equal(expected, engine.Evaluate("m1.events.keys").ToString());
        }

        [Theory]
        [InlineData(null, "null")]
        [InlineData("window", "[object Object]")]
        public void ClientEventsAreRegisteredWithOrWithoutAScope(string scope, string expectedScope)
        {
            // One event that calls onInit, with either no scope or the scope "window".
            var events = new ClientEventCollection();
            events.Add(new ClientEvent("onInit", scope));

            var engine = new Engine();
            engine.Execute(Fakes);
            engine.Execute(events.GetFrameworkRegisterEventString("mapafterinit") + events.GetRegisterEventString("sel", "featurehighlighted"));

            // With no scope, null is emitted; with "window", the global object is passed. The same
            // event yields the same string for the framework registry and for the selectable
            // control.
            Assert.Equal("mapafterinit:" + expectedScope + ":init", engine.Evaluate("Talbenor.Framework.events.registered.join()").ToString());
            Assert.Equal("featurehighlighted:" + expectedScope + ":init", engine.Evaluate("registered.join()").ToString());
        }
    }
}
