using System;
using System.ComponentModel;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using Welririx.UI.Web.Controls;
using Welririx.Core;
using Welririx.UI.Web;

namespace Welririx.Resources.RateTable
{
	/// <summary>
	/// Page shell for managing rate table details; the visible content comes from the declared
	/// controls in the markup.
	/// </summary>
	public class ManageRateTableDetail : Welririx.UI.Web.Controls.Page
	{
		protected Welririx.UI.Web.Controls.GroupBox GroupBox1;
		protected Welririx.UI.Web.Controls.GroupBox GroupBox2;
		protected Welririx.UI.Web.Controls.NavigationBar NavigationBar1;
		protected Welririx.UI.Web.Controls.Tree trRateTableSetupTree;
		protected Welririx.UI.Web.Controls.MenuCommand MenuCommand;
		protected Welririx.UI.Web.Controls.MenuCommand mcCreateRateTableSetup;
		protected Welririx.UI.Web.Controls.UserControlContainer uccDetailInfo;
		protected Welririx.UI.Web.Controls.Splitter Splitter1;

		private void Page_Load(object sender, System.EventArgs e)
		{
			
		}

		#region Web Form Designer generated code
		/// <summary>
		/// InitializeComponent must run before base.OnInit so Page_Load is wired before the base
		/// page's init work.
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
