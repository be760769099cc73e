// Stand-in for the platform's popup applets: the results a dialog closes with, and the search
// applet. A search applet shows the criteria page (an .ascx of the program) on its search page
// (Search.axd, Web.config), under the naming container "SearchEdit"; a search loads the
// collection of the criteria's business object ("Welririx.<family>.<Entity>Collection") with the
// criteria and lists its items in the page's grid gdSearchResults; choosing one closes the window
// with the grid's state.
using System;
using System.Data;
using System.Linq;
using System.Reflection;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using Welririx.Core;
using Welririx.Core.Business;
using Welririx.Core.Data;
using Welririx.UI.Web.Controls;

namespace Welririx.UI.Web.Popup
{
	/// <summary>How a dialog was closed.</summary>
	public enum ViewDialogResults
	{
		Save,
	}

	public class SearchApplet : ChildVisualApplet
	{
		private const string _RESULTSGrid = "gdSearchResults";
		private string _collectionMoniker;

		/// <summary>The criteria page shown on the search page.</summary>
		internal string CriteriaUrl { get; private set; }

		/// <summary>Opens the search page with the criteria page; the flags are the platform's display options.</summary>
		protected Result InitView(bool p_p1, bool p_p2, string p_pageUrl)
		{
			return InitView(p_p1, p_p2, p_pageUrl, new DBOperativeCollection());
		}

		protected Result InitView(bool p_p1, bool p_p2, string p_pageUrl, DBOperativeCollection p_operatives)
		{
			CriteriaUrl = p_pageUrl;
			_collectionMoniker = p_operatives.CollectionMoniker;
			return OpenModalWindow(PagePath + "/Search.axd", 600, 420, "Search");
		}

		public virtual Result PerformSearch()
		{
			return PerformSearch(new DBOperativeCollection(), true);
		}

		/// <summary>Lists the items that match the criteria: a row each, a cell per simple property of the item's interfaces.</summary>
		protected Result PerformSearch(DBOperativeCollection p_operatives, bool p_flag)
		{
			_collectionMoniker = p_operatives.CollectionMoniker ?? _collectionMoniker;
			ISearchable items = _collectionMoniker == null ? null : ServerApplication.NewObject(_collectionMoniker) as ISearchable;
			DataTable results = new DataTable();
			Result result = items == null ? Result.Success : items.Load(p_operatives);
			foreach (object item in items ?? (System.Collections.IEnumerable)new object[0])
			{
				PropertyInfo[] properties = item.GetType().GetInterfaces().Where(i => typeof(IComponent).IsAssignableFrom(i) && i != typeof(IComponent))
					.SelectMany(i => i.GetProperties()).Where(p => p.CanRead && (p.PropertyType.IsPrimitive || p.PropertyType.IsEnum || p.PropertyType == typeof(string)
					|| p.PropertyType == typeof(DateTime) || p.PropertyType == typeof(decimal))).GroupBy(p => p.Name).Select(g => g.First()).ToArray();
				foreach (PropertyInfo property in properties.Where(p => !results.Columns.Contains(p.Name)))
					results.Columns.Add(property.Name);
				results.Rows.Add(properties.Select(p => (object)ValueBinder.Format(p.GetValue(item, null))).ToArray());
			}
			Grid grid = FindControl(_RESULTSGrid) as Grid;
			return grid == null ? result : result + grid.AddData(results);
		}

		/// <summary>Closes the window with the chosen row.</summary>
		public override Result DefaultSelectRule()
		{
			GridState results = (GridState)GetControlValue(_RESULTSGrid);
			return results == null || results.SelectedRows.Count == 0 ? Result.Success : CloseModalView(results);
		}
	}

	/// <summary>The search page: the applet's criteria page under the naming container "SearchEdit".</summary>
	public class SearchPage : BuiltPage
	{
		protected override void Build(HtmlForm p_form)
		{
			SearchApplet applet = Applet as SearchApplet;
			if (applet == null)
				return;
			Control criteria = LoadControl(applet.CriteriaUrl);
			criteria.ID = "SearchEdit";
			p_form.Controls.Add(criteria);
		}
	}
}
