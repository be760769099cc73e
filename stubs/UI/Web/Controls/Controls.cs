// Stand-in for the platform's controls. A control with a value can be bound ("Bind": a component
// of the applet's CompList and a property path) and can post a rule when the user changes it
// (ChangeRule / ClickRule / Rule); its validation message shows beside it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Welririx.Core;
using PlatformPage = Welririx.UI.Web.Controls.Page;

namespace Welririx.UI.Web.Controls
{
	/// <summary>A control whose value the applet reads and sets, and that a component property can be bound to.</summary>
	internal interface IValueControl
	{
		string Bind { get; }

		object Value { get; set; }

		/// <summary>The value this request posted for the control; null when it posted none.</summary>
		string PostedText(HttpRequest p_request);
	}

	internal static class Rules
	{
		internal static string Post(string p_rule)
		{
			return "Welririx.post('" + p_rule + "')";
		}

		internal static void RenderLabel(HtmlTextWriter p_writer, Control p_control, string p_label, int p_width, bool p_required)
		{
			if (!string.IsNullOrEmpty(p_label))
				p_writer.Write("<label class=\"w-label\" for=\"" + p_control.ClientID + "\"" + (p_width > 0 ? " style=\"width:" + p_width + "px\"" : "")
					+ ">" + HttpUtility.HtmlEncode(p_label) + (p_required ? " *" : "") + "</label>");
		}
	}

	public class EditBox : TextBox, IValueControl
	{
		public enum TextFormats
		{
			None,
			DecimalDefault,
			MonthDay,
			PatternMask,
		}

		public string Bind { get; set; }

		/// <summary>The caption shown before the box.</summary>
		public string Label { get; set; }

		/// <summary>The rule posted when the text changes.</summary>
		public string ChangeRule { get; set; }

		public bool Required
		{
			get { return (bool)(ViewState["Required"] ?? false); }
			set { ViewState["Required"] = value; }
		}

		public TextFormats FormatType
		{
			get { return (TextFormats)(ViewState["FormatType"] ?? TextFormats.None); }
			set { ViewState["FormatType"] = value; }
		}

		/// <summary>The input mask, '#' standing for a digit, e.g. "##/##".</summary>
		public string MaskFormat
		{
			get { return (string)ViewState["MaskFormat"]; }
			set { ViewState["MaskFormat"] = value; }
		}

		/// <summary>The width of the caption, in pixels.</summary>
		public int LabelOffset
		{
			get { return (int)(ViewState["LabelOffset"] ?? 0); }
			set { ViewState["LabelOffset"] = value; }
		}

		/// <summary>The offset of the field from its place, as a CSS length.</summary>
		public string Left
		{
			get { return (string)ViewState["Left"]; }
			set { ViewState["Left"] = value; }
		}

		/// <summary>A month/day or masked box: the applet formats and reads its text itself, so binding leaves it alone.</summary>
		internal bool Masked
		{
			get { return FormatType == TextFormats.MonthDay || FormatType == TextFormats.PatternMask; }
		}

		object IValueControl.Value
		{
			get { return Text; }
			set { Text = ValueBinder.Format(value); }
		}

		string IValueControl.PostedText(HttpRequest p_request)
		{
			return p_request.Form[UniqueID];
		}

		protected override void AddAttributesToRender(HtmlTextWriter p_writer)
		{
			base.AddAttributesToRender(p_writer);
			if (!string.IsNullOrEmpty(ChangeRule))
				p_writer.AddAttribute("onchange", Rules.Post(ChangeRule));
			if (!string.IsNullOrEmpty(MaskFormat))
				p_writer.AddAttribute("placeholder", MaskFormat.Replace('#', '_'));
		}

		protected override void Render(HtmlTextWriter p_writer)
		{
			p_writer.Write("<span class=\"w-field\"" + (string.IsNullOrEmpty(Left) ? "" : " style=\"margin-left:" + Left + "\"") + ">");
			Rules.RenderLabel(p_writer, this, Label, LabelOffset, Required);
			base.Render(p_writer);
			PlatformPage.RenderMessage(p_writer, this);
			p_writer.Write("</span>");
		}
	}

	public class CheckBox : System.Web.UI.WebControls.CheckBox, IValueControl
	{
		public string Bind { get; set; }

		/// <summary>The rule posted when the box is clicked.</summary>
		public string ClickRule { get; set; }

		object IValueControl.Value
		{
			get { return Checked; }
			set { Checked = value is bool ? (bool)value : Converter.CastToString(value).Equals("true", StringComparison.OrdinalIgnoreCase); }
		}

		/// <summary>A box that was shown enabled posts a value only when it is checked.</summary>
		string IValueControl.PostedText(HttpRequest p_request)
		{
			Checked = p_request.Form[UniqueID] != null;
			return Checked ? "true" : "false";
		}

		protected override void OnPreRender(EventArgs e)
		{
			base.OnPreRender(e);
			if (!string.IsNullOrEmpty(ClickRule))
				InputAttributes["onclick"] = Rules.Post(ClickRule);
		}

		protected override void Render(HtmlTextWriter p_writer)
		{
			p_writer.Write("<span class=\"w-field w-check\">");
			base.Render(p_writer);
			PlatformPage.RenderMessage(p_writer, this);
			p_writer.Write("</span>");
		}
	}

	/// <summary>An item of a drop-down box.</summary>
	public class DropDownItem
	{
		public DropDownItem()
		{
		}

		public DropDownItem(string p_text, string p_value, string p_imageUrl)
		{
			Text = p_text;
			Value = p_value;
		}

		public string Text { get; set; }

		public string Value { get; set; }

		/// <summary>A drop-down box lists an item as a ListItem.</summary>
		public static implicit operator ListItem(DropDownItem p_item)
		{
			return new ListItem(p_item.Text, p_item.Value);
		}
	}

	public class DropDownBox : DropDownList, IValueControl
	{
		public string Bind { get; set; }

		public string Label { get; set; }

		/// <summary>The rule posted when the selection changes.</summary>
		public string ChangeRule { get; set; }

		/// <summary>Adds an item; an item of a value the list already holds replaces it in its place, so a reload lists each value once and keeps the selection.</summary>
		public void AddItem(DropDownItem p_item)
		{
			ListItem held = Items.FindByValue(p_item.Value ?? "");
			if (held == null)
				Items.Add(p_item);
			else
				held.Text = p_item.Text;
		}

		/// <summary>Selects the item of the value; a value that no item has leaves none selected, shown as an empty choice.</summary>
		public override string SelectedValue
		{
			get { return SelectedItem != null ? SelectedItem.Value : ""; }
			set
			{
				ClearSelection();
				ListItem item = Items.FindByValue(value ?? "");
				if (item != null)
					item.Selected = true;
			}
		}

		/// <summary>The selected item; with none selected, the first of an unbound box (as a browser shows it).</summary>
		public override ListItem SelectedItem
		{
			get { return Items.Cast<ListItem>().FirstOrDefault(i => i.Selected) ?? (string.IsNullOrEmpty(Bind) ? Items.Cast<ListItem>().FirstOrDefault() : null); }
		}

		public string SelectedText
		{
			get { return SelectedItem != null ? SelectedItem.Text : ""; }
			set
			{
				ClearSelection();
				ListItem item = Items.FindByText(value ?? "");
				if (item != null)
					item.Selected = true;
			}
		}

		/// <summary>The value selected by default.</summary>
		public string DefaultValue
		{
			get { return (string)ViewState["DefaultValue"]; }
			set
			{
				ViewState["DefaultValue"] = value;
				SelectedValue = value;
			}
		}

		/// <summary>An enum value selects the item of its name, else of its number.</summary>
		object IValueControl.Value
		{
			get { return SelectedValue; }
			set { SelectedValue = value is Enum && Items.FindByValue(ValueBinder.Format(value)) == null ? Convert.ToInt32(value).ToString() : ValueBinder.Format(value); }
		}

		string IValueControl.PostedText(HttpRequest p_request)
		{
			return p_request.Form[UniqueID];
		}

		protected override void AddAttributesToRender(HtmlTextWriter p_writer)
		{
			base.AddAttributesToRender(p_writer);
			if (!string.IsNullOrEmpty(ChangeRule))
				p_writer.AddAttribute("onchange", Rules.Post(ChangeRule));
			if (!ValueBinder.IsEnabled(this))
				p_writer.AddAttribute(HtmlTextWriterAttribute.Disabled, "disabled");
		}

		protected override void RenderContents(HtmlTextWriter p_writer)
		{
			ListItem selected = SelectedItem;
			if (selected == null)
				p_writer.Write("<option selected=\"selected\" value=\"\"></option>");
			foreach (ListItem item in Items)
				p_writer.Write("<option" + (item == selected ? " selected=\"selected\"" : "") + " value=\"" + HttpUtility.HtmlAttributeEncode(item.Value) + "\">"
					+ HttpUtility.HtmlEncode(item.Text) + "</option>");
		}

		protected override void Render(HtmlTextWriter p_writer)
		{
			p_writer.Write("<span class=\"w-field\">");
			Rules.RenderLabel(p_writer, this, Label, 0, false);
			base.Render(p_writer);
			PlatformPage.RenderMessage(p_writer, this);
			p_writer.Write("</span>");
		}
	}

	/// <summary>A set of radio buttons, one value selected.</summary>
	public class RadioButtonArray : RadioButtonList, IValueControl
	{
		public string Bind { get; set; }

		/// <summary>The rule posted when the selection changes.</summary>
		public string ClickRule { get; set; }

		object IValueControl.Value
		{
			get { return SelectedValue; }
			set
			{
				ClearSelection();
				ListItem item = Items.FindByValue(ValueBinder.Format(value));
				if (item != null)
					item.Selected = true;
			}
		}

		string IValueControl.PostedText(HttpRequest p_request)
		{
			return p_request.Form[UniqueID];
		}

		protected override void OnPreRender(EventArgs e)
		{
			base.OnPreRender(e);
			if (!string.IsNullOrEmpty(ClickRule))
				foreach (ListItem item in Items)
					item.Attributes["onclick"] = Rules.Post(ClickRule);
		}
	}

	public class Label : System.Web.UI.WebControls.Label, IValueControl
	{
		public string Bind { get; set; }

		object IValueControl.Value
		{
			get { return Text; }
			set { Text = ValueBinder.Format(value); }
		}

		string IValueControl.PostedText(HttpRequest p_request)
		{
			return null;
		}
	}

	/// <summary>A button that posts its rule.</summary>
	public class Button : System.Web.UI.WebControls.Button
	{
		public string Rule { get; set; }

		protected override void Render(HtmlTextWriter p_writer)
		{
			p_writer.Write("<input type=\"button\" class=\"w-button\" id=\"" + ClientID + "\" value=\"" + HttpUtility.HtmlAttributeEncode(Text) + "\""
				+ (ValueBinder.IsEnabled(this) ? " onclick=\"" + Rules.Post(Rule) + "\"" : " disabled=\"disabled\"") + " />");
		}
	}

	/// <summary>A piece of text.</summary>
	public class TextTemplate : Literal
	{
	}

	/// <summary>A titled area of controls.</summary>
	public class GroupArea : Panel
	{
	}

	/// <summary>A titled box of the page's layout.</summary>
	public class GroupBox : Panel
	{
	}

	/// <summary>The bar that holds a page's buttons.</summary>
	[ParseChildren(false), PersistChildren(true)]
	public class NavigationBar : WebControl
	{
		public NavigationBar() : base(HtmlTextWriterTag.Div)
		{
			CssClass = "w-navigation";
		}
	}

	/// <summary>Lays out its children side by side.</summary>
	[ParseChildren(false), PersistChildren(true)]
	public class Splitter : WebControl
	{
		public Splitter() : base(HtmlTextWriterTag.Div)
		{
			CssClass = "w-splitter";
		}
	}

	/// <summary>
	/// Holds the user control (.ascx) that the applet swapped in (SwapView) and keeps it on later
	/// requests; what the platform kept of the controls in the old one is forgotten.
	/// </summary>
	public class UserControlContainer : Control, INamingContainer
	{
		private VisualApplet Applet
		{
			get { return Page is PlatformPage ? ((PlatformPage)Page).Applet : null; }
		}

		protected override void OnInit(EventArgs e)
		{
			base.OnInit(e);
			object url;
			if (Applet != null && Applet.ControlStates.TryGetValue(ClientID, out url))
				LoadView((string)url);
		}

		internal void Swap(string p_url)
		{
			foreach (string key in Applet.ControlStates.Keys.Where(k => k.StartsWith(ClientID + "_")).ToList())
				Applet.ControlStates.Remove(key);
			Applet.ControlStates[ClientID] = p_url;
			Controls.Clear();
			LoadView(p_url);
		}

		private void LoadView(string p_url)
		{
			Control view = Page.LoadControl(p_url);
			view.ID = "view";
			Controls.Add(view);
		}
	}
}
