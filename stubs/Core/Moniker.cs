// Stand-in for the platform's Moniker: a component's full name, "<family>.<component>".
namespace Welririx.Core
{
	/// <summary>The name a component is created by: its family (the text before the last dot) and its component name.</summary>
	public class Moniker
	{
		public Moniker(string p_monikerName)
		{
			MonikerName = p_monikerName;
		}

		public string MonikerName { get; private set; }

		public static string GetFamilyName(string p_monikerName)
		{
			return p_monikerName.Substring(0, System.Math.Max(0, p_monikerName.LastIndexOf('.')));
		}

		public static string GetCompName(string p_monikerName)
		{
			return p_monikerName.Substring(p_monikerName.LastIndexOf('.') + 1);
		}
	}
}
