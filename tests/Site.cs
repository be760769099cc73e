using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Xunit;

namespace Welririx.Resources.RateTable.Tests
{
	/// <summary>
	/// The program as ./start runs it, on free loopback ports and a database of its own, shared by
	/// the tests of the collection "Site" and stopped after them.
	/// </summary>
	public sealed class Site : IDisposable
	{
		private readonly Process _start;
		public readonly string DatabasePath = Path.Combine(Path.GetTempPath(), "ratetable-site-" + Guid.NewGuid().ToString("N") + ".db");
		public readonly string Address;

		public Site()
		{
			TestDatabase.Create(DatabasePath);
			int port = FreePort();
			Address = "http://127.0.0.1:" + port;
			ProcessStartInfo info = new ProcessStartInfo(Path.Combine(TestDatabase.Repository, "start")) { UseShellExecute = false };
			info.EnvironmentVariables["PORT"] = port.ToString();
			info.EnvironmentVariables["FASTCGI_PORT"] = FreePort().ToString();
			info.EnvironmentVariables["RATETABLE_DATABASEPATH"] = DatabasePath;
			_start = Process.Start(info);
			for (int i = 0; i < 120 && !Answers(); i++)
				Thread.Sleep(1000);
		}

		private static int FreePort()
		{
			TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
			listener.Start();
			int port = ((IPEndPoint)listener.LocalEndpoint).Port;
			listener.Stop();
			return port;
		}

		private bool Answers()
		{
			try
			{
				using (WebClient client = new WebClient())
					client.DownloadString(Address + "/Default.aspx?moniker=none");
				return true;
			}
			catch (WebException e)
			{
				return e.Response != null;
			}
		}

		/// <summary>Runs SQL on the site's database and gives the last row's key.</summary>
		public long Execute(string p_sql, params object[] p_values)
		{
			return TestDatabase.Execute(DatabasePath, p_sql, p_values);
		}

		/// <summary>Adds a category of service based charges under a parent (1: the root).</summary>
		public long Category(string p_name, long p_parentKey)
		{
			return Execute("INSERT INTO RATECODECATEGORY (CATEGORYNAME, RATECODETYPE, CHILDKEY) VALUES (@p0, 1, @p1)", p_name, p_parentKey);
		}

		/// <summary>Adds a rate code in a category (1: the root); its description is "&lt;code&gt; levy" unless given.</summary>
		public long Code(string p_code, long p_categoryKey = 1, RateCodeType p_type = RateCodeType.ServiceBasedCharge, string p_description = null)
		{
			return Execute("INSERT INTO RATECODE (RATECODE, DESCRIPTION, CODETYPE, RATECODECATEGORYKEY) VALUES (@p0, @p1, @p2, @p3)",
				p_code, p_description ?? p_code + " levy", (int)p_type, p_categoryKey);
		}

		public long Setup(long p_codeKey, string p_date = "2026-01-01 00:00:00")
		{
			return Execute("INSERT INTO RATETABLESETUP (RATECODEKEY, EFFECTIVEDATE) VALUES (@p0, @p1)", p_codeKey, p_date);
		}

		/// <summary>The manager, opened through the launcher at the setups of a setup's rate code.</summary>
		public Browser Manager(long p_setupKey)
		{
			return new Browser(this).Get("/?moniker=Welririx.Resources.RateTable.ManageRateTableDetailApplet&arg=" + p_setupKey);
		}

		/// <summary>The first value of a query on the site's database; null when it finds no row.</summary>
		public object Query(string p_sql, params object[] p_values)
		{
			return TestDatabase.Query(DatabasePath, p_sql, p_values);
		}

		public void Dispose()
		{
			Process.Start("kill", "-TERM " + _start.Id).WaitForExit();
			_start.WaitForExit(30000);
			File.Delete(DatabasePath);
		}
	}

	[CollectionDefinition("Site")]
	public class SiteCollection : ICollectionFixture<Site>
	{
	}
}
