// Stand-in for the content module's binding editor: it lists the properties that the components
// of a business object (the moniker it is given) hold, "Component.Property", and hands the chosen
// one back to the applet that opened it (its UpdateBindAndType). Its page is built here and
// served at BindEditor.axd (Web.config).
using System;
using System.Data;
using System.Linq;
using System.Reflection;
using System.Web.UI.HtmlControls;
using Welririx.Core;
using Welririx.Core.Business;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;

namespace Welririx.Content.Editor
{
	public class BindEditorApplet : ChildVisualApplet
	{
		private const string _PROPERTIESGrid = "gdProperties";
		private string _controlId;
		private string _moniker;
		private string _type;

		/// <summary>Opens the editor on the business object p_moniker; the choice goes to the opener's control p_controlId.</summary>
		public Result InitView(string p_title, string p_moniker, string p_controlId, string p_openerInstanceId, string p_openerMoniker, string p_type,
			string p_openerPage, bool p_p8, string p_p9, string p_p10, string p_returnPage, bool p_p12, bool p_p13, bool p_p14, bool p_p15, bool p_p16, bool p_p17)
		{
			_moniker = p_moniker;
			_controlId = p_controlId;
			_type = p_type;
			return OpenModalWindow(PagePath + "/BindEditor.axd", 420, 300, p_title);
		}

		/// <summary>Lists each component property of the business object with the properties of that component.</summary>
		protected override Result InitialLoad()
		{
			DataTable properties = new DataTable();
			properties.Columns.Add("Bind");
			properties.Columns.Add("Type");
			object owner = ServerApplication.NewObject(_moniker);
			foreach (PropertyInfo child in owner == null ? new PropertyInfo[0] : owner.GetType().GetProperties().Where(p => typeof(IComponent).IsAssignableFrom(p.PropertyType)))
				foreach (PropertyInfo property in child.PropertyType.GetProperties().Where(p => !typeof(IComponent).IsAssignableFrom(p.PropertyType) && p.DeclaringType != typeof(Component)))
					properties.Rows.Add(child.Name + "." + property.Name, property.PropertyType.Name);
			return ((Grid)FindControl(_PROPERTIESGrid)).AddData(properties);
		}

		/// <summary>Hands the chosen property back to the opener and closes.</summary>
		public override Result DefaultSelectRule()
		{
			GridState grid = (GridState)GetControlValue(_PROPERTIESGrid);
			if (grid.SelectedRows.Count == 0)
				return Result.Success;
			string bind = Converter.CastToString(grid.SelectedRows[0].Cells["Bind"].Value);
			return CloseModalView("UpdateBindAndType", _controlId, "Text", bind, _moniker, _type, "", "", Converter.CastToString(grid.SelectedRows[0].Cells["Type"].Value));
		}
	}

	/// <summary>The binding editor's page: the property list and its buttons.</summary>
	public class BindEditorPage : BuiltPage
	{
		protected override void Build(HtmlForm p_form)
		{
			p_form.Controls.Add(new Grid { ID = "gdProperties", SelectMode = "Single", DblClickRule = "DefaultSelectRule", ColumnList = "Bind=Property;Type=Type" });
			NavigationBar buttons = new NavigationBar { ID = "nbButtons" };
			buttons.Controls.Add(new Button { ID = "btnSelect", Text = "Select", Rule = "DefaultSelectRule" });
			buttons.Controls.Add(new Button { ID = "btnCancel", Text = "Cancel", Rule = "DefaultCloseRule" });
			p_form.Controls.Add(buttons);
		}
	}
}
