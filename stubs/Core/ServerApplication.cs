// Stand-in for the platform's ServerApplication: creates components by moniker and gives the
// site's settings (Web.config appSettings, overridden by RATETABLE_<NAME> environment variables),
// strings (Strings.xml) and culture.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Welririx.Core.AccessControl;
using Welririx.Core.Business;
using Welririx.Core.Configuration;
using Welririx.Core.ConfigurationNew;

namespace Welririx.Core
{
	public static class ServerApplication
	{
		private static readonly Dictionary<string, Dictionary<string, string>> _files = new Dictionary<string, Dictionary<string, string>>();
		private static readonly Dictionary<Type, Type> _implementations = new Dictionary<Type, Type>();

		/// <summary>Creates the component whose class has the moniker as its full name; null when there is none.</summary>
		public static IComponent NewComponent(string p_moniker, IAccessUser p_user)
		{
			return NewObject(p_moniker) as IComponent;
		}

		public static IComponent NewComponent(string p_moniker, IUserInfo p_userInfo)
		{
			return NewObject(p_moniker) as IComponent;
		}

		/// <summary>Creates the class that implements the interface T.</summary>
		public static T NewComponent<T>()
		{
			Type implementation;
			lock (_implementations)
			{
				if (!_implementations.TryGetValue(typeof(T), out implementation))
				{
					string owner = typeof(T).Assembly.FullName;
					implementation = AppDomain.CurrentDomain.GetAssemblies()
						.Where(a => a.FullName == owner || a.GetReferencedAssemblies().Any(r => r.FullName == owner))
						.SelectMany(a => LoadableTypes(a))
						.FirstOrDefault(t => t.IsClass && !t.IsAbstract && typeof(T).IsAssignableFrom(t));
					_implementations[typeof(T)] = implementation;
				}
			}
			return implementation == null ? default(T) : (T)Activator.CreateInstance(implementation);
		}

		/// <summary>Creates an object of the class whose full name is the moniker; null when there is none.</summary>
		internal static object NewObject(string p_moniker)
		{
			Type type = AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(p_moniker, false)).FirstOrDefault(t => t != null);
			return type == null || type.IsAbstract ? null : Activator.CreateInstance(type);
		}

		private static IEnumerable<Type> LoadableTypes(Assembly p_assembly)
		{
			try
			{
				return p_assembly.GetTypes();
			}
			catch (ReflectionTypeLoadException e)
			{
				return e.Types.Where(t => t != null);
			}
		}

		public static DateTime GetDateToday()
		{
			return DateTime.Today;
		}

		public static SystemConfig SysConfig
		{
			get { return new SystemConfig(); }
		}

		public static LocalStrings Strings
		{
			get { return new LocalStrings(ReadFile("Strings.xml", "string", "key")); }
		}

		public static ConfigContext ConfigContext
		{
			get { return new ConfigContext(); }
		}

		public static EnumerationsConfig EnumerationsConfig
		{
			get { return new EnumerationsConfig(); }
		}

		/// <summary>The site's root folder: RATETABLE_ROOT, else the application's base folder.</summary>
		internal static string AppRoot
		{
			get { return Environment.GetEnvironmentVariable("RATETABLE_ROOT") ?? AppDomain.CurrentDomain.BaseDirectory; }
		}

		/// <summary>A setting: the environment variable RATETABLE_&lt;NAME&gt;, else the Web.config appSetting; null when neither is there.</summary>
		internal static string Setting(string p_name)
		{
			string value;
			return Environment.GetEnvironmentVariable("RATETABLE_" + p_name.ToUpperInvariant())
				?? (ReadFile("Web.config", "add", "key").TryGetValue(p_name, out value) ? value : null);
		}

		/// <summary>Reads the elements of an XML file under the site's root into a table by one attribute.</summary>
		private static Dictionary<string, string> ReadFile(string p_fileName, string p_element, string p_keyAttribute)
		{
			string path = Path.Combine(AppRoot, p_fileName);
			lock (_files)
			{
				Dictionary<string, string> table;
				if (!_files.TryGetValue(path, out table))
				{
					table = new Dictionary<string, string>();
					if (File.Exists(path))
					{
						foreach (XElement element in XDocument.Load(path).Descendants(p_element).Where(e => e.Attribute(p_keyAttribute) != null))
						{
							XAttribute value = element.Attribute("value");
							table[element.Attribute(p_keyAttribute).Value] = value != null ? value.Value : element.Value;
						}
					}
					_files[path] = table;
				}
				return table;
			}
		}
	}

	/// <summary>The system settings that callers read.</summary>
	public class SystemConfig
	{
		public CultureInfo Culture
		{
			get { return CultureInfo.CurrentCulture; }
		}
	}

	/// <summary>The site's strings; a key that is missing comes back as the key.</summary>
	public class LocalStrings
	{
		private readonly Dictionary<string, string> _strings;

		internal LocalStrings(Dictionary<string, string> p_strings)
		{
			_strings = p_strings;
		}

		public string LoadLocalString(string p_key)
		{
			string text;
			return _strings.TryGetValue(p_key, out text) ? text : p_key;
		}

		public string LoadLocalString(string p_key, object p_owner, params string[] p_args)
		{
			string text = LoadLocalString(p_key);
			return p_args == null || p_args.Length == 0 ? text : string.Format(text, p_args);
		}

		public Result LoadLocalString(ref string p_message, object p_owner, string p_key)
		{
			p_message = LoadLocalString(p_key);
			return Result.Success;
		}
	}
}
