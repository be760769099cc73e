// Stand-in for the platform's grid: a table of rows (a DataTable) with the columns the applet
// declares. Its data and selection are kept on the server with the applet between requests; the
// applet reads them as a GridState (GetControlValue).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Welririx.Core;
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
		}

		internal string ColumnId { get; private set; }

		internal string Caption { get; private set; }

		public int Width { get; set; }

		public string Bind { get; set; }

		public bool CanUpdate { get; set; }

		public bool Enabled { get; set; }

		public bool HideAlways { get; set; }

		public DataType DataType { get; set; }

		public EditBox.TextFormats Format { get; set; }
	}

	public class GridColumnCollection : IEnumerable
	{
		private readonly List<GridColumn> _columns = new List<GridColumn>();

		public void Add(GridColumn p_column)
		{
			_columns.Add(p_column);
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
		internal DataTable Data = new DataTable();
		internal readonly List<DataRow> Selected = new List<DataRow>();
		internal readonly List<DataRow> Updated = new List<DataRow>();
		private readonly ArrayList _deletedKeys = new ArrayList();
		internal string KeyColumn;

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

		/// <summary>The key of the first selected row; null when none is selected.</summary>
		public object SelectedKey
		{
			get { return Selected.Count == 0 || KeyColumn == null || !Data.Columns.Contains(KeyColumn) ? null : Selected[0][KeyColumn]; }
		}

		public List<GridRow> SelectedRows
		{
			get { return Selected.Select(r => new GridRow(r)).ToList(); }
		}

		public List<GridRow> UpdatedRows
		{
			get { return Updated.Select(r => new GridRow(r)).ToList(); }
		}

		public IList DeletedKeys
		{
			get { return _deletedKeys; }
		}

		/// <summary>Shows the data again on the next render.</summary>
		public Result Refresh(bool p_flag)
		{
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
			Data = p_data;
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

		public string Bind { get; set; }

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

		public bool InlineEdit { get; set; }

		public bool EditorAutoClose { get; set; }

		/// <summary>The rule posted when the user changes a row.</summary>
		public string OnRowChangeRuleId { get; set; }

		public int AddAccessID { get; set; }

		public int EditAccessID { get; set; }

		public int DeleteAccessID { get; set; }

		internal GridState State
		{
			get
			{
				Dictionary<string, object> states = ((PlatformPage)Page).Applet.ControlStates;
				object state;
				if (!states.TryGetValue(ClientID, out state))
					states[ClientID] = state = new GridState();
				((GridState)state).KeyColumn = KeyColumn;
				return (GridState)state;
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

		/// <summary>The columns shown: those declared and not hidden, else every column of the data.</summary>
		private List<GridColumn> ShownColumns(GridState p_state)
		{
			if (p_state.Columns.Count == 0)
				return p_state.Data.Columns.Cast<DataColumn>().Select(c => new GridColumn(c.ColumnName, c.ColumnName)).ToList();
			return p_state.Columns.Cast<GridColumn>().Where(c => !c.HideAlways && p_state.Data.Columns.Contains(c.ColumnId)).ToList();
		}

		protected override void RenderContents(HtmlTextWriter p_writer)
		{
			GridState state = State;
			List<GridColumn> columns = ShownColumns(state);
			p_writer.Write("<tr>" + string.Concat(columns.Select(c => "<th" + (c.Width > 0 ? " style=\"width:" + c.Width + "px\"" : "") + ">"
				+ HttpUtility.HtmlEncode(c.Caption) + "</th>")) + "</tr>");
			IEnumerable<DataRow> rows = state.Data.Rows.Cast<DataRow>().Where(r => r.RowState != DataRowState.Deleted);
			if (!string.IsNullOrEmpty(SortColumn) && state.Data.Columns.Contains(SortColumn))
				rows = SortAscending ? rows.OrderBy(r => r[SortColumn]) : rows.OrderByDescending(r => r[SortColumn]);
			foreach (DataRow row in rows)
				p_writer.Write("<tr>" + string.Concat(columns.Select(c => "<td>" + HttpUtility.HtmlEncode(Converter.CastToString(row[c.ColumnId])) + "</td>")) + "</tr>");
		}
	}
}
