using System;
using System.IO;
using System.Reflection;
using System.Web.UI;
using Talbenor.Web.UI.Controls.Admin;
using Talbenor.Web.UI.Tests.Configuration.Write;
using Xunit;

namespace Talbenor.Web.UI.Tests.Admin.Root
{
    /// <summary>
    /// Runs what an admin control's licensed branch runs: the control sits on a page, builds its
    /// children and renders them (the licence stand-in refuses, so Render itself writes nothing).
    /// </summary>
    internal static class AdminKit
    {
        /// <summary>A page that lets form fields render outside a server form.</summary>
        private class FormlessPage : Page
        {
            public override void VerifyRenderingInServerForm(Control control)
            {
            }
        }

        public static T Build<T>(T control, string id) where T : Control
        {
            control.ID = id;
            new FormlessPage { EnableEventValidation = false }.Controls.Add(control);
            Call(control, "EnsureChildControls");
            return control;
        }

        public static string Children(Control control)
        {
            var text = new StringWriter();
            Call(control, "RenderChildren", new HtmlTextWriter(text));
            return text.ToString();
        }

        /// <summary>A property of a page method's anonymous answer (its type is internal to the product).</summary>
        public static T Get<T>(object answer, string name)
        {
            return (T)answer.GetType().GetProperty(name).GetValue(answer);
        }

        /// <summary>Creates a blank map as the admin page does and returns its MapID.</summary>
        public static long NewMap(string name)
        {
            Assert.True(AdminPage.AddNewMap(false, null, name));
            return Convert.ToInt64(WriteDb.Scalar("SELECT MapID FROM Map WHERE MapName = @p0", name));
        }

        /// <summary>Starts a request (HttpContext.Current), as a page always has one.</summary>
        public static void Request()
        {
            System.Web.HttpContext.Current = new System.Web.HttpContext(new System.Web.HttpRequest("", "http://127.0.0.1/Admin.aspx", ""), new System.Web.HttpResponse(new StringWriter()));
        }

        public static object Call(object target, string method, params object[] args)
        {
            try
            {
                return target.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                throw e.InnerException;
            }
        }
    }
}
