using System;
using System.ComponentModel;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

using Welririx.Core;
using Welririx.Core.Localization;
using Welririx.Core.Security;

namespace Welririx.Resources.RateTable
{
	/// <summary>
	/// User control for a range detail's charges, unit of measure and step count; stepped rates and
	/// dates appear in the nested containers. No server-side logic yet.
	/// </summary>
	public class RateTableModifyDetailRangeDisplay : System.Web.UI.UserControl
	{
		protected Welririx.UI.Web.Controls.EditBox ebType;
		protected Welririx.UI.Web.Controls.EditBox ebMinCharge;
		protected Welririx.UI.Web.Controls.EditBox ebStandardCycleDays;
		protected Welririx.UI.Web.Controls.EditBox ebMaxCharge;
		protected Welririx.UI.Web.Controls.EditBox ebRatePerUnit;
		protected Welririx.UI.Web.Controls.GroupArea gaRateTableInformation;
		protected Welririx.UI.Web.Controls.GroupArea gaRateTableInformationMain;
		protected Welririx.UI.Web.Controls.DropDownBox ddbUOM;
		protected Welririx.UI.Web.Controls.DropDownBox ddbNumberOfSteps;
		protected Welririx.UI.Web.Controls.CheckBox chkRecurring;
		protected Welririx.UI.Web.Controls.UserControlContainer uccSteppedRates;
		protected Welririx.UI.Web.Controls.GroupArea gaSteppedRatesContainer;
		protected Welririx.UI.Web.Controls.UserControlContainer uccDateContainer;

		#region Page_Load
		/// <summary>
		/// Page_Load event handler, is called everytime the page loads.
		/// </summary>
		private void Page_Load(object sender, System.EventArgs e)
		{
		}
		#endregion

		#region Web Form Designer generated code
		/// <summary>
		/// The Load handler is attached before base.OnInit, in the same order the designer expects.
		/// </summary>
		override protected void OnInit(EventArgs e)
		{
			//
			// CODEGEN: This call is required by the ASP.NET Web Form Designer.
			//
			InitializeComponent();
			base.OnInit(e);
		}
		
		/// <summary>
		///		Required method for Designer support - do not modify
		///		the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{    
			this.Load += new System.EventHandler(this.Page_Load);

		}
		#endregion
	}
}
