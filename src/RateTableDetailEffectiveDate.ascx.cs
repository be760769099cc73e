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

namespace Welririx.Resources.RateTable
{
	/// <summary>
	/// This class holds the EffectiveDate User control for the RateTable detail data
	/// </summary>
	public class RateTableDetailEffectiveDate : System.Web.UI.UserControl
	{
		/// <summary>
		/// Group area holding the effective date
		/// </summary>
		protected Welririx.UI.Web.Controls.GroupArea gaRateTableDetailEffectiveDate;

		/// <summary>
		/// Edit box for the effective date
		/// </summary>
		protected Welririx.UI.Web.Controls.EditBox ebEffectiveDate;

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
            // InitializeComponent runs before base.OnInit so the Load handler is attached before
            // the framework continues the control's init lifecycle. The handler is empty, so
            // moving it would change nothing visible today, but any load logic added later depends
            // on this wiring being in place.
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
