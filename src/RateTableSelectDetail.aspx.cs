using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using Welririx.Core.Business;
using Welririx.Core.AccessControl;
using Welririx.UI.Web.Controls;
using Welririx.UI.Web.Controls.WebParts;

namespace Welririx.Resources.RateTable
{
	/// <summary>
	/// This class holds the code for the RateTableSelectDetail.aspx page.
	/// </summary>
	/// 
	/// <remarks>
	/// This class utilizes the current User object and Applets to 
	/// interact with the HTML display.
	/// </remarks>
	/// <seealso cref="Welririx.Core.AccessControl.IAccessUser"/>   
	/// <seealso cref="Welririx.UI.Web.Controls.Page"/>   
	///
	/// <preliminary/> 
	public class RateTableSelectDetail : Welririx.UI.Web.Controls.Page

	{
		//-------------------------------
		#region gaNodeInfo Declaration
		protected Welririx.UI.Web.Controls.GroupArea gaNodeInfo;
		#endregion

		//-------------------------------
		#region nbNodeInfo Declaration
		protected Welririx.UI.Web.Controls.NavigationBar nbNodeInfo;
		#endregion

		//-------------------------------
		#region button1 Declaration
		protected Welririx.UI.Web.Controls.Button button1;
		#endregion

		//-------------------------------
		#region button2 Declaration
		protected Welririx.UI.Web.Controls.Button button2;
		#endregion

		//-------------------------------
		#region button3 Declaration
		protected Welririx.UI.Web.Controls.Button button3;
		#endregion

		//-------------------------------
		#region gdNodeInfo Declaration
		protected Welririx.UI.Web.Controls.Grid gdNodeInfo;
		#endregion


		/// <summary>
		/// Page_Load for RateTableSelectDetail page
		/// </summary>
		/// <param name="sender">Object</param>
		/// <param name="e">Event</param>
		private void Page_Load(object sender, System.EventArgs e)
		{
		}

		#region Web Form Designer generated code
		/// <summary></summary>
		/// <param name="e"></param>
		override protected void OnInit(EventArgs e)
		{
			//
			// CODEGEN: This call is required by the ASP.NET Web Form Designer.
			//
			InitializeComponent();
			// Designer wiring runs before base.OnInit, so Page_Load is attached before the page
			// continues initialising. The page does no load work; its group area, navigation bar,
			// buttons and grid are driven by markup and applets. Keep InitializeComponent first if
			// handlers are added.
			base.OnInit(e);
		}

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.Load += new System.EventHandler(this.Page_Load);
		}
		#endregion

	}
}
