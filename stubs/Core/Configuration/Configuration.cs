// Stand-in for the platform's configuration: the agency settings and the configured enumerations,
// read from the site's settings (see ServerApplication.Setting).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Welririx.Core;
using Welririx.Core.ConfigurationNew.Derived.Welririx8;

namespace Welririx.Core.Configuration
{
	public class EnumerationsConfig
	{
		/// <summary>
		/// The configured values of an enum. The setting "Enumeration.&lt;EnumName&gt;" lists them in
		/// order as "Name=Display text;…"; without it, every value in declaration order, shown by name.
		/// </summary>
		public EnumerationUtil GetEnumerationUtil(Type p_enumType)
		{
			string setting = ServerApplication.Setting("Enumeration." + p_enumType.Name);
			IEnumerable<string> entries = setting != null ? setting.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries)
				: Enum.GetNames(p_enumType);
			return new EnumerationUtil(entries.Select(e => e.Split(new[] { '=' }, 2))
				.Select(p => new KeyValuePair<Enum, string>((Enum)Enum.Parse(p_enumType, p[0].Trim()), p.Length > 1 ? p[1].Trim() : p[0].Trim())));
		}
	}

	/// <summary>The configured values of one enum, in order, with their display texts.</summary>
	public class EnumerationUtil : IEnumerable
	{
		private readonly List<KeyValuePair<Enum, string>> _values;

		internal EnumerationUtil(IEnumerable<KeyValuePair<Enum, string>> p_values)
		{
			_values = p_values.ToList();
		}

		public string GetDisplayText(Enum p_value)
		{
			return _values.Where(v => v.Key.Equals(p_value)).Select(v => v.Value).FirstOrDefault() ?? p_value.ToString();
		}

		public IEnumerator GetEnumerator()
		{
			return _values.Select(v => v.Key).GetEnumerator();
		}
	}
}

namespace Welririx.Core.ConfigurationNew
{
	public class ConfigContext
	{
		/// <summary>The named configuration: "Welririx8" gives the agency settings; other names give null.</summary>
		public object GetConfig(string p_name)
		{
			return p_name == "Welririx8" ? new Welririx8Config() : null;
		}
	}
}

namespace Welririx.Core.ConfigurationNew.Derived.Welririx8
{
	public class Welririx8Config
	{
		/// <summary>The agency's name, from the setting "AgencyName".</summary>
		public string AgencyName
		{
			get { return ServerApplication.Setting("AgencyName"); }
		}
	}
}
