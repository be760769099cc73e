// Stand-in for the platform's page: a Web Forms page that shows one applet (the query string's
// "applet" id). A user action posts the form with the rule to run (__rule), the tree node acted on
// (__node) and an argument (__args). Before the rule runs, posted control values go into the
// components the controls are bound to; after it, the commands the rule queued are applied,
// component values are shown in the bound controls, and the page renders.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Welririx.Core;
using Welririx.Core.Business;

namespace Welririx.UI.Web.Controls
{
	public class Page : System.Web.UI.Page
	{
		private readonly List<PageCommand> _commands = new List<PageCommand>();
		private readonly StringBuilder _startup = new StringBuilder();
		private readonly List<string> _messages = new List<string>();
		private string _messageBox;
		private VisualApplet _applet;
		private bool _resolved;

		/// <summary>Messages shown next to controls, by client id.</summary>
		internal readonly Dictionary<string, string> ValidationMessages = new Dictionary<string, string>();

		/// <summary>Controls whose value the applet set, or whose posted text did not fit: binding leaves them as they are.</summary>
		internal readonly HashSet<Control> KeptValues = new HashSet<Control>();

		/// <summary>The platform page being processed in this request, if any.</summary>
		internal static Page Current
		{
			get { return HttpContext.Current == null ? null : HttpContext.Current.Handler as Page; }
		}

		internal static string AppletUrl(string p_url, string p_appletId)
		{
			return p_url + (p_url.Contains("?") ? "&" : "?") + "applet=" + p_appletId;
		}

		/// <summary>The applet this page shows.</summary>
		internal VisualApplet Applet
		{
			get
			{
				if (!_resolved)
				{
					_resolved = true;
					_applet = VisualApplet.Find(Session, Request.QueryString["applet"]);
					if (_applet != null)
						_applet.CurrentPage = this;
				}
				return _applet;
			}
		}

		public Result AddCommand(PageCommand p_command)
		{
			_commands.Add(p_command);
			return Result.Success;
		}

		/// <summary>The folder of the site's images.</summary>
		public string ImagePath
		{
			get { return VirtualPathUtility.ToAbsolute("~/"); }
		}

		protected override void OnInit(EventArgs e)
		{
			base.OnInit(e);
			// Without its applet (a new session), the page starts over at the launcher.
			if (Applet == null)
				Response.Redirect("~/", true);
		}

		protected override void OnLoadComplete(EventArgs e)
		{
			base.OnLoadComplete(e);
			Result result = Result.Success;
			try
			{
				if (!IsPostBack)
					result = Applet.RunInitialLoad(Request.AppRelativeCurrentExecutionFilePath);
				else
				{
					foreach (Tree tree in All<Tree>())
						tree.Posted(Request.Form["__node"]);
					foreach (Grid grid in All<Grid>())
						grid.Posted(Request);
					ValueBinder.PostedToComponents(this);
					result = RunPostedRule(Request.Form["__rule"], Request.Form["__args"]);
				}
			}
			catch (Exception ex)
			{
				result = new Result(this, 0, ResultSeverity.Error, ex.Message, ex);
			}
			if (!result.IsSuccess)
				_messages.AddRange(result.Messages.Where(m => m.Severity >= ResultSeverity.Error).Select(m => m.Text));
		}

		private Result RunPostedRule(string p_rule, string p_args)
		{
			if (string.IsNullOrEmpty(p_rule))
				return Result.Success;
			if (p_rule == "__answer")
			{
				Events.EventDelegate callback = Applet.MessageBoxCallback;
				Applet.MessageBoxCallback = null;
				return callback != null ? callback(p_args) : Result.Success;
			}
			if (p_rule == "__closed")
				return Applet.WindowClosed(p_args);
			return Applet.RunRule(p_rule, string.IsNullOrEmpty(p_args) ? new object[0] : new object[] { p_args });
		}

		protected override void OnPreRender(EventArgs e)
		{
			ValueBinder.ComponentsToControls(this);
			foreach (PageCommand command in _commands.ToList())
				command.Apply(this);
			if (Applet.Title != null && Header != null)
				Title = Applet.Title;
			Tree tree = All<Tree>().FirstOrDefault();
			ClientScript.RegisterHiddenField("__rule", "");
			ClientScript.RegisterHiddenField("__args", "");
			ClientScript.RegisterHiddenField("__node", tree != null ? tree.SelectedNodeId : "");
			StringBuilder block = new StringBuilder("<style>" + Resource("Platform.css") + "</style><script>" + Resource("Platform.js")
				+ "Welririx.root = '" + VirtualPathUtility.ToAbsolute("~/") + "';</script>");
			foreach (string message in _messages)
				block.Append("<div class=\"w-pagemsg\">" + HttpUtility.HtmlEncode(message) + "</div>");
			block.Append(_messageBox);
			ClientScript.RegisterClientScriptBlock(typeof(Page), "Welririx", block.ToString(), false);
			ClientScript.RegisterStartupScript(typeof(Page), "Welririx", _startup.ToString(), true);
			base.OnPreRender(e);
		}

		private static string Resource(string p_name)
		{
			using (StreamReader reader = new StreamReader(Assembly.GetExecutingAssembly().GetManifestResourceStream(p_name)))
				return reader.ReadToEnd();
		}

		/// <summary>Every control of a type on the page, depth first.</summary>
		internal IEnumerable<T> All<T>() where T : Control
		{
			return Descendants(this).OfType<T>();
		}

		private static IEnumerable<Control> Descendants(Control p_control)
		{
			foreach (Control child in p_control.Controls)
			{
				yield return child;
				foreach (Control descendant in Descendants(child))
					yield return descendant;
			}
		}

		/// <summary>The control whose id or client id this is.</summary>
		internal Control Find(string p_id)
		{
			return string.IsNullOrEmpty(p_id) ? null : Descendants(this).FirstOrDefault(c => c.ID == p_id || (c.ID != null && c.ClientID == p_id));
		}

		/// <summary>The control whose id or client id this is, else the first control with a value whose id contains the text.</summary>
		internal Control FindContaining(string p_idPart)
		{
			return Find(p_idPart) ?? Descendants(this).FirstOrDefault(c => c.ID != null && c.ID.Contains(p_idPart) && ValueBinder.HasValue(c));
		}

		internal void ShowValidationMessage(string p_controlId, string p_message)
		{
			Control control = Find(p_controlId);
			if (control != null && control.Visible)
				ValidationMessages[control.ClientID] = p_message;
			else
				_messages.Add(p_message);
		}

		internal void ShowPageMessage(string p_message)
		{
			_messages.Add(p_message);
		}

		/// <summary>Renders the message shown next to a control, if any.</summary>
		internal static void RenderMessage(HtmlTextWriter p_writer, Control p_control)
		{
			Page page = p_control.Page as Page;
			string message;
			if (page != null && page.ValidationMessages.TryGetValue(p_control.ClientID, out message))
				p_writer.Write("<span class=\"w-msg\">" + HttpUtility.HtmlEncode(message) + "</span>");
		}

		internal void ShowMessageBox(string p_message, CmdShowMessageBox.MessageBoxType p_type, bool p_hasCallback)
		{
			string[] buttons = { "OK" };
			string title = p_type == CmdShowMessageBox.MessageBoxType.Stop ? "Error" : p_type == CmdShowMessageBox.MessageBoxType.Warning ? "Warning" : "Message";
			if (p_type == CmdShowMessageBox.MessageBoxType.YesNo || p_type == CmdShowMessageBox.MessageBoxType.Question)
				buttons = new[] { "Yes", "No" };
			else if (p_type == CmdShowMessageBox.MessageBoxType.YesNoCancel)
				buttons = new[] { "Yes", "No", "Cancel" };
			if (buttons.Length > 1)
				title = "Question";
			_messageBox = "<div class=\"w-overlay\" id=\"w-messagebox\"><div class=\"w-window w-box\"><div class=\"w-title\">" + title
				+ "</div><p>" + HttpUtility.HtmlEncode(p_message) + "</p><div>"
				+ string.Concat(buttons.Select(b => "<button type=\"button\" onclick=\"Welririx.answer('" + b + "', " + (p_hasCallback ? "true" : "false") + ")\">" + b + "</button>"))
				+ "</div></div></div>";
		}

		internal void Focus(string p_controlId)
		{
			Control control = Find(p_controlId);
			if (control != null)
				_startup.Append("Welririx.focus('" + control.ClientID + "');");
		}

		internal void OpenWindow(string p_url, int p_width, int p_height, string p_title, string p_appletId)
		{
			_startup.Append("Welririx.openWindow(" + Js(p_url) + "," + p_width + "," + p_height + "," + Js(p_title) + "," + Js(p_appletId) + ");");
		}

		internal void CloseWindow(string p_appletId)
		{
			_startup.Append("Welririx.closeWindow(" + Js(p_appletId) + ");");
		}

		private static string Js(string p_text)
		{
			return HttpUtility.JavaScriptStringEncode(p_text ?? "", true);
		}

		/// <summary>Shows a message at each required field that is empty and each typed field whose text is not of its type.</summary>
		internal bool ValidateControls()
		{
			bool valid = true;
			foreach (EditBox box in All<EditBox>().Where(b => b.Visible && ValueBinder.IsEnabled(b)))
			{
				string text = box.Text.Trim();
				Type type = ValueBinder.BoundType(this, box);
				string message = null;
				if (box.Required && text.Length == 0)
					message = "This field is required.";
				else if (text.Length > 0 && type != null && type != typeof(string) && !box.Masked && ValueBinder.Parse(text, type) == null)
					message = "Enter a valid " + (type == typeof(DateTime) ? "date" : "number") + ".";
				if (message != null)
				{
					ValidationMessages[box.ClientID] = message;
					valid = false;
				}
			}
			return valid;
		}
	}

	/// <summary>A page of the platform built in code, without markup; Web.config serves it at a handler path.</summary>
	public abstract class BuiltPage : Page, System.Web.SessionState.IRequiresSessionState
	{
		protected abstract void Build(System.Web.UI.HtmlControls.HtmlForm p_form);

		protected override void OnInit(EventArgs e)
		{
			System.Web.UI.HtmlControls.HtmlForm form = new System.Web.UI.HtmlControls.HtmlForm { ID = "frm" + GetType().Name };
			Controls.Add(new LiteralControl("<!DOCTYPE html><html><body>"));
			Controls.Add(form);
			Controls.Add(new LiteralControl("</body></html>"));
			if (Applet != null)
				Build(form);
			base.OnInit(e);
		}
	}

	/// <summary>Reads, sets and binds the values of the platform's controls.</summary>
	internal static class ValueBinder
	{
		internal static bool HasValue(Control p_control)
		{
			return p_control is IValueControl || p_control is Tree || p_control is Grid;
		}

		internal static object GetValue(Control p_control)
		{
			if (p_control is IValueControl)
				return ((IValueControl)p_control).Value;
			if (p_control is Tree)
				return ((Tree)p_control).SelectionState;
			if (p_control is Grid)
				return ((Grid)p_control).State;
			return null;
		}

		internal static void SetValue(Control p_control, object p_value)
		{
			IValueControl valueControl = p_control as IValueControl;
			if (valueControl != null)
			{
				valueControl.Value = p_value;
				((Page)p_control.Page).KeptValues.Add(p_control);
			}
			else if (p_control is Tree && p_value is TreeSelectionState)
				((Tree)p_control).Select((TreeSelectionState)p_value);
		}

		/// <summary>Whether the control and every control around it are enabled.</summary>
		internal static bool IsEnabled(Control p_control)
		{
			for (Control control = p_control; control != null; control = control.Parent)
				if (control is WebControl && !((WebControl)control).Enabled)
					return false;
			return true;
		}

		/// <summary>Converts text to a type; null when it does not fit.</summary>
		internal static object Parse(string p_text, Type p_type)
		{
			CultureInfo culture = CultureInfo.CurrentCulture;
			string text = p_text.Trim();
			if (p_type == typeof(string) || p_type == typeof(object))
				return p_text;
			if (p_type.IsEnum)
			{
				int number;
				if (int.TryParse(text, out number))
					return Enum.ToObject(p_type, number);
				return Enum.GetNames(p_type).Contains(text) ? Enum.Parse(p_type, text) : null;
			}
			if (p_type == typeof(bool))
				return text == "on" || text.Equals("true", StringComparison.OrdinalIgnoreCase);
			if (p_type == typeof(DateTime))
			{
				DateTime date;
				return DateTime.TryParse(text, culture, DateTimeStyles.None, out date) ? (object)date : null;
			}
			try
			{
				decimal number = decimal.Parse(text, NumberStyles.Number, culture);
				bool integral = p_type == typeof(int) || p_type == typeof(long);
				return integral && number != decimal.Truncate(number) ? null : Convert.ChangeType(number, p_type, culture);
			}
			catch (Exception)
			{
				return null;
			}
		}

		private static object Default(Type p_type)
		{
			if (p_type == typeof(string))
				return NullDefault.StringDefault;
			if (p_type == typeof(DateTime))
				return NullDefault.DateTimeDefault;
			return p_type.IsValueType && !p_type.IsEnum ? Activator.CreateInstance(p_type) : null;
		}

		/// <summary>Text that shows a value: no date shows empty.</summary>
		internal static string Format(object p_value)
		{
			if (p_value is DateTime)
				return (DateTime)p_value == NullDefault.DateTimeDefault ? "" : ((DateTime)p_value).ToShortDateString();
			return Converter.CastToString(p_value);
		}

		/// <summary>The object that holds the bound property ("CompListId.Property.Property"), and the property; null when the path does not lead to one.</summary>
		private static PropertyInfo Resolve(Page p_page, IValueControl p_control, out object p_owner)
		{
			p_owner = null;
			string[] path = p_control.Bind.Split('.');
			if (path.Length < 2)
				return null;
			try
			{
				object owner = p_page.Applet.CompList.GetByID(path[0]);
				for (int i = 1; i < path.Length - 1 && owner != null; i++)
					owner = Component.FindProperty(owner.GetType(), path[i]).GetValue(owner, null);
				if (owner == null)
					return null;
				p_owner = owner;
				return Component.FindProperty(owner.GetType(), path[path.Length - 1]);
			}
			catch (ArgumentException)
			{
				return null;
			}
		}

		internal static Type BoundType(Page p_page, IValueControl p_control)
		{
			object owner;
			PropertyInfo property = string.IsNullOrEmpty(p_control.Bind) ? null : Resolve(p_page, p_control, out owner);
			return property == null ? null : property.PropertyType;
		}

		private static IEnumerable<IValueControl> Bound(Page p_page)
		{
			return p_page.All<Control>().OfType<IValueControl>().Where(c => !string.IsNullOrEmpty(c.Bind) && !(c is EditBox && ((EditBox)c).Masked));
		}

		/// <summary>Copies the values posted for enabled, visible bound controls into their components' properties.</summary>
		internal static void PostedToComponents(Page p_page)
		{
			foreach (IValueControl control in Bound(p_page).ToList())
			{
				Control webControl = (Control)control;
				string text = webControl.Visible && IsEnabled(webControl) ? control.PostedText(p_page.Request) : null;
				object owner = null;
				PropertyInfo property = text == null ? null : Resolve(p_page, control, out owner);
				if (property == null || !property.CanWrite)
					continue;
				object value = text.Trim().Length == 0 ? Default(property.PropertyType) : Parse(text, property.PropertyType);
				if (value == null && text.Trim().Length > 0)
				{
					p_page.KeptValues.Add(webControl);
					value = Default(property.PropertyType);
				}
				if (value != null && !Equals(property.GetValue(owner, null), value))
					property.SetValue(owner, value, null);
			}
		}

		/// <summary>Shows the components' values in the bound controls, but for those the applet set itself.</summary>
		internal static void ComponentsToControls(Page p_page)
		{
			foreach (IValueControl control in Bound(p_page).Where(c => !p_page.KeptValues.Contains((Control)c)).ToList())
			{
				object owner;
				PropertyInfo property = Resolve(p_page, control, out owner);
				if (property != null)
					control.Value = property.GetValue(owner, null);
			}
		}
	}
}
