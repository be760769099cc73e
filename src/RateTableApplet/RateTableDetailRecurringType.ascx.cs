using System;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using Welririx.Core.Business;
using Welririx.Core.AccessControl;
using Welririx.UI.Web.Controls;
using Welririx.UI.Web.Controls.WebParts;
using Welririx.UI.Web.Events;
using Welririx.Billing;

namespace RateTableApplet
{
	/// <summary>
	/// This class holds the Date range User control for the RateTable detail data
	/// </summary>
	public class RateTableDetailRecurringType : System.Web.UI.UserControl
	{
		/// <summary>
		/// Edit box for the effective from date
		/// </summary>
		protected Welririx.UI.Web.Controls.EditBox ebEffectiveDate;

		/// <summary>
		/// Edit box for the effective to date
		/// </summary>
		protected Welririx.UI.Web.Controls.EditBox ebEffectiveToDate;

		/// <summary>
		/// Group area holding the date range
		/// </summary>
		protected Welririx.UI.Web.Controls.GroupArea gaDateRange;

		/// <summary>
		/// Event that is raised when the control is invoked
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void Page_Load(object sender, System.EventArgs e)
		{
		}

        /// <summary>
        /// Overrides the page's OnInit
        /// </summary>
        /// <param name="e"></param>
        protected override void OnInit(EventArgs e)
        {
            //
            // CODEGEN: This call is required by the ASP.NET Web Form Designer.
            //
            InitializeComponent();
            // Same ordering as the other detail controls: the Load handler is wired before
            // base.OnInit so it fires during this control's load phase. Page_Load is empty, so the
            // effective from and to dates are read and written only through the declared edit
            // boxes by whatever hosts this control.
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
	}
}
