// Stand-in for the platform's popup applets: the results a dialog closes with, and the search
// applet that lists the components matching its criteria.
namespace Welririx.UI.Web.Popup
{
	/// <summary>How a dialog was closed.</summary>
	public enum ViewDialogResults
	{
		Save,
	}
}
