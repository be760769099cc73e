// Stand-in for the platform's page commands: an applet queues them (Page.AddCommand) and the page
// applies them to its controls after the rule ran, before it renders.
using System.Web.UI;
using System.Web.UI.WebControls;

namespace Welririx.UI.Web.Controls
{
	public abstract class PageCommand
	{
		internal abstract void Apply(Page p_page);
	}

	/// <summary>Sets a control's "visible", "enabled" or "required" attribute (any case).</summary>
	public class CmdSetControlAttribute : PageCommand
	{
		private readonly string _controlId;
		private readonly string _attribute;
		private readonly bool _value;

		public CmdSetControlAttribute(string p_controlId, string p_attribute, bool p_value)
		{
			_controlId = p_controlId;
			_attribute = p_attribute;
			_value = p_value;
		}

		internal override void Apply(Page p_page)
		{
			Control control = p_page.Find(_controlId);
			if (control == null)
				return;
			switch (_attribute.ToLowerInvariant())
			{
				case "visible":
					control.Visible = _value;
					break;
				case "enabled":
					if (control is WebControl)
						((WebControl)control).Enabled = _value;
					break;
				case "required":
					if (control is EditBox)
						((EditBox)control).Required = _value;
					break;
			}
		}
	}

	/// <summary>Sets a control's value; binding leaves it as set.</summary>
	public class CmdSetControlValue : PageCommand
	{
		private readonly string _controlId;
		private readonly string _value;

		public CmdSetControlValue(string p_controlId, string p_value)
		{
			_controlId = p_controlId;
			_value = p_value;
		}

		internal override void Apply(Page p_page)
		{
			Control control = p_page.Find(_controlId);
			if (control is ITextControl && !(control is IValueControl))
				((ITextControl)control).Text = _value;
			else if (control != null)
				ValueBinder.SetValue(control, _value);
		}
	}

	/// <summary>Shows a message beside a control (at the top of the page when the control is not shown).</summary>
	public class CmdSetValidationMsg : PageCommand
	{
		private readonly string _controlId;
		private readonly string _message;

		public CmdSetValidationMsg(string p_controlId, string p_message)
		{
			_controlId = p_controlId;
			_message = p_message;
		}

		internal override void Apply(Page p_page)
		{
			p_page.ShowValidationMessage(_controlId, _message);
		}
	}

	/// <summary>Shows a message at the top of the page.</summary>
	public class CmdSetPageLevelMsg : PageCommand
	{
		private readonly string _message;

		public CmdSetPageLevelMsg(string p_title, string p_message, bool p_flag)
		{
			_message = p_message;
		}

		internal override void Apply(Page p_page)
		{
			p_page.ShowPageMessage(_message);
		}
	}

	public class CmdSetFocus : PageCommand
	{
		private readonly string _controlId;

		public CmdSetFocus(string p_controlId)
		{
			_controlId = p_controlId;
		}

		internal override void Apply(Page p_page)
		{
			p_page.Focus(_controlId);
		}
	}

	/// <summary>Disables or enables one of the page's buttons.</summary>
	public class CmdSetInternalButtonDisabled : PageCommand
	{
		private readonly string _buttonId;
		private readonly bool _disabled;

		public CmdSetInternalButtonDisabled(string p_buttonId, bool p_disabled)
		{
			_buttonId = p_buttonId;
			_disabled = p_disabled;
		}

		internal override void Apply(Page p_page)
		{
			WebControl button = p_page.Find(_buttonId) as WebControl;
			if (button != null)
				button.Enabled = !_disabled;
		}
	}

	/// <summary>Adds a node to a tree under a parent node.</summary>
	public class CmdAddTreeNode : PageCommand
	{
		private readonly string _treeId;
		private readonly string _parentNodeId;
		private readonly TreeNodeWeb _node;

		public CmdAddTreeNode(string p_treeId, string p_parentNodeId, TreeNodeWeb p_node)
		{
			_treeId = p_treeId;
			_parentNodeId = p_parentNodeId;
			_node = p_node;
		}

		internal override void Apply(Page p_page)
		{
			Tree tree = p_page.Find(_treeId) as Tree;
			if (tree != null)
				tree.AddNode(_parentNodeId, _node);
		}
	}

	/// <summary>Gives a tree node its context menu.</summary>
	public class CmdAddTreeContextMenuCommands : PageCommand
	{
		private readonly string _treeId;
		private readonly string _nodeId;
		private readonly MenuCommandCollection _commands;

		public CmdAddTreeContextMenuCommands(string p_treeId, string p_nodeId, bool p_replace, MenuCommandCollection p_commands)
		{
			_treeId = p_treeId;
			_nodeId = p_nodeId;
			_commands = p_commands;
		}

		internal override void Apply(Page p_page)
		{
			Tree tree = p_page.Find(_treeId) as Tree;
			if (tree != null)
				tree.SetMenu(_nodeId, _commands);
		}
	}

	/// <summary>Removes a tree node with the nodes under it.</summary>
	public class CmdTreeDeleteNode : PageCommand
	{
		private readonly string _treeId;
		private readonly string _nodeId;

		public CmdTreeDeleteNode(string p_treeId, string p_nodeId)
		{
			_treeId = p_treeId;
			_nodeId = p_nodeId;
		}

		internal override void Apply(Page p_page)
		{
			Tree tree = p_page.Find(_treeId) as Tree;
			if (tree != null)
				tree.DeleteNode(_nodeId);
		}
	}

	/// <summary>Removes the nodes under a tree node so that they load again.</summary>
	public class CmdResetNode : PageCommand
	{
		private readonly string _treeId;
		private readonly string _nodeId;

		public CmdResetNode(string p_treeId, string p_nodeId)
		{
			_treeId = p_treeId;
			_nodeId = p_nodeId;
		}

		internal override void Apply(Page p_page)
		{
			Tree tree = p_page.Find(_treeId) as Tree;
			if (tree != null)
				tree.ResetNode(_nodeId);
		}
	}

	/// <summary>Shows a message box (VisualApplet.OpenMessageBox).</summary>
	public class CmdShowMessageBox : PageCommand
	{
		public enum MessageBoxType
		{
			Alert,
			OK,
			Question,
			Stop,
			Warning,
			YesNo,
			YesNoCancel,
		}

		public enum MessageBoxButton
		{
			Yes,
			No,
			YesNo,
		}

		private readonly string _message;
		private readonly MessageBoxType _type;
		private readonly bool _hasCallback;

		internal CmdShowMessageBox(string p_message, MessageBoxType p_type, bool p_hasCallback)
		{
			_message = p_message;
			_type = p_type;
			_hasCallback = p_hasCallback;
		}

		internal override void Apply(Page p_page)
		{
			p_page.ShowMessageBox(_message, _type, _hasCallback);
		}
	}
}
