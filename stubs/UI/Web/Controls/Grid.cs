// Stand-in for the platform's grid: a table of rows, either the DataTable the applet adds
// (AddData) or, for a grid bound to a collection of the applet's CompList (Bind), one row per
// item with a cell per column's bound property. Its columns, data, selection and edits are kept
// on the server with the applet between requests; the applet reads them as a GridState
// (GetControlValue). Rows are chosen with a radio button (SelectMode Single) or check boxes
// (Multi); a chosen row can post SelectRule, a double click DblClickRule, and an edited cell of
// an inline-edit grid OnRowChangeRuleId. A row's Edit link posts EditRule with the row's key, its
// Delete link DeleteRule with the key among the DeletedKeys.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Welririx.Core;
using Welririx.Core.Business;
using PlatformPage = Welririx.UI.Web.Controls.Page;

namespace Welririx.UI.Web.Controls
{
	public enum DataType
	{
		String,
		Integer,
		Decimal,
		Enum,
	}

	public class GridColumn
	{
		public GridColumn(string p_columnId, string p_caption)
		{
			ColumnId = p_columnId;
			Caption = p_caption;
			Enabled = true;
			CanUpdate = true;
		}

		internal string ColumnId { get; private set; }

		internal string Caption { get; private set; }

		public int Width { get; set; }

		/// <summary>The property of a bound collection's item that the column shows ("Component.Property").</summary>
		public string Bind { get; set; }

		public bool CanUpdate { get; set; }

		public bool Enabled { get; set; }

		public bool HideAlways { get; set; }

		public DataType DataType { get; set; }

		public EditBox.TextFormats Format { get; set; }
	}

	/// <summary>The columns of a grid; a column added with the id of one already there takes its place.</summary>
	public class GridColumnCollection : IEnumerable
	{
		private readonly List<GridColumn> _columns = new List<GridColumn>();

		public void Add(GridColumn p_column)
		{
			int index = _columns.FindIndex(c => c.ColumnId == p_column.ColumnId);
			if (index < 0)
				_columns.Add(p_column);
			else
				_columns[index] = p_column;
		}

		internal int Count
		{
			get { return _columns.Count; }
		}

		public IEnumerator GetEnumerator()
		{
			return _columns.GetEnumerator();
		}
	}

	public class GridCell
	{
		private readonly DataRow _row;
		private readonly string _column;

		internal GridCell(DataRow p_row, string p_column)
		{
			_row = p_row;
			_column = p_column;
		}

		public object Value
		{
			get { return _row.Table.Columns.Contains(_column) ? _row[_column] : null; }
		}
	}

	/// <summary>The cells of a row, by position in the data or by column id.</summary>
	public class GridCellCollection
	{
		private readonly DataRow _row;

		internal GridCellCollection(DataRow p_row)
		{
			_row = p_row;
		}

		public GridCell this[int p_index]
		{
			get { return new GridCell(_row, _row.Table.Columns[p_index].ColumnName); }
		}

		public GridCell this[string p_columnId]
		{
			get { return new GridCell(_row, p_columnId); }
		}
	}

	/// <summary>A grid's data, the columns it shows, and the rows the user selected, edited or deleted.</summary>
	public class GridState
	{
		internal readonly GridColumnCollection Columns = new GridColumnCollection();
		internal readonly List<int> Selected = new List<int>();
		internal readonly List<int> Updated = new List<int>();
		private readonly ArrayList _deletedKeys = new ArrayList();
		private DataTable _data;
		internal VisualApplet Applet;
		internal string KeyColumn;
		internal string Bind;
		internal bool HasOwnData;

		public class GridRow
		{
			internal GridRow(DataRow p_row)
			{
				Row = p_row;
			}

			internal DataRow Row { get; private set; }

			public GridCellCollection Cells
			{
				get { return new GridCellCollection(Row); }
			}
		}

		/// <summary>The rows: the data added, else those of the bound collection.</summary>
		internal DataTable Data
		{
			get
			{
				if (_data == null)
					_data = HasOwnData ? new DataTable() : BoundData();
				return _data;
			}
		}

		/// <summary>A row per item of the bound collection, a cell per column's bound property.</summary>
		private DataTable BoundData()
		{
			DataTable data = new DataTable();
			IEnumerable items = Bind == null ? null : Applet.CompList.GetByID(Bind) as IEnumerable;
			foreach (GridColumn column in Columns)
				data.Columns.Add(column.ColumnId, typeof(string));
			foreach (object item in items ?? new object[0])
				data.Rows.Add(Columns.Cast<GridColumn>().Select(c => (object)ValueBinder.Format(Property(item, c) == null ? null : Property(item, c).GetValue(item, null))).ToArray());
			data.AcceptChanges();
			return data;
		}

		/// <summary>The property of an item that a column shows: the last part of its Bind, else its id.</summary>
		internal static PropertyInfo Property(object p_item, GridColumn p_column)
		{
			string name = string.IsNullOrEmpty(p_column.Bind) ? p_column.ColumnId : p_column.Bind.Substring(p_column.Bind.LastIndexOf('.') + 1);
			return p_item == null ? null : p_item.GetType().GetProperty(name, BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase);
		}

		private DataRow Row(int p_index)
		{
			return p_index < Data.Rows.Count ? Data.Rows[p_index] : null;
		}

		/// <summary>The key of the first selected row; null when none is selected.</summary>
		public object SelectedKey
		{
			get { return SelectedRows.Count == 0 || KeyColumn == null || !Data.Columns.Contains(KeyColumn) ? null : SelectedRows[0].Row[KeyColumn]; }
		}

		public List<GridRow> SelectedRows
		{
			get { return Selected.Select(Row).Where(r => r != null).Select(r => new GridRow(r)).ToList(); }
		}

		public List<GridRow> UpdatedRows
		{
			get { return Updated.Select(Row).Where(r => r != null).Select(r => new GridRow(r)).ToList(); }
		}

		public IList DeletedKeys
		{
			get { return _deletedKeys; }
		}

		/// <summary>Reads the data again (a bound grid from its collection) for the next render.</summary>
		public Result Refresh(bool p_flag)
		{
			if (!HasOwnData)
				_data = null;
			return Result.Success;
		}

		public Result ClearSelections()
		{
			Selected.Clear();
			return Result.Success;
		}

		/// <summary>Takes the edited values as the data's own.</summary>
		public Result AcceptEdits()
		{
			Data.AcceptChanges();
			Updated.Clear();
			return Result.Success;
		}

		/// <summary>Replaces the data; the selection, edits and deletions start over.</summary>
		public Result AddData(DataTable p_data, bool p_flag)
		{
			HasOwnData = true;
			_data = p_data;
			Selected.Clear();
			Updated.Clear();
			_deletedKeys.Clear();
			return Result.Success;
		}
	}

	public class Grid : WebControl
	{
		public Grid() : base(HtmlTextWriterTag.Table)
		{
			CssClass = "w-grid";
			SortAscending = true;
		}

		/// <summary>The collection of the applet's CompList whose items the rows show.</summary>
		public string Bind
		{
			get { return (string)ViewState["Bind"]; }
			set { ViewState["Bind"] = value; }
		}

		/// <summary>The column whose value identifies a row.</summary>
		public string KeyColumn
		{
			get { return (string)ViewState["KeyColumn"]; }
			set { ViewState["KeyColumn"] = value; }
		}

		public string SortColumn
		{
			get { return (string)ViewState["SortColumn"]; }
			set { ViewState["SortColumn"] = value; }
		}

		public bool SortAscending
		{
			get { return (bool)ViewState["SortAscending"]; }
			set { ViewState["SortAscending"] = value; }
		}

		public bool CanEdit { get; set; }

		/// <summary>Whether the cells of updatable columns are edited in place.</summary>
		public bool InlineEdit
		{
			get { return (bool)(ViewState["InlineEdit"] ?? false); }
			set { ViewState["InlineEdit"] = value; }
		}

		public bool EditorAutoClose { get; set; }

		/// <summary>The rule posted when the user changes a cell.</summary>
		public string OnRowChangeRuleId
		{
			get { return (string)ViewState["OnRowChangeRuleId"]; }
			set { ViewState["OnRowChangeRuleId"] = value; }
		}

		public int AddAccessID { get; set; }

		public int EditAccessID { get; set; }

		public int DeleteAccessID { get; set; }

		/// <summary>How rows are chosen: "Single" (a radio button), "Multi" (check boxes) or not at all.</summary>
		public string SelectMode { get; set; }

		/// <summary>The rule posted when a row is chosen.</summary>
		public string SelectRule { get; set; }

		/// <summary>The rule posted when a row is double clicked.</summary>
		public string DblClickRule { get; set; }

		/// <summary>The rule a row's Edit link posts, with the row's key.</summary>
		public string EditRule { get; set; }

		/// <summary>The rule a row's Delete link posts; the row's key is among the deleted keys.</summary>
		public string DeleteRule { get; set; }

		/// <summary>The columns shown while the applet declared none: "id=Caption;…".</summary>
		public string ColumnList { get; set; }

		internal GridState State
		{
			get
			{
				VisualApplet applet = ((PlatformPage)Page).Applet;
				GridState gridState = applet.ControlState(this, () => new GridState { Applet = applet });
				gridState.KeyColumn = KeyColumn;
				gridState.Bind = Bind;
				return gridState;
			}
		}

		public GridColumnCollection Columns
		{
			get { return State.Columns; }
		}

		public Result AddData(DataTable p_data)
		{
			return State.AddData(p_data, true);
		}

		public Result AddData(DataTable p_data, bool p_flag)
		{
			return State.AddData(p_data, p_flag);
		}

		private string Field(string p_name)
		{
			return UniqueID + "$" + p_name;
		}

		/// <summary>Takes the rows the request chose and the cells it changed, if the grid was shown.</summary>
		internal void Posted(HttpRequest p_request)
		{
			if (p_request.Form[Field("shown")] == null)
				return;
			GridState state = State;
			state.Refresh(true);
			if (!string.IsNullOrEmpty(SelectMode))
			{
				state.Selected.Clear();
				state.Selected.AddRange((p_request.Form.GetValues(Field("sel")) ?? new string[0]).Select(int.Parse));
			}
			state.DeletedKeys.Clear();
			string deleted = p_request.Form[Field("deleted")];
			if (!string.IsNullOrEmpty(deleted) && KeyColumn != null)
			{
				state.DeletedKeys.Add(deleted);
				foreach (DataRow row in state.Data.Rows.Cast<DataRow>().Where(r => r.RowState != DataRowState.Deleted && Converter.CastToString(r[KeyColumn]) == deleted).ToList())
					row.Delete();
			}
			foreach (string key in p_request.Form.AllKeys.Where(k => k != null && k.StartsWith(Field("r"))))
			{
				string[] cell = key.Substring(Field("r").Length).Split('c');
				int row = int.Parse(cell[0]), column = int.Parse(cell[1]);
				if (row < state.Data.Rows.Count && column < state.Data.Columns.Count && Converter.CastToString(state.Data.Rows[row][column]) != p_request.Form[key])
				{
					state.Data.Rows[row][column] = p_request.Form[key];
					if (!state.Updated.Contains(row))
						state.Updated.Add(row);
				}
			}
		}

		/// <summary>The columns shown: those declared and not hidden, else those of ColumnList, else every column of the data.</summary>
		private List<GridColumn> ShownColumns(GridState p_state)
		{
			if (p_state.Columns.Count > 0)
				return p_state.Columns.Cast<GridColumn>().Where(c => !c.HideAlways && p_state.Data.Columns.Contains(c.ColumnId)).ToList();
			if (!string.IsNullOrEmpty(ColumnList))
				return ColumnList.Split(';').Select(c => c.Split('=')).Select(c => new GridColumn(c[0], c[c.Length - 1])).ToList();
			return p_state.Data.Columns.Cast<DataColumn>().Select(c => new GridColumn(c.ColumnName, c.ColumnName)).ToList();
		}

		private static string Js(string p_text)
		{
			return HttpUtility.HtmlAttributeEncode(HttpUtility.JavaScriptStringEncode(p_text));
		}

		protected override void RenderContents(HtmlTextWriter p_writer)
		{
			GridState state = State;
			List<GridColumn> columns = ShownColumns(state);
			bool select = !string.IsNullOrEmpty(SelectMode);
			List<string> headings = columns.Select(c => "<th" + (c.Width > 0 ? " style=\"width:" + c.Width + "px\"" : "") + ">" + HttpUtility.HtmlEncode(c.Caption) + "</th>").ToList();
			if (select || headings.Count == 0)
				headings.Insert(0, "<th></th>");
			bool actions = !string.IsNullOrEmpty(EditRule) || !string.IsNullOrEmpty(DeleteRule);
			if (actions)
				headings.Add("<th></th>");
			p_writer.Write("<tr>" + headings[0].Replace("</th>", "<input type=\"hidden\" name=\"" + Field("shown") + "\" value=\"1\" /><input type=\"hidden\" name=\""
				+ Field("deleted") + "\" value=\"\" /></th>") + string.Concat(headings.Skip(1)) + "</tr>");
			IEnumerable<DataRow> rows = state.Data.Rows.Cast<DataRow>().Where(r => r.RowState != DataRowState.Deleted);
			if (!string.IsNullOrEmpty(SortColumn) && state.Data.Columns.Contains(SortColumn))
			{
				Func<DataRow, object> key = r => r.IsNull(SortColumn) ? null : r[SortColumn];
				rows = SortAscending ? rows.OrderBy(key, Comparer<object>.Default) : rows.OrderByDescending(key, Comparer<object>.Default);
			}
			foreach (DataRow row in rows)
			{
				int index = state.Data.Rows.IndexOf(row);
				string choose = "var b = this.querySelector('.w-sel'); b.checked = " + (SelectMode == "Multi" ? "!b.checked" : "true") + ";";
				p_writer.Write("<tr" + (select ? " onclick=\"if (event.target.tagName != 'INPUT' &amp;&amp; event.target.tagName != 'SELECT') { " + choose
					+ (string.IsNullOrEmpty(SelectRule) ? "" : " Welririx.post('" + Js(SelectRule) + "');") + " }\"" : "")
					+ (string.IsNullOrEmpty(DblClickRule) ? "" : " ondblclick=\"" + choose + " Welririx.post('" + Js(DblClickRule) + "')\"") + ">");
				if (select)
					p_writer.Write("<td><input type=\"" + (SelectMode == "Multi" ? "checkbox" : "radio") + "\" class=\"w-sel\" name=\"" + Field("sel") + "\" value=\"" + index + "\""
						+ (state.Selected.Contains(index) ? " checked=\"checked\"" : "")
						+ (string.IsNullOrEmpty(SelectRule) ? "" : " onclick=\"Welririx.post('" + Js(SelectRule) + "')\"") + " /></td>");
				foreach (GridColumn column in columns)
					p_writer.Write("<td>" + Cell(state, row, index, column) + "</td>");
				if (actions)
				{
					string key = Js(KeyColumn == null ? "" : Converter.CastToString(row[KeyColumn]));
					p_writer.Write("<td>" + (string.IsNullOrEmpty(EditRule) ? "" : "<a href=\"#\" class=\"w-edit\" onclick=\"Welririx.post('" + Js(EditRule) + "', null, '" + key + "'); return false;\">Edit</a> ")
						+ (string.IsNullOrEmpty(DeleteRule) ? "" : "<a href=\"#\" class=\"w-delete\" onclick=\"document.forms[0]['" + Field("deleted") + "'].value = '" + key + "'; Welririx.post('"
						+ Js(DeleteRule) + "'); return false;\">Delete</a>") + "</td>");
				}
				p_writer.Write("</tr>");
			}
		}

		/// <summary>A cell's text, or its editor in an inline-edit grid: a list of the names of an enum column's type, else a text box.</summary>
		private string Cell(GridState p_state, DataRow p_row, int p_index, GridColumn p_column)
		{
			string value = p_row.Table.Columns.Contains(p_column.ColumnId) ? Converter.CastToString(p_row[p_column.ColumnId]) : "";
			if (!InlineEdit || !p_column.CanUpdate || !p_column.Enabled)
				return HttpUtility.HtmlEncode(value);
			string name = Field("r" + p_index + "c" + p_state.Data.Columns.IndexOf(p_column.ColumnId));
			string change = string.IsNullOrEmpty(OnRowChangeRuleId) ? "" : " onchange=\"Welririx.post('" + Js(OnRowChangeRuleId) + "')\"";
			IEnumerable items = p_state.Bind == null ? null : p_state.Applet.CompList.GetByID(p_state.Bind) as IEnumerable;
			PropertyInfo property = p_column.DataType == DataType.Enum && items != null ? GridState.Property(items.Cast<object>().FirstOrDefault(), p_column) : null;
			if (property != null && property.PropertyType.IsEnum)
				return "<select name=\"" + name + "\"" + change + ">" + string.Concat(Enum.GetNames(property.PropertyType).Select(n => "<option" + (n == value ? " selected=\"selected\"" : "")
					+ " value=\"" + n + "\">" + n + "</option>")) + "</select>";
			return "<input type=\"text\" name=\"" + name + "\" value=\"" + HttpUtility.HtmlAttributeEncode(value) + "\"" + change + " />";
		}
	}
}
