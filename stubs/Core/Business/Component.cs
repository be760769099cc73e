// Stand-in for the platform's business component base. A component keeps its properties as named
// values; a BusinessComponent loads and saves the values that are columns of its table in the
// SQLite database, and a BusinessComponentCollection loads the rows that match its filters.
// All SQL takes its values as parameters.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using Welririx.Core.Data;

namespace Welririx.Core.Business
{
	public interface IComponent
	{
		string PrettyName { get; }
		string MonikerName { get; }
		object GetProperty(string p_propertyPath);
		bool IsDirty();
		void SetDirty();
	}

	public interface IComponentCollection : IComponent, IEnumerable
	{
		int Count { get; }
		object this[int p_index] { get; }
	}

	/// <summary>A collection that loads the rows matching query operatives.</summary>
	internal interface ISearchable : IEnumerable
	{
		Result Load(DBOperativeCollection p_operatives);
	}

	/// <summary>A component's named values, the components it refers to, and whether it changed.</summary>
	public abstract class Component : IComponent
	{
		internal readonly Dictionary<string, object> Values = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
		private readonly Dictionary<string, object> _related = new Dictionary<string, object>();
		private bool _isDirty;

		/// <summary>The class name in words, e.g. "Rate Table Setup".</summary>
		public virtual string PrettyName
		{
			get { return Regex.Replace(GetType().Name, "(?<=[a-z])(?=[A-Z])", " "); }
		}

		public string MonikerName
		{
			get { return GetType().FullName; }
		}

		/// <summary>Follows a dotted path of property names (any case) from this component.</summary>
		public object GetProperty(string p_propertyPath)
		{
			object current = this;
			foreach (string name in p_propertyPath.Split('.'))
				current = FindProperty(current.GetType(), name).GetValue(current, null);
			return current;
		}

		/// <summary>The readable property of a class or of the interfaces it implements.</summary>
		internal static PropertyInfo FindProperty(Type p_type, string p_name)
		{
			return new[] { p_type }.Concat(p_type.GetInterfaces())
				.Select(t => t.GetProperty(p_name, BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase))
				.FirstOrDefault(p => p != null) ?? throw new ArgumentException("No property " + p_name + " on " + p_type.Name + ".");
		}

		public bool IsDirty()
		{
			return _isDirty;
		}

		public void SetDirty()
		{
			_isDirty = true;
		}

		public virtual Result Clear()
		{
			Reset();
			return Result.Success;
		}

		/// <summary>Forgets every value and related component.</summary>
		internal void Reset()
		{
			Values.Clear();
			Loaded();
		}

		protected object GetValue(string p_name)
		{
			object value;
			return Values.TryGetValue(p_name, out value) ? value : null;
		}

		protected string GetString(string p_name)
		{
			return Converter.CastToString(GetValue(p_name));
		}

		protected int GetInt(string p_name)
		{
			return Converter.CastToInt(GetValue(p_name));
		}

		protected bool GetBool(string p_name)
		{
			return GetInt(p_name) != 0;
		}

		protected double GetDouble(string p_name)
		{
			return Convert.ToDouble(GetValue(p_name), CultureInfo.InvariantCulture);
		}

		protected decimal GetDecimal(string p_name)
		{
			return Convert.ToDecimal(GetValue(p_name), CultureInfo.InvariantCulture);
		}

		/// <summary>A date value; no value is DateTimeDefault.</summary>
		protected DateTime GetDate(string p_name)
		{
			object value = GetValue(p_name);
			return value == null ? NullDefault.DateTimeDefault : DateTime.Parse(Convert.ToString(value, CultureInfo.InvariantCulture), CultureInfo.InvariantCulture);
		}

		protected T GetEnum<T>(string p_name)
		{
			return (T)Enum.ToObject(typeof(T), GetInt(p_name));
		}

		/// <summary>
		/// Sets a value in its stored form; a changed value makes the component dirty. No value and
		/// 0 (false) read the same, so setting one over the other is no change.
		/// </summary>
		protected void SetValue(string p_name, object p_value)
		{
			object value = Database.ToStorage(p_value);
			string before = Convert.ToString(GetValue(p_name), CultureInfo.InvariantCulture), after = Convert.ToString(value, CultureInfo.InvariantCulture);
			if (before != after && (before + after) != "0")
				_isDirty = true;
			Values[p_name] = value;
		}

		/// <summary>A component or collection that belongs to this one, made on first use until the next load or clear.</summary>
		protected T Related<T>(string p_name, Func<T> p_create)
		{
			object related;
			if (!_related.TryGetValue(p_name, out related))
				_related[p_name] = related = p_create();
			return (T)related;
		}

		/// <summary>
		/// The component whose key the column holds, loaded when the key is above 1 (0 is unset,
		/// 1 none or the root). Its key is written back to the column when this component is saved.
		/// </summary>
		protected T Navigation<T>(string p_column) where T : BusinessComponent, new()
		{
			return Related("@" + p_column, () =>
			{
				T navigation = new T();
				navigation.Key = GetInt(p_column);
				if (navigation.Key > 1)
					navigation.LoadByKey();
				navigation.Loaded();
				return navigation;
			});
		}

		/// <summary>Copies the keys of the components this one refers to into their columns.</summary>
		internal void WriteNavigations()
		{
			foreach (KeyValuePair<string, object> related in _related.Where(r => r.Key.StartsWith("@")).ToList())
				Values[related.Key.Substring(1)] = ((BusinessComponent)related.Value).Key;
		}

		/// <summary>Runs a parameterised query (values as @p0, @p1, …) into a table.</summary>
		protected Result Select(string p_sql, ref DataTable p_table, params object[] p_values)
		{
			DataTable table = null;
			Result result = Run(() => table = Database.Query(p_sql, p_values));
			p_table = table ?? p_table;
			return result;
		}

		/// <summary>Runs a parameterised query into a new data set of one table.</summary>
		protected Result Select(string p_sql, ref DataSet p_result, params object[] p_values)
		{
			DataTable table = null;
			Result result = Select(p_sql, ref table, p_values);
			p_result = new DataSet();
			if (table != null)
				p_result.Tables.Add(table);
			return result;
		}

		/// <summary>Runs a parameterised query for one value.</summary>
		protected Result Scalar(string p_sql, ref long p_value, params object[] p_values)
		{
			object value = null;
			Result result = Run(() => value = Database.Run(c => Database.Command(c, p_sql, p_values).ExecuteScalar()));
			p_value = Converter.CastToLong(value);
			return result;
		}

		/// <summary>Whether a parameterised query finds a row.</summary>
		protected Result Exists(string p_sql, ref bool p_exists, params object[] p_values)
		{
			long exists = 0;
			Result result = Scalar("SELECT EXISTS (" + p_sql + ")", ref exists, p_values);
			p_exists = exists != 0;
			return result;
		}

		/// <summary>Runs work in one transaction: committed when it succeeds, else rolled back.</summary>
		protected Result InTransaction(Func<Result> p_work)
		{
			Database.BeginTransaction();
			bool succeeded = false;
			try
			{
				Result result = p_work();
				succeeded = result.IsSuccess;
				return result;
			}
			finally
			{
				Database.EndTransaction(succeeded);
			}
		}

		/// <summary>Runs a parameterised statement.</summary>
		protected Result Execute(string p_sql, params object[] p_values)
		{
			return Run(() => Database.Execute(p_sql, p_values));
		}

		internal Result Run(Action p_work)
		{
			try
			{
				p_work();
				return Result.Success;
			}
			catch (Exception e)
			{
				return new Result(this, 0, ResultSeverity.Error, "Database operation failed in " + GetType().Name + ".", e);
			}
		}

		internal void Loaded()
		{
			_related.Clear();
			_isDirty = false;
		}
	}

	/// <summary>A component stored as one row of a table, found by its integer key.</summary>
	public abstract class BusinessComponent : Component
	{
		internal readonly string TableName;
		internal readonly string KeyColumn;

		protected BusinessComponent(string p_table, string p_keyColumn)
		{
			TableName = p_table;
			KeyColumn = p_keyColumn;
		}

		protected internal int Key
		{
			get { return GetInt(KeyColumn); }
			set { SetValue(KeyColumn, value); }
		}

		/// <summary>Loads the row of the key; a key with no row leaves the values as they are and gives IsNoDataFound.</summary>
		public virtual Result LoadByKey()
		{
			return LoadRow(KeyColumn + " = @p0", Key);
		}

		/// <summary>Loads the first row that matches the condition.</summary>
		protected Result LoadRow(string p_where, params object[] p_values)
		{
			DataTable table = null;
			Result result = Select("SELECT * FROM " + TableName + " WHERE " + p_where + " LIMIT 1", ref table, p_values);
			if (!result.IsSuccess)
				return result;
			if (table.Rows.Count == 0)
				return Result.NoDataFound;
			Fill(table.Rows[0]);
			return result;
		}

		/// <summary>Takes every value of another component but this one's key; the copy is not saved.</summary>
		protected void CopyValuesFrom(BusinessComponent p_source)
		{
			p_source.WriteNavigations();
			int key = Key;
			Reset();
			foreach (KeyValuePair<string, object> value in p_source.Values)
				Values[value.Key] = value.Value;
			Key = key;
		}

		internal void Fill(DataRow p_row)
		{
			Values.Clear();
			foreach (DataColumn column in p_row.Table.Columns)
				Values[column.ColumnName] = p_row.IsNull(column) ? null : p_row[column];
			Loaded();
		}

		/// <summary>Inserts a new row and takes its key.</summary>
		public virtual Result Add()
		{
			return Save(columns => columns.Count == 0 ? "INSERT INTO " + TableName + " DEFAULT VALUES"
				: "INSERT INTO " + TableName + " (" + string.Join(", ", columns) + ") VALUES ("
				+ string.Join(", ", columns.Select((c, i) => "@p" + i)) + ")", true);
		}

		public virtual Result Update()
		{
			return Save(columns => "UPDATE " + TableName + " SET " + string.Join(", ", columns.Select((c, i) => c + " = @p" + i))
				+ " WHERE " + KeyColumn + " = @p" + columns.Count, false);
		}

		private Result Save(Func<List<string>, string> p_sql, bool p_isNew)
		{
			WriteNavigations();
			Result result = Run(() =>
			{
				HashSet<string> tableColumns = Database.Columns(TableName);
				List<string> columns = Values.Keys.Where(c => tableColumns.Contains(c) && !c.Equals(KeyColumn, StringComparison.OrdinalIgnoreCase)).ToList();
				List<object> values = columns.Select(c => Values[c]).ToList();
				if (!p_isNew)
					values.Add(Key);
				Database.Run(c =>
				{
					Database.Command(c, p_sql(columns), values).ExecuteNonQuery();
					if (p_isNew)
						Key = Convert.ToInt32(Database.Command(c, "SELECT last_insert_rowid()", new object[0]).ExecuteScalar());
					return 0;
				});
			});
			if (result.IsSuccess)
				Loaded();
			return result;
		}

		public virtual Result Delete()
		{
			return Execute("DELETE FROM " + TableName + " WHERE " + KeyColumn + " = @p0", Key);
		}

		public Result BeginTransaction()
		{
			Database.BeginTransaction();
			return Result.Success;
		}

		public Result CommitTransaction()
		{
			Database.EndTransaction(true);
			return Result.Success;
		}

		public Result RollBackTransaction()
		{
			Database.EndTransaction(false);
			return Result.Success;
		}
	}

	/// <summary>
	/// The components of one table that match a condition. The values set on the collection that
	/// are columns of the table are its filters.
	/// </summary>
	public abstract class BusinessComponentCollection<T> : Component, IComponentCollection, ISearchable where T : BusinessComponent, new()
	{
		protected readonly List<T> Items = new List<T>();
		private readonly T _prototype = new T();

		public int Count
		{
			get { return Items.Count; }
		}

		public object this[int p_index]
		{
			get { return Items[p_index]; }
		}

		public IEnumerator GetEnumerator()
		{
			return Items.GetEnumerator();
		}

		/// <summary>The order of the rows; the key by default.</summary>
		protected virtual string OrderBy
		{
			get { return _prototype.KeyColumn; }
		}

		/// <summary>Loads the rows that match every filter that was set; an empty load is a success.</summary>
		public virtual Result Load()
		{
			HashSet<string> columns = Database.Columns(_prototype.TableName);
			List<KeyValuePair<string, object>> filters = Values.Where(v => columns.Contains(v.Key)).ToList();
			return LoadItems(string.Join(" AND ", filters.Select((f, i) => f.Key + " = @p" + i)), filters.Select(f => f.Value).ToArray());
		}

		public Result Load(DBOperativeCollection p_operatives)
		{
			List<object> values = new List<object>();
			return LoadItems(p_operatives.ToWhere(values), values.ToArray());
		}

		/// <summary>The most rows a load takes; 0 takes them all.</summary>
		public int MaxRecords { get; set; }

		/// <summary>Whether a grid bound to the collection shows its rows a page at a time; the platform's grid shows them all.</summary>
		public bool AutoPage { get; set; }

		/// <summary>Replaces the items with the rows that match the condition (all rows when it is empty).</summary>
		protected Result LoadItems(string p_where, params object[] p_values)
		{
			DataTable table = null;
			Result result = Select("SELECT * FROM " + _prototype.TableName + (p_where.Length > 0 ? " WHERE " + p_where : "")
				+ " ORDER BY " + OrderBy + (MaxRecords > 0 ? " LIMIT " + MaxRecords : ""), ref table, p_values);
			Items.Clear();
			if (result.IsSuccess)
			{
				foreach (DataRow row in table.Rows)
				{
					T item = new T();
					item.Fill(row);
					Items.Add(item);
				}
			}
			return result;
		}

		public override Result Clear()
		{
			Items.Clear();
			return base.Clear();
		}
	}
}
