// Stand-in for the platform's tree control: its nodes are kept on the server with the applet
// between requests. Clicking a node posts the tree's ClickRule, expanding a node whose children
// are not loaded posts its ExpandRule, and a node's context menu commands post their rules; each
// with the node as the acting node (__node).
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using PlatformPage = Welririx.UI.Web.Controls.Page;

namespace Welririx.UI.Web.Controls
{
	public class TreeNodeWeb
	{
		public TreeNodeWeb(string p_nodeId, string p_text)
		{
			NodeId = p_nodeId;
			Text = p_text;
		}

		internal string NodeId { get; private set; }

		internal string Text { get; set; }

		/// <summary>The parent node; null on the top level.</summary>
		internal string ParentId { get; set; }

		internal List<MenuCommand> Menu = new List<MenuCommand>();

		/// <summary>Shows the node as expandable before its children are loaded.</summary>
		public bool MightHaveChildren { get; set; }

		/// <summary>The name of the node's icon.</summary>
		public string IconUrl { get; set; }
	}

	/// <summary>The node a user acted on, and the selected nodes.</summary>
	public class TreeSelectionState
	{
		private readonly List<string> _selectedNodeIds = new List<string>();

		public string ActionNodeId { get; internal set; }

		public List<string> SelectedNodeIds
		{
			get { return _selectedNodeIds; }
		}
	}

	/// <summary>A command of a context menu: its text and the rule it posts.</summary>
	public class MenuCommand : Control
	{
		public MenuCommand()
		{
		}

		public MenuCommand(string p_text, string p_ruleId)
		{
			Text = p_text;
			RuleId = p_ruleId;
		}

		public string Text { get; set; }

		public string RuleId { get; set; }

		public int ViewAccessId { get; set; }

		/// <summary>A command shows in the menu it belongs to, not where it is declared.</summary>
		protected override void Render(HtmlTextWriter p_writer)
		{
		}
	}

	public class MenuCommandCollection : IEnumerable
	{
		private readonly List<MenuCommand> _commands = new List<MenuCommand>();

		public void Add(MenuCommand p_command)
		{
			_commands.Add(p_command);
		}

		public IEnumerator GetEnumerator()
		{
			return _commands.GetEnumerator();
		}
	}

	public class Tree : WebControl
	{
		private string _postedNode;

		public Tree() : base(HtmlTextWriterTag.Div)
		{
			CssClass = "w-tree";
		}

		/// <summary>The rule posted when a node is clicked.</summary>
		public string ClickRule { get; set; }

		/// <summary>The rule posted when a node whose children are not loaded is expanded.</summary>
		public string ExpandRule { get; set; }

		private class Model
		{
			public readonly List<TreeNodeWeb> Nodes = new List<TreeNodeWeb>();
			public string Selected = "";
		}

		private Model Nodes
		{
			get { return ((PlatformPage)Page).Applet.ControlState(this, () => new Model()); }
		}

		/// <summary>Takes the node the request acted on; it becomes the selected node.</summary>
		internal void Posted(string p_nodeId)
		{
			_postedNode = p_nodeId;
			if (!string.IsNullOrEmpty(p_nodeId))
				Nodes.Selected = p_nodeId;
		}

		internal string SelectedNodeId
		{
			get { return Nodes.Selected; }
		}

		internal TreeSelectionState SelectionState
		{
			get
			{
				TreeSelectionState state = new TreeSelectionState { ActionNodeId = string.IsNullOrEmpty(_postedNode) ? Nodes.Selected : _postedNode };
				state.SelectedNodeIds.Add(Nodes.Selected);
				return state;
			}
		}

		internal void Select(TreeSelectionState p_state)
		{
			Nodes.Selected = p_state.SelectedNodeIds.LastOrDefault() ?? "";
		}

		private TreeNodeWeb Node(string p_nodeId)
		{
			return Nodes.Nodes.FirstOrDefault(n => n.NodeId == p_nodeId);
		}

		/// <summary>Adds a node under a parent; a parent that is not a node (e.g. "Root") means the top level. A node already there takes the new text.</summary>
		internal void AddNode(string p_parentNodeId, TreeNodeWeb p_node)
		{
			TreeNodeWeb node = Node(p_node.NodeId);
			if (node != null)
			{
				node.Text = p_node.Text;
				node.IconUrl = p_node.IconUrl;
				node.MightHaveChildren = p_node.MightHaveChildren;
				return;
			}
			p_node.ParentId = Node(p_parentNodeId) != null ? p_parentNodeId : null;
			Nodes.Nodes.Add(p_node);
		}

		internal void SetMenu(string p_nodeId, MenuCommandCollection p_commands)
		{
			TreeNodeWeb node = Node(p_nodeId);
			if (node != null)
				node.Menu = p_commands.Cast<MenuCommand>().ToList();
		}

		/// <summary>Removes a node and the nodes under it.</summary>
		internal void DeleteNode(string p_nodeId)
		{
			RemoveChildren(p_nodeId);
			Nodes.Nodes.RemoveAll(n => n.NodeId == p_nodeId);
		}

		/// <summary>Removes the nodes under a node, so that they load again; the tree's root id, "Root", resets the whole tree, and an id that is not a node changes nothing.</summary>
		internal void ResetNode(string p_nodeId)
		{
			if (p_nodeId == "Root")
				Nodes.Nodes.Clear();
			else
				RemoveChildren(p_nodeId);
		}

		private void RemoveChildren(string p_nodeId)
		{
			foreach (TreeNodeWeb child in Nodes.Nodes.Where(n => n.ParentId == p_nodeId).ToList())
				DeleteNode(child.NodeId);
		}

		protected override void RenderContents(HtmlTextWriter p_writer)
		{
			RenderLevel(p_writer, null);
		}

		private void RenderLevel(HtmlTextWriter p_writer, string p_parentId)
		{
			List<TreeNodeWeb> nodes = Nodes.Nodes.Where(n => n.ParentId == p_parentId).ToList();
			if (nodes.Count == 0)
				return;
			p_writer.Write("<ul>");
			foreach (TreeNodeWeb node in nodes)
			{
				string id = HttpUtility.JavaScriptStringEncode(node.NodeId);
				bool loaded = Nodes.Nodes.Any(n => n.ParentId == node.NodeId);
				p_writer.Write("<li data-node=\"" + HttpUtility.HtmlAttributeEncode(node.NodeId) + "\">");
				if (loaded)
					p_writer.Write("<span class=\"w-exp\" onclick=\"Welririx.toggle(this)\">&#8722;</span>");
				else if (node.MightHaveChildren)
					p_writer.Write("<span class=\"w-exp\" onclick=\"Welririx.post('" + ExpandRule + "', '" + id + "')\">+</span>");
				else
					p_writer.Write("<span class=\"w-exp\"></span>");
				p_writer.Write("<span class=\"w-icon w-icon-" + HttpUtility.HtmlAttributeEncode(node.IconUrl) + "\"></span>");
				string menu = node.Menu.Count > 0 ? " oncontextmenu=\"return Welririx.menu(this)\"" : "";
				p_writer.Write("<a href=\"#\" class=\"w-node" + (node.NodeId == Nodes.Selected ? " w-selected" : "") + "\" onclick=\"Welririx.post('" + ClickRule + "', '" + id + "'); return false;\""
					+ menu + ">" + HttpUtility.HtmlEncode(node.Text) + "</a>");
				if (node.Menu.Count > 0)
				{
					p_writer.Write("<a href=\"#\" class=\"w-menubutton\" title=\"Menu\" onclick=\"return Welririx.menu(this)\">&#9662;</a><ul class=\"w-menu\">");
					foreach (MenuCommand command in node.Menu)
						p_writer.Write("<li><a href=\"#\" data-rule=\"" + command.RuleId + "\" onclick=\"Welririx.post('" + command.RuleId + "', '" + id + "'); return false;\">"
							+ HttpUtility.HtmlEncode(command.Text) + "</a></li>");
					p_writer.Write("</ul>");
				}
				RenderLevel(p_writer, node.NodeId);
				p_writer.Write("</li>");
			}
			p_writer.Write("</ul>");
		}
	}
}
