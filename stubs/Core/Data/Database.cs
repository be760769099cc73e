// Part of the platform stand-in: the SQLite database that components persist to, at the setting
// DatabasePath (relative to the site's root), through Mono.Data.Sqlite.
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using Mono.Data.Sqlite;

namespace Welririx.Core.Data
{
	internal static class Database
	{
		internal const string DateFormat = "yyyy-MM-dd HH:mm:ss";

		[ThreadStatic]
		private static SqliteConnection _transaction;

		[ThreadStatic]
		private static int _depth;

		private static readonly Dictionary<string, HashSet<string>> _columns = new Dictionary<string, HashSet<string>>();

		private static string ConnectionString
		{
			get { return "Data Source=" + Path.Combine(ServerApplication.AppRoot, ServerApplication.Setting("DatabasePath")) + ";Version=3"; }
		}

		/// <summary>Runs work on this thread's transaction, or else on a connection of its own.</summary>
		internal static T Run<T>(Func<SqliteConnection, T> p_work)
		{
			if (_transaction != null)
				return p_work(_transaction);
			using (SqliteConnection connection = new SqliteConnection(ConnectionString))
			{
				connection.Open();
				return p_work(connection);
			}
		}

		/// <summary>A command whose values are the parameters @p0, @p1, …</summary>
		internal static SqliteCommand Command(SqliteConnection p_connection, string p_sql, IList<object> p_values)
		{
			SqliteCommand command = p_connection.CreateCommand();
			command.CommandText = p_sql;
			for (int i = 0; i < p_values.Count; i++)
				command.Parameters.Add(new SqliteParameter("@p" + i, ToStorage(p_values[i]) ?? DBNull.Value));
			return command;
		}

		internal static int Execute(string p_sql, params object[] p_values)
		{
			return Run(c => Command(c, p_sql, p_values).ExecuteNonQuery());
		}

		internal static DataTable Query(string p_sql, IList<object> p_values)
		{
			return Run(c =>
			{
				DataTable table = new DataTable();
				using (IDataReader reader = Command(c, p_sql, p_values).ExecuteReader())
					table.Load(reader);
				return table;
			});
		}

		/// <summary>The stored form of a value: enums and bools as integers, dates as text, no date as NULL.</summary>
		internal static object ToStorage(object p_value)
		{
			if (p_value is Enum || p_value is bool)
				return Convert.ToInt32(p_value);
			if (p_value is DateTime)
				return (DateTime)p_value == Business.NullDefault.DateTimeDefault ? null : ((DateTime)p_value).ToString(DateFormat, CultureInfo.InvariantCulture);
			return p_value;
		}

		/// <summary>The columns of a table.</summary>
		internal static HashSet<string> Columns(string p_table)
		{
			string key = ConnectionString + "|" + p_table;
			lock (_columns)
			{
				HashSet<string> columns;
				if (!_columns.TryGetValue(key, out columns))
				{
					columns = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
					foreach (DataRow row in Query("PRAGMA table_info(" + p_table + ")", new object[0]).Rows)
						columns.Add((string)row["name"]);
					if (columns.Count > 0)
						_columns[key] = columns;
				}
				return columns;
			}
		}

		/// <summary>Begins this thread's transaction; a transaction begun inside it joins it.</summary>
		internal static void BeginTransaction()
		{
			if (_depth++ > 0)
				return;
			_transaction = new SqliteConnection(ConnectionString);
			_transaction.Open();
			Execute("BEGIN");
		}

		/// <summary>Ends this thread's transaction; the outermost end commits or rolls back.</summary>
		internal static void EndTransaction(bool p_commit)
		{
			if (--_depth > 0)
				return;
			try
			{
				Execute(p_commit ? "COMMIT" : "ROLLBACK");
			}
			finally
			{
				_transaction.Dispose();
				_transaction = null;
			}
		}
	}
}
