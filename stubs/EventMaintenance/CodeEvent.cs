// Stand-in for the event maintenance module's code event editor: it gives an event handler (a
// formula) of an event its display name and text, and saves it as a new handler of the event or
// over the handler it was opened on. Its page is built here and served at CodeEvent.axd (Web.config).
using System.Web.UI.HtmlControls;
using TextBoxMode = System.Web.UI.WebControls.TextBoxMode;
using Welririx.Core;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;
using EventHandler = Welririx.Core.EventHandler;

namespace Welririx.EventMaintenance
{
	public class CodeEventApplet : ChildVisualApplet
	{
		private const string _HANDLER = "EventHandler";

		protected override Result SetDefaultValues()
		{
			CompList.Add(new EventHandler(), _HANDLER);
			return base.SetDefaultValues();
		}

		/// <summary>Opens the editor on a new handler of the owner's event.</summary>
		public Result InitView(string p_owner, string p_eventName, string p_kind)
		{
			return InitView(p_owner, p_eventName, p_kind, "", "");
		}

		/// <summary>Opens the editor on the handler of the key, else on a new one, of the owner's event.</summary>
		public Result InitView(string p_owner, string p_eventName, string p_kind, string p_p4, string p_handlerKey)
		{
			WelririxEvent welririxEvent = new WelririxEvent { ProductFamilyName = Moniker.GetFamilyName(p_owner), BusinessObjectName = Moniker.GetCompName(p_owner), Name = p_eventName };
			Result result = welririxEvent.Load();
			if (result.IsNoDataFound)
				return new Result(this, 0, ResultSeverity.Error, "No event " + p_eventName + " of " + p_owner + ".");
			EventHandler handler = (EventHandler)CompList.GetByID(_HANDLER);
			handler.HandlerKey = Converter.CastToInt(p_handlerKey);
			if (handler.HandlerKey > 1)
				result += handler.LoadByKey();
			handler.EventKey = welririxEvent.EventKey;
			return result.IsSuccess ? OpenModalWindow(PagePath + "/CodeEvent.axd", 480, 320, p_eventName) : result;
		}

		public override Result DefaultSaveRule()
		{
			if (!ValidatePageControls())
				return Result.Success;
			EventHandler handler = (EventHandler)CompList.GetByID(_HANDLER);
			Result result = handler.HandlerKey > 1 ? handler.Update() : handler.Add();
			return result.IsSuccess ? CloseModalView(true) : result;
		}
	}

	/// <summary>The code event editor's page: the handler's display name and text, and the buttons.</summary>
	public class CodeEventPage : BuiltPage
	{
		protected override void Build(HtmlForm p_form)
		{
			p_form.Controls.Add(new EditBox { ID = "ebHandlerDisplayName", Label = "Name", Bind = "EventHandler.HandlerDisplayName", Required = true });
			p_form.Controls.Add(new EditBox { ID = "ebHandlerText", Label = "Formula", Bind = "EventHandler.HandlerText", TextMode = TextBoxMode.MultiLine, Rows = 8, Columns = 48 });
			NavigationBar buttons = new NavigationBar { ID = "nbButtons" };
			buttons.Controls.Add(new Button { ID = "btnSave", Text = "Save", Rule = "DefaultSaveRule" });
			buttons.Controls.Add(new Button { ID = "btnCancel", Text = "Cancel", Rule = "DefaultCloseRule" });
			p_form.Controls.Add(buttons);
		}
	}
}
