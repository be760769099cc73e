// Stand-in for the platform's applets: server-side controllers that live in the ASP.NET session,
// each driving one page (see Controls/Page.cs), with their state values, their components,
// child applets in modal windows and message boxes.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using Welririx.ComponentList;
using Welririx.Core;
using Welririx.Core.AccessControl;
using Welririx.Core.Business;
using Welririx.UI.Web.Controls;
using Welririx.UI.Web.Events;

namespace Welririx.UI.Web.Events
{
	/// <summary>A callback of a closed window or message box.</summary>
	public delegate Result EventDelegate(params object[] p_params);
}

namespace Welririx.ComponentList
{
	/// <summary>The components of an applet by id; a control's Bind names one of them.</summary>
	public class ComponentList
	{
		private readonly Dictionary<string, IComponent> _components = new Dictionary<string, IComponent>();

		public void Add(IComponent p_component, string p_id)
		{
			_components[p_id] = p_component;
		}

		public IComponent GetByID(string p_id)
		{
			IComponent component;
			return _components.TryGetValue(p_id, out component) ? component : null;
		}
	}
}

namespace Welririx.UI.Web
{
	/// <summary>Whether ValidatePageControls checks the page's required and typed fields.</summary>
	public enum PageValidationMode
	{
		All,
		None,
	}

	/// <summary>
	/// An applet: it lives in the session under an id that its page carries in the query string
	/// ("applet"), keeps its state values and components there, and runs the rules its page posts.
	/// </summary>
	public class VisualApplet
	{
		protected const string DELETERecord = "DELETERecord";
		private const string _SessionPrefix = "Welririx.Applet.";
		private static readonly IAccessUser _user = new LocalAccessUser();

		private readonly Dictionary<string, object> _state = new Dictionary<string, object>();
		private readonly ComponentList.ComponentList _compList = new ComponentList.ComponentList();

		/// <summary>What the platform keeps of this applet's controls between requests (trees, grids, containers), by client id.</summary>
		internal readonly Dictionary<string, object> ControlStates = new Dictionary<string, object>();

		/// <summary>What the platform keeps of a control, made on first use.</summary>
		internal T ControlState<T>(Control p_control, Func<T> p_create)
		{
			object state;
			if (!ControlStates.TryGetValue(p_control.ClientID, out state))
				ControlStates[p_control.ClientID] = state = p_create();
			return (T)state;
		}
		internal string Id;
		internal EventDelegate OnClose;
		internal string ViewUrl;
		internal string Title;
		/// <summary>The pages opened for this applet (app-relative paths) whose first showing runs InitialLoad.</summary>
		internal readonly HashSet<string> PendingLoads = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
		internal EventDelegate MessageBoxCallback;
		internal CloseRequest PendingClose;
		internal Controls.Page CurrentPage;

		/// <summary>Creates an applet by its class name, registers it in the session and sets its defaults.</summary>
		internal static VisualApplet Create(string p_moniker, EventDelegate p_onClose)
		{
			VisualApplet applet = ServerApplication.NewObject(p_moniker) as VisualApplet;
			if (applet == null)
				return null;
			applet.Id = Guid.NewGuid().ToString("N").Substring(0, 12);
			applet.OnClose = p_onClose;
			HttpContext.Current.Session[_SessionPrefix + applet.Id] = applet;
			applet.SetDefaultValues().Assert();
			return applet;
		}

		internal static VisualApplet Find(HttpSessionState p_session, string p_id)
		{
			return p_id == null || p_session == null ? null : p_session[_SessionPrefix + p_id] as VisualApplet;
		}

		internal void Remove()
		{
			CleanUpStateSettings();
			HttpContext.Current.Session.Remove(_SessionPrefix + Id);
		}

		/// <summary>Calls the public InitView whose parameters take the arguments (strings are converted).</summary>
		internal Result CallInitView(object[] p_args)
		{
			foreach (MethodInfo method in GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance).Where(m => m.Name == "InitView"))
			{
				ParameterInfo[] parameters = method.GetParameters();
				if (parameters.Length != p_args.Length)
					continue;
				object[] values = new object[p_args.Length];
				bool fits = true;
				for (int i = 0; i < p_args.Length && fits; i++)
					fits = TryConvert(p_args[i], parameters[i].ParameterType, out values[i]);
				if (fits)
					return Invoke(method, values);
			}
			return new Result(this, 0, ResultSeverity.Error, "No InitView of " + GetType().Name + " takes " + p_args.Length + " arguments.");
		}

		private static bool TryConvert(object p_value, Type p_type, out object p_converted)
		{
			p_converted = p_value;
			string text = p_value as string;
			if (p_value == null || p_type.IsInstanceOfType(p_value))
				return p_value != null || !p_type.IsValueType;
			if (text == null)
				return false;
			p_converted = ValueBinder.Parse(text, p_type);
			return p_converted != null;
		}

		/// <summary>
		/// Runs a rule: a public method of this applet that returns a Result and takes the
		/// arguments, one by one or as its params array; a rule without parameters ignores them.
		/// </summary>
		internal Result RunRule(string p_rule, object[] p_args)
		{
			MethodInfo[] methods = GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance)
				.Where(m => m.Name == p_rule && m.ReturnType == typeof(Result)).ToArray();
			MethodInfo withArgs = methods.FirstOrDefault(m => m.GetParameters().Length == 1 && m.GetParameters()[0].ParameterType == typeof(object[]));
			MethodInfo exact = methods.FirstOrDefault(m => m.GetParameters().Length == p_args.Length && p_args.Length > 0 && withArgs != m);
			MethodInfo plain = methods.FirstOrDefault(m => m.GetParameters().Length == 0);
			if (exact != null)
				return Invoke(exact, p_args);
			if (withArgs != null && (p_args.Length > 0 || plain == null))
				return Invoke(withArgs, new object[] { p_args });
			if (plain != null)
				return Invoke(plain, new object[0]);
			return new Result(this, 0, ResultSeverity.Error, "The applet " + GetType().Name + " has no rule " + p_rule + ".");
		}

		private Result Invoke(MethodInfo p_method, object[] p_args)
		{
			try
			{
				return (Result)p_method.Invoke(this, p_args) ?? Result.Success;
			}
			catch (TargetInvocationException e)
			{
				return new Result(this, 0, ResultSeverity.Error, e.InnerException.Message, e.InnerException);
			}
		}

		/// <summary>The page that shows this applet in this request, else the page being processed.</summary>
		private Controls.Page ShowingPage
		{
			get { return CurrentPage ?? Controls.Page.Current; }
		}

		protected virtual string PageUrl
		{
			get { return null; }
		}

		/// <summary>The folder of the pages, app-relative.</summary>
		protected string PagePath
		{
			get { return "~"; }
		}

		protected Controls.Page Page
		{
			get { return CurrentPage; }
		}

		protected PageValidationMode PageValidationMode { get; set; }

		protected bool IsClean { get; set; }

		protected IAccessUser CurrentUser
		{
			get { return _user; }
		}

		protected internal ComponentList.ComponentList CompList
		{
			get { return _compList; }
		}

		/// <summary>Forgets what the platform keeps of the applet's controls; overrides clear their own state values first.</summary>
		protected virtual void CleanUpStateSettings()
		{
			ControlStates.Clear();
		}

		protected virtual Result SetDefaultValues()
		{
			return Result.Success;
		}

		/// <summary>Runs the first time the applet's page is shown.</summary>
		protected virtual Result InitialLoad()
		{
			return Result.Success;
		}

		/// <summary>Runs InitialLoad when the page is shown the first time since it was opened.</summary>
		internal Result RunInitialLoad(string p_pagePath)
		{
			return PendingLoads.Remove(p_pagePath) ? InitialLoad() : Result.Success;
		}

		private void Opened(string p_pageUrl)
		{
			PendingLoads.Add(VirtualPathUtility.ToAppRelative(p_pageUrl));
		}

		public virtual Result InitView()
		{
			return SetViewPage(PageUrl);
		}

		public virtual Result DefaultSaveRule()
		{
			return Result.Success;
		}

		protected void SaveStateValue(string p_name, object p_value)
		{
			_state[p_name] = p_value;
		}

		protected object GetStateValue(string p_name)
		{
			object value;
			return _state.TryGetValue(p_name, out value) ? value : null;
		}

		protected void ClearStateValue(string p_name)
		{
			_state.Remove(p_name);
		}

		protected IComponent NewComponent(string p_moniker, IAccessUser p_user)
		{
			return ServerApplication.NewComponent(p_moniker, p_user);
		}

		protected IComponent NewComponent(string p_moniker, IUserInfo p_userInfo)
		{
			return ServerApplication.NewComponent(p_moniker, p_userInfo);
		}

		/// <summary>Names the page that shows the applet; the launcher goes there.</summary>
		protected Result SetViewPage(string p_pageUrl)
		{
			ViewUrl = p_pageUrl;
			Opened(p_pageUrl);
			return Result.Success;
		}

		protected Result SetViewTabTitle(string p_title)
		{
			Title = p_title;
			return Result.Success;
		}

		/// <summary>Loads a user control into a container of the page; the container keeps it on later requests.</summary>
		protected Result SwapView(string p_containerId, string p_pageUrl)
		{
			UserControlContainer container = FindControl(p_containerId) as UserControlContainer;
			if (container == null)
				return new Result(this, 5, ResultSeverity.Error, "No container " + p_containerId + " on the page.");
			container.Swap(p_pageUrl);
			return Result.Success;
		}

		/// <summary>
		/// Shows the applet's page: in a modal window over the page being processed, or, when no
		/// page of the platform is being processed (the launcher), in its place.
		/// </summary>
		protected Result OpenModalWindow(string p_pageUrl, int p_width, int p_height, string p_title)
		{
			Controls.Page page = Controls.Page.Current;
			if (page == null)
				return SetViewPage(p_pageUrl);
			Opened(p_pageUrl);
			page.OpenWindow(Controls.Page.AppletUrl(VirtualPathUtility.ToAbsolute(p_pageUrl), Id), p_width, p_height, p_title, Id);
			return Result.Success;
		}

		/// <summary>Creates a child applet, which calls back p_onClose when its window closes, and calls its InitView with the arguments.</summary>
		protected Result CallChildApplet(string p_appletMoniker, EventDelegate p_onClose, params object[] p_initViewArgs)
		{
			VisualApplet child = Create(p_appletMoniker, p_onClose);
			if (child == null)
				return new Result(this, 0, ResultSeverity.Error, "No applet " + p_appletMoniker + ".");
			return child.CallInitView(p_initViewArgs ?? new object[0]);
		}

		protected Result OpenMessageBox(string p_message, CmdShowMessageBox.MessageBoxType p_type)
		{
			return OpenMessageBox(p_message, p_type, null);
		}

		/// <summary>Shows a message box; the button the user presses ("Yes", "No", "OK", "Cancel") is passed to p_onClose.</summary>
		protected Result OpenMessageBox(string p_message, CmdShowMessageBox.MessageBoxType p_type, EventDelegate p_onClose, params CmdShowMessageBox.MessageBoxButton[] p_defaultButtons)
		{
			MessageBoxCallback = p_onClose;
			return ShowingPage.AddCommand(new CmdShowMessageBox(p_message, p_type, p_onClose != null));
		}

		protected void OpenErrorBox(Exception p_exception)
		{
			OpenMessageBox(p_exception.Message, CmdShowMessageBox.MessageBoxType.Stop);
		}

		/// <summary>The control of the page with this id or client id.</summary>
		protected Control FindControl(string p_controlId)
		{
			return ShowingPage == null ? null : ShowingPage.Find(p_controlId);
		}

		/// <summary>The client id of the control, under which commands and lookups find it; the id itself when it is not on the page.</summary>
		protected string GetDecoratedName(string p_controlId)
		{
			Control control = FindControl(p_controlId);
			return control != null ? control.ClientID : p_controlId;
		}

		protected object GetControlValue(string p_controlId)
		{
			return ValueBinder.GetValue(FindControl(p_controlId));
		}

		/// <summary>The value of the control whose id is the text, else of the first whose id contains it.</summary>
		protected object GetControlValueContaining(string p_controlIdPart)
		{
			return ShowingPage == null ? null : ValueBinder.GetValue(ShowingPage.FindContaining(p_controlIdPart));
		}

		protected T GetControlValueContaining<T>(string p_controlIdPart)
		{
			object value = GetControlValueContaining(p_controlIdPart);
			return value is T ? (T)value : default(T);
		}

		protected Result SetControlValue(string p_controlId, object p_value)
		{
			ValueBinder.SetValue(FindControl(p_controlId), p_value);
			return Result.Success;
		}

		/// <summary>Shows a message at each required field that is empty and each typed field whose text is not of its type.</summary>
		protected bool ValidatePageControls()
		{
			return PageValidationMode == PageValidationMode.None || ShowingPage.ValidateControls();
		}

		/// <summary>Applies the user's grid preferences; the local user has none.</summary>
		protected void ApplyPreferences()
		{
		}

		protected string LoadLocalString(string p_key)
		{
			return ServerApplication.Strings.LoadLocalString(p_key);
		}

		protected string LoadLocalString(string p_key, Type p_resourceOwner)
		{
			return ServerApplication.Strings.LoadLocalString(p_key);
		}

		protected string LoadLocalString(string p_key, Type p_resourceOwner, string[] p_args)
		{
			return ServerApplication.Strings.LoadLocalString(p_key, this, p_args);
		}

		/// <summary>Asks the window of this applet to close; the opening page then runs the close (see Page).</summary>
		internal Result RequestClose(string p_closeRuleId, bool p_save, object[] p_results)
		{
			PendingClose = new CloseRequest { RuleId = p_closeRuleId, Save = p_save, Results = p_results ?? new object[0] };
			Controls.Page page = Controls.Page.Current;
			if (page != null)
				page.CloseWindow(Id);
			return Result.Success;
		}

		/// <summary>
		/// Runs in the opener's request once the window of the applet p_closedId closed: a window
		/// saved with a rule runs the rule here; a child applet is dropped and, saved, calls back.
		/// </summary>
		internal Result WindowClosed(string p_closedId)
		{
			VisualApplet closed = Find(HttpContext.Current.Session, p_closedId);
			if (closed == null)
				return Result.Success;
			CloseRequest request = closed.PendingClose;
			closed.PendingClose = null;
			if (closed != this)
				closed.Remove();
			if (request == null || !request.Save)
				return Result.Success;
			if (request.RuleId != null)
				return RunRule(request.RuleId, request.Results);
			return closed != this && closed.OnClose != null ? closed.OnClose(request.Results) : Result.Success;
		}

		internal class CloseRequest
		{
			public string RuleId;
			public bool Save;
			public object[] Results;
		}
	}

	/// <summary>What a child applet knows of itself.</summary>
	public class AppletContext
	{
		internal AppletContext(string p_instanceId, Moniker p_moniker)
		{
			InstanceId = p_instanceId;
			Moniker = p_moniker;
		}

		public string InstanceId { get; private set; }

		public Moniker Moniker { get; private set; }
	}

	/// <summary>An applet opened by another in a modal window; closing it calls back the opener.</summary>
	public class ChildVisualApplet : VisualApplet
	{
		protected AppletContext VContext
		{
			get { return new AppletContext(Id, new Moniker(GetType().FullName)); }
		}

		/// <summary>Asks for the component values to be shown in the window; they are shown on every render.</summary>
		protected bool PerformToWindow { get; set; }

		/// <summary>Closes the window without saving.</summary>
		public virtual Result DefaultCloseRule()
		{
			return CloseModalView(false);
		}

		public virtual Result DefaultLoadRule()
		{
			return Result.Success;
		}

		public virtual Result DefaultSelectRule()
		{
			return Result.Success;
		}

		/// <summary>Closes the window and passes the results to the opener's callback.</summary>
		protected Result CloseModalView(params object[] p_results)
		{
			return RequestClose(null, true, p_results);
		}

		/// <summary>Closes the window; when p_save is set, the opener's callback gets the results.</summary>
		protected Result CloseModalView(bool p_save, params object[] p_results)
		{
			return RequestClose(null, p_save, p_results);
		}

		/// <summary>Closes the window, running the rule with the results on the page that opened it.</summary>
		protected Result CloseModalView(string p_closeRuleId, params object[] p_results)
		{
			return RequestClose(p_closeRuleId, true, p_results);
		}

		protected Result CloseView(bool p_save)
		{
			return RequestClose(null, p_save, null);
		}
	}
}
