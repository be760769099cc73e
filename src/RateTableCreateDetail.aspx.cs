using System;
using System.ComponentModel;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

namespace Welririx.Resources.RateTable
{
	/// <summary>
	/// Page for choosing where a new rate detail applies; the controls are declared here and the
	/// page load does nothing.
	/// </summary>
	public class RateTableCreateDetail : Welririx.UI.Web.Controls.Page
	{
		protected Welririx.UI.Web.Controls.NavigationBar nbCreateNewRateDetail;
		protected Welririx.UI.Web.Controls.Grid gdService;
		protected Welririx.UI.Web.Controls.Grid gdAccountAddress;
		protected Welririx.UI.Web.Controls.RadioButtonArray rbaRateType;
		protected Welririx.UI.Web.Controls.Label lblAddressService;
		protected Welririx.UI.Web.Controls.GroupArea 	gaCreateNewRateDetail;
		protected Welririx.UI.Web.Controls.Label lblAccountService;
		protected Welririx.UI.Web.Controls.GroupArea 	gaAccountAddress;
		protected Welririx.UI.Web.Controls.GroupArea 	gaService;
		protected Welririx.UI.Web.Controls.GridColumn gcAccountAddressQualifiedColumn;
		protected Welririx.UI.Web.Controls.GridColumn gcServiceQualifiedColumn;
		protected Welririx.UI.Web.Controls.Label lblRateType;
	
		#region Page Load		
		/// <summary>
		/// Covers the page load event for the page
		/// </summary>
		/// <param name="sender">Sender object</param>
		/// <param name="e">Event Arguments</param>
		private void Page_Load(object sender, System.EventArgs e)
		{
		}
		#endregion

		#region Web Form Designer generated code
		/// <summary>
		/// InitializeComponent runs before base.OnInit so the Load handler is attached before the
		/// page's load stage.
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
