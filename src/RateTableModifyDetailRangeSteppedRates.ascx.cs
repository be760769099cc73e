/*
 * Declares the controls of a ten-step rate form: for each step from 1 to 10, a text template, a
 * quantity edit box and a rate edit box, plus the quantity and rate labels and the surrounding
 * group area. ASP.NET binds each protected field to the markup control whose ID matches its name,
 * so renaming a field without renaming its control leaves the field null. Nothing here reads or
 * writes these controls, and Page_Load is empty.
 */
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
	public class RateTableModifyDetailRangeSteppedRates : System.Web.UI.UserControl
	{
		/// <summary>
		/// The fields are listed out of step order; the number in each name, not its position,
		/// pairs a template with its edit boxes.
		/// </summary>
		protected Welririx.UI.Web.Controls.TextTemplate ttStep10;
		protected Welririx.UI.Web.Controls.TextTemplate ttStep9;
		protected Welririx.UI.Web.Controls.TextTemplate ttStep8;
		protected Welririx.UI.Web.Controls.TextTemplate ttStep7;
		protected Welririx.UI.Web.Controls.TextTemplate ttStep6;
		protected Welririx.UI.Web.Controls.TextTemplate ttStep5;
		protected Welririx.UI.Web.Controls.TextTemplate ttStep4;
		protected Welririx.UI.Web.Controls.TextTemplate ttStep3;
		protected Welririx.UI.Web.Controls.EditBox ebRateStep10;
		protected Welririx.UI.Web.Controls.EditBox ebRateStep9;
		protected Welririx.UI.Web.Controls.EditBox ebRateStep8;
		protected Welririx.UI.Web.Controls.EditBox ebRateStep7;
		protected Welririx.UI.Web.Controls.EditBox ebRateStep6;
		protected Welririx.UI.Web.Controls.EditBox ebRateStep5;
		protected Welririx.UI.Web.Controls.EditBox ebRateStep4;
		protected Welririx.UI.Web.Controls.EditBox ebRateStep3;
		protected Welririx.UI.Web.Controls.EditBox ebRateStep2;
		protected Welririx.UI.Web.Controls.EditBox ebRateStep1;
		protected Welririx.UI.Web.Controls.EditBox ebQuantityStep10;
		protected Welririx.UI.Web.Controls.EditBox ebQuantityStep9;
		protected Welririx.UI.Web.Controls.EditBox ebQuantityStep8;
		protected Welririx.UI.Web.Controls.EditBox ebQuantityStep7;
		protected Welririx.UI.Web.Controls.EditBox ebQuantityStep6;
		protected Welririx.UI.Web.Controls.EditBox ebQuantityStep5;
		protected Welririx.UI.Web.Controls.EditBox ebQuantityStep4;
		protected Welririx.UI.Web.Controls.EditBox ebQuantityStep3;
		protected Welririx.UI.Web.Controls.EditBox ebQuantityStep2;
		protected Welririx.UI.Web.Controls.Label lblRate;
		protected Welririx.UI.Web.Controls.Label lblQuantity;
		protected Welririx.UI.Web.Controls.EditBox ebQuantityStep1;
		protected Welririx.UI.Web.Controls.TextTemplate ttStep1;
		protected Welririx.UI.Web.Controls.GroupArea gaSteppedRates;
		protected Welririx.UI.Web.Controls.TextTemplate ttStep2;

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
		/// Page_Load is attached to Load here in OnInit, which ASP.NET runs before Load, so the
		/// handler is in place when Load fires.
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
