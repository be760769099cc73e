/*
 * Declares the form, node-information group area, grid, navigation bar and the check boxes for
 * future and expired items. Loading does no work itself.
 */
namespace Welririx.Resources.RateTable
{
    using System;
    using Welririx.UI.Web.Controls;

    public class RateTableSelectMeterDetail : Page
    {
        protected System.Web.UI.HtmlControls.HtmlForm Form1;
        protected Welririx.UI.Web.Controls.GroupArea gaNodeInfo;
        protected Welririx.UI.Web.Controls.CheckBox cbShowFuture;
        protected Welririx.UI.Web.Controls.CheckBox cbShowExpired;
        protected Welririx.UI.Web.Controls.Grid gdNodeInfo;
        protected Welririx.UI.Web.Controls.NavigationBar nbNodeInfo;

        /// <summary>
        /// Empty handler: nothing is bound or filled here when the page loads.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {

        }
    }
}
