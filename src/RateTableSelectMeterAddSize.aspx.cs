/*
 * Declares the form, node-info group, size, type, effective and expiry fields and navigation bar
 * of a page; Page_Load is empty.
 */
using System;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

namespace Welririx.Resources.RateTable
{
	public class RateTableSelectMeterAddSize : Welririx.UI.Web.Controls.Page
	{
		protected System.Web.UI.HtmlControls.HtmlForm form1;
		protected Welririx.UI.Web.Controls.GroupArea 	gaNodeInfo;
		protected Welririx.UI.Web.Controls.EditBox ebSize;
		/// <summary>
		/// Declared as a drop-down box despite its eb prefix.
		/// </summary>
		protected Welririx.UI.Web.Controls.DropDownBox	ebCompType;
		protected Welririx.UI.Web.Controls.EditBox ebEffectiveDate;
		protected Welririx.UI.Web.Controls.EditBox ebExpire;
		protected Welririx.UI.Web.Controls.NavigationBar nbNewMeterNodeInfo;
	
		protected void Page_Load(object sender, System.EventArgs e)
		{
		}
	}
}
