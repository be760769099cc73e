using System;
using System.Globalization;
using System.IO;
using System.Threading;
using Mono.Data.Sqlite;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Welririx.Resources.RateTable.Tests
{
	/// <summary>
	/// A fresh database made from the schema files for each test, with the site's root pointed at
	/// src/ so that its settings and strings are read as the program reads them.
	/// </summary>
	public abstract class TestDatabase : IDisposable
	{
		public static readonly string Repository = FindRepository(AppDomain.CurrentDomain.BaseDirectory);
		private readonly string _path = Path.Combine(Path.GetTempPath(), "ratetable-test-" + Guid.NewGuid().ToString("N") + ".db");

		protected TestDatabase()
		{
			Thread.CurrentThread.CurrentCulture = new CultureInfo("en-US");
			Environment.SetEnvironmentVariable("RATETABLE_ROOT", Path.Combine(Repository, "src"));
			Environment.SetEnvironmentVariable("RATETABLE_DATABASEPATH", _path);
			Create(_path);
		}

		/// <summary>Makes a database from the schema files.</summary>
		public static void Create(string p_path)
		{
			Execute(p_path, File.ReadAllText(Path.Combine(Repository, "stubs", "schema.sql")) + File.ReadAllText(Path.Combine(Repository, "src", "RateTable.sql")));
		}

		private static string FindRepository(string p_folder)
		{
			return File.Exists(Path.Combine(p_folder, "src", "RateTable.sql")) ? p_folder : FindRepository(Path.GetDirectoryName(p_folder.TrimEnd('/')));
		}

		/// <summary>Runs SQL on the test database (values as @p0, @p1, …) and gives the last row's key.</summary>
		protected long Execute(string p_sql, params object[] p_values)
		{
			return Execute(_path, p_sql, p_values);
		}

		public static long Execute(string p_path, string p_sql, params object[] p_values)
		{
			return Run(p_path, p_sql, p_values, command =>
			{
				command.ExecuteNonQuery();
				command.CommandText = "SELECT last_insert_rowid()";
				return (long)command.ExecuteScalar();
			});
		}

		/// <summary>The first value a query finds; null when it finds no row.</summary>
		public static object Query(string p_path, string p_sql, params object[] p_values)
		{
			return Run(p_path, p_sql, p_values, command => command.ExecuteScalar());
		}

		private static T Run<T>(string p_path, string p_sql, object[] p_values, Func<SqliteCommand, T> p_work)
		{
			using (SqliteConnection connection = new SqliteConnection("Data Source=" + p_path + ";Version=3"))
			{
				connection.Open();
				SqliteCommand command = connection.CreateCommand();
				command.CommandText = p_sql;
				for (int i = 0; i < p_values.Length; i++)
					command.Parameters.Add(new SqliteParameter("@p" + i, p_values[i]));
				return p_work(command);
			}
		}

		public void Dispose()
		{
			File.Delete(_path);
		}
	}
}
