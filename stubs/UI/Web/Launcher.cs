// Part of the platform stand-in: the launcher page. It creates the applet that the query string
// names ("moniker"), else the one of the setting StartApplet, calls its InitView with the query
// string's "arg" values, and goes to the page the applet shows.
using System;
using System.Linq;
using System.Web;
using Welririx.Core;

namespace Welririx.UI.Web
{
	public class Launcher : System.Web.UI.Page
	{
		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
			string moniker = Request.QueryString["moniker"] ?? ServerApplication.Setting("StartApplet");
			VisualApplet applet = VisualApplet.Create(moniker, null);
			Result result = applet == null ? new Result(this, 0, ResultSeverity.Error, "No applet " + moniker + ".")
				: applet.CallInitView((Request.QueryString.GetValues("arg") ?? new string[0]).Cast<object>().ToArray());
			if (result.IsSuccess && applet.ViewUrl != null)
				Response.Redirect(Welririx.UI.Web.Controls.Page.AppletUrl(ResolveUrl(applet.ViewUrl), applet.Id), false);
			else
				Response.Write(HttpUtility.HtmlEncode(result.IsSuccess ? "The applet " + moniker + " shows no page." : result.ToString()));
		}
	}
}
