using System;

using Welririx.Core;
using Welririx.Core.Business;
using Welririx.Core.AccessControl;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;
using Welririx.UI.Web.Events;

using System.Data;

namespace Welririx.Resources.RateTable
{
    /// <summary>
    /// Visual Applet for Formula Popup window
    /// </summary>
    public class RateTableDetailValueFormulaPopupApplet : ChildVisualApplet
    {
        #region class resultCodeApplet struct
        /// <summary>
        /// Result code definitions returned by Applets.
        /// </summary>
        public struct ResultCodesApplet
        {
            #region FAILEDOperation
            //-------------------------------
            public const long FAILEDOperation = 1;
            #endregion

            #region FAILEDLoad
            //-------------------------------
            public const long FAILEDLoad = 2;
            #endregion

            #region NOTFOUNDControl
            //-------------------------------
            /// <summary>
            /// <value>3</value>
            /// <p>
            /// Type: Control not found
            /// </p>
            /// </summary>
            public const long NOTFOUNDControl = 3;
            #endregion

            #region NULLComponent
            //-------------------------------
            /// <summary>
            /// <value>0</value>
            /// <p>
            /// Meaning: Cannot create the database entry because the passed object is null.
            /// </p>
            /// <p>
            /// Method: Checks the variable to be added and fails if it is null.
            /// </p>
            /// <p>
            /// Type: Error
            /// </p>
            /// </summary>
            public static long NULLComponent = 0;
            #endregion
        }
        #endregion

        #region m_HANSENEVENTMoniker String
        //-------------------------------
        /// <summary>
        /// Constant for moniker related to the WelririxEvent component.
        /// </summary>
        public const string m_HANSENEVENTMoniker = "Welririx.Core.WelririxEvent";
        #endregion

        #region m_EVENTHANDLERMoniker String
        //-------------------------------
        /// <summary>
        /// Constant for moniker related to the EventHandlerMoniker component.
        /// </summary>
        public const string m_EVENTHANDLERMoniker = "Welririx.Core.EventHandler";
        #endregion

        #region m_CODEEVENTApplet String
        //-------------------------------
        /// <summary>
        /// Constant for moniker of CodeEventApplet.
        /// </summary>
        public const string m_CODEEVENTApplet = "Welririx.EventMaintenance.CodeEventApplet";
        #endregion

        #region m_PAGEURL String
        //-------------------------------
        /// <summary>
        /// Constant for Page
        /// </summary>
        public const string m_PAGEURL = "RateTableDetailValueFormulaPopup.aspx";
        #endregion

        #region m_GRIDFORMULA String
        //-------------------------------
        /// <summary>
        /// Constant for grdFormula
        /// </summary>
        public const string m_GRIDFORMULA = "grdFormula";
        #endregion

        #region m_ADDACCESS String
        //-------------------------------
        /// <summary>
        /// Constant for AddAccess
        /// </summary>
        public const string m_ADDACCESS = "AddAccess";
        #endregion

        #region m_UPDATEACCESS String
        //-------------------------------
        /// <summary>
        /// Constant for UpdAccess
        /// </summary>
        public const string m_UPDATEACCESS = "UpdAccess";
        #endregion

        #region m_DELETEACCESS String
        //-------------------------------
        /// <summary>
        /// Constant for DeleteAccess
        /// </summary>
        public const string m_DELETEACCESS = "DeleteAccess";
        #endregion

        #region m_OWNER String
        //-------------------------------
        /// <summary>
        /// Constant for Owner
        /// </summary>
        public const string m_OWNER = "Owner";
        #endregion

        #region m_EVTNAME String
        //-------------------------------
        /// <summary>
        /// Constant for EvtName
        /// </summary>
        public const string m_EVTNAME = "EvtName";
        #endregion
        #region  PageUrl

        protected override string PageUrl
        {
            // The popup page is resolved relative to the applet's own PagePath, so the .aspx must
            // live in the same folder as the applet's other pages.
            get { return this.PagePath + "/" + m_PAGEURL; }
        }
        #endregion

        #region CleanUpSessionVariable
        //-------------------------------
        /// <summary>
        /// Call to clean up the session variables
        /// </summary>
        protected override void CleanUpStateSettings()
        {
            // Every key saved in InitView is cleared here, so a later popup never sees a stale
            // owner, event name or access ID. A key added to InitView must also be cleared here.
            this.ClearStateValue(m_OWNER);
            this.ClearStateValue(m_EVTNAME);
            this.ClearStateValue(m_ADDACCESS);
            this.ClearStateValue(m_UPDATEACCESS);
            this.ClearStateValue(m_DELETEACCESS);
            base.CleanUpStateSettings();
        }
        #endregion

        #region InitView
        //-------------------------------
        /// <summary>
        /// Creates the View of the Rate Table Setup Window
        /// </summary>
        /// <returns>Result object describing result of operation and error/success codes</returns>
        public Result InitView(string p_Owner, string p_EvtName, string p_PopupTitle, int p_AddAccess, int p_UpdAccess, int p_DelAccess)
        {
            // Owner, event name and the three access IDs are stored in state before the window
            // opens. The popup's later requests (grid load, new, edit) read them back from state,
            // not from these parameters.
            Result result = Result.Success;
            this.SaveStateValue(m_ADDACCESS, p_AddAccess);
            this.SaveStateValue(m_UPDATEACCESS, p_UpdAccess);
            this.SaveStateValue(m_DELETEACCESS, p_DelAccess);
            this.SaveStateValue(m_OWNER, p_Owner);
            this.SaveStateValue(m_EVTNAME, p_EvtName);

            //Open the modal window
            result = base.OpenModalWindow(PageUrl, 600, 286, p_PopupTitle);
            // The window size is fixed at 600 by 286.
            return result;
        }
        #endregion

        #region InitialLoad
        //-------------------------------
        /// <summary>
        /// Called by the framework to initalize the view in response to a request to display the page. 
        /// </summary>
        protected override Result InitialLoad()
        {
            Result result = Result.Success;

            // The grid is loaded only if base initialisation succeeded. A failed base load is
            // returned without touching the grid.
            result += base.InitialLoad();

            if (result.IsSuccess)
            {
                result += LoadRateTableSetupFormulaGrid();
            }

            return result;
        }
        #endregion

        #region OnClickEditFormula()
        //-------------------------------
        /// <summary>
        /// Method to invoke when Edit Button is clicked
        /// </summary>
        /// <returns>
        /// Result, success or failure of operation.
        /// </returns>
        public Result OnClickEditFormula(string p_FormulaKey)
        {
            Result result = Result.Success;

            object objOwner = null;
            // A missing state value comes back as the string default, not null, so owner and
            // evtName always hold strings here.
            this.GetSessionStateValue(m_OWNER, "str", out objOwner);
            string owner = Converter.CastToString(objOwner);

            object objEvtName = null;
            this.GetSessionStateValue(m_EVTNAME, "str", out objEvtName);
            string evtName = Converter.CastToString(objEvtName);

            // Edit opens the same CodeEventApplet as New, with the formula key added as an extra
            // argument after a default string. Both paths reload the grid through
            // OnCloseFormulaEditorWindow when the editor closes.
            result += base.CallChildApplet(m_CODEEVENTApplet, new EventDelegate(OnCloseFormulaEditorWindow), owner, evtName, "component", NullDefault.StringDefault, p_FormulaKey);

            return result;
        }
        #endregion

        #region OnClickNewFormula()
        //-------------------------------
        /// <summary>
        /// Method to invoke when New Formula Button is clicked.
        /// </summary>
        /// <returns>
        /// Result, success or failure of operation.
        /// </returns>
        public Result OnClickNewFormula()
        {
            Result result = Result.Success;

            object objOwner = null;
            this.GetSessionStateValue(m_OWNER, "str", out objOwner);
            string owner = Converter.CastToString(objOwner);

            object objEvtName = null;
            this.GetSessionStateValue(m_EVTNAME, "str", out objEvtName);
            string evtName = Converter.CastToString(objEvtName);

            // New calls the editor without a formula key; only the argument count differs from the
            // edit call.
            result += base.CallChildApplet(m_CODEEVENTApplet, new EventDelegate(OnCloseFormulaEditorWindow), owner, evtName, "component");

            return result;
        }
        #endregion

        #region OnNavigationSelect()
        //-------------------------------
        /// <summary>
        /// Method to invoke when Navigation Button is clicked.
        /// </summary>
        /// <returns>
        /// Result, success or failure of operation.
        /// </returns>
        public Result OnNavigationSelect()
        {
            Result result = Result.Success;
            GridState gdState = (GridState)this.GetControlValue(m_GRIDFORMULA);
            // The modal closes only when a row is selected. Without a selection the popup stays
            // open and success is returned.
            if ((gdState != null) && (gdState.SelectedKey != null))
            {
                result += base.CloseModalView(gdState);
            }

            return result;
        }
        #endregion


        #region OnDblClickFormulaGrid()
        //-------------------------------
        /// <summary>
        /// Method to invoke on if the selected formula is being double clicked.
        /// </summary>
        /// <returns>
        /// Result, success or failure of operation.
        /// </returns>
        public Result OnDblClickFormulaGrid()
        {
            Result result = Result.Success;
            GridState gdState = (GridState)this.GetControlValue(m_GRIDFORMULA);
            // Unlike OnNavigationSelect, this does not check SelectedKey, so a double click closes
            // the modal with whatever grid state exists.
            if (gdState != null)
            {
                result += base.CloseModalView(gdState);
            }

            return result;
        }
        #endregion

        #region OnClickDeleteFormula()
        //-------------------------------
        /// <summary>
        /// Method to invoke on if the selected formula is being deleted.
        /// </summary>
        /// <returns>
        /// Result, success or failure of operation.
        /// </returns>
        public Result OnClickDeleteFormula()
        {
            Result result = Result.Success;

            GridState gdState = (GridState)this.GetControlValue(m_GRIDFORMULA);
            // Only the first deleted key is used. This assumes the grid state is non-null and
            // holds at least one deleted key. An empty list throws instead of returning a Result.
            int handlerKey = Converter.CastToInt(gdState.DeletedKeys[0]);

            IEventHandler eventHandler = this.NewComponent(m_EVENTHANDLERMoniker, CurrentUser) as IEventHandler;
            if (eventHandler != null)
            {
                eventHandler.HandlerKey = handlerKey;
                // The handler is loaded before the transaction starts, so a key that fails to load
                // never opens a transaction.
                result += eventHandler.LoadByKey();
                if (result.IsSuccess)
                {
                    result += eventHandler.BeginTransaction();
                    if (result.IsSuccess)
                    {
                        result += eventHandler.Delete();
                    }

                    // A failure in BeginTransaction or Delete leads to a rollback. The commit and
                    // rollback results are not added to the returned Result.
                    if (result.IsSuccess)
                    {
                        eventHandler.CommitTransaction();
                    }
                    else
                    {
                        eventHandler.RollBackTransaction();
                    }
                }
                else
                {
                    // Result codes come from this applet's own struct: FAILEDLoad is 2, which differs
                    // from BillingSupport's numbering.
                    result += new Result(this, ResultCodesApplet.FAILEDLoad, ResultSeverity.Error, "Load Failed  of component in OnClickDeleteFormula().");
                }
            }
            else
            {
                result += new Result(this, ResultCodesApplet.NULLComponent, ResultSeverity.Error, "NULL  component in CompList in OnClickDeleteFormula().");
            }

            return result;
        }
        #endregion

        #region OnCloseFormulaEditorWindow()
        //-------------------------------
        /// <summary>
        /// Method to call when a event formula is created from Code event Applet.
        /// </summary>
        public Result OnCloseFormulaEditorWindow(params object[] p_parms)
        {
            Result result = Result.Success;
            // Closing the formula editor always rebuilds the grid from the event, so new or edited
            // formulas appear without a page reload.
            result += LoadRateTableSetupFormulaGrid();
            return result;
        }
        #endregion
        #region GetSessionStateValue()
        //-------------------------------
        /// <summary>
        /// Get the value of a session variable
        /// </summary>
        /// <param name="p_SessionVarName">Session Name</param>
        /// <param name="p_DataType">Data type to return</param>
        /// <param name="p_objValue">Returned value</param>
        private void GetSessionStateValue(string p_SessionVarName, string p_DataType, out object p_objValue)
        {
            object defaultValue = null;
            object tempValue = null;

            // Only "dt", "str" and "int" get typed defaults. Any other type string leaves the
            // default null.
            switch (p_DataType)
            {
                case "dt":
                    {
                        defaultValue = NullDefault.DateTimeDefault;
                        break;
                    }
                case "str":
                    {
                        defaultValue = NullDefault.StringDefault;
                        break;
                    }
                case "int":
                    {
                        defaultValue = NullDefault.IntDefault;
                        break;
                    }
            }

            tempValue = this.GetStateValue(p_SessionVarName);

            // A stored value replaces the default only when it is non-null. For example, an unset
            // "int" key yields NullDefault.IntDefault.
            if (tempValue != null)
            {
                defaultValue = tempValue;
            }

            p_objValue = defaultValue;

        }
        #endregion

        #region LoadRateTableSetupFormulaGrid()
        //-------------------------------
        /// <summary>
        /// Call to load the Formula Grid
        /// </summary>
        /// <returns>
        /// Result, success or failure of operation.
        /// </returns>
        private Result LoadRateTableSetupFormulaGrid()
        {
            Result result = Result.Success;

            object temp = null;

            this.GetSessionStateValue(m_OWNER, "str", out temp);
            string owner = Converter.CastToString(temp);

            this.GetSessionStateValue(m_EVTNAME, "str", out temp);
            string evtName = Converter.CastToString(temp);

            DataTable dtFormula = new DataTable();
            // gcIntName holds the handler key and gcDispName the display name. These column names
            // must match the grid's column bindings.
            dtFormula.Columns.Add("gcDispName");
            dtFormula.Columns.Add("gcIntName");

            // Get the HanEvt
            IWelririxEvent hanEvt = this.NewComponent(m_HANSENEVENTMoniker, CurrentUser) as IWelririxEvent;
            if (hanEvt != null)
            {
                // The owner moniker is split into family and component name to find the event. An
                // owner with an unexpected shape makes Load fail and adds FAILEDLoad.
                hanEvt.ProductFamilyName = Moniker.GetFamilyName(owner);
                hanEvt.BusinessObjectName = Moniker.GetCompName(owner);
                hanEvt.Name = evtName;
                result += hanEvt.Load();
                if (result.IsSuccess)
                {
                    foreach (IEventHandler eventHandler in hanEvt.AssociatedEvents)
                    {
                        DataRow rw = dtFormula.NewRow();
                        rw["gcIntName"] = eventHandler.HandlerKey;
                        rw["gcDispName"] = eventHandler.HandlerDisplayName;

                        dtFormula.Rows.Add(rw);
                    }

                    // If the grid control is on this page, access IDs are applied along with the
                    // data. Otherwise, as during a callback, only the stored grid state is
                    // refreshed, which assumes that state exists.
                    Grid tempGrid = (Grid)this.FindControl(m_GRIDFORMULA);
                    if (tempGrid != null)
                    {
                        this.GetSessionStateValue(m_ADDACCESS, "int", out temp);
                        int addAccess = Converter.CastToInt(temp);

                        this.GetSessionStateValue(m_UPDATEACCESS, "int", out temp);
                        int update = Converter.CastToInt(temp);

                        this.GetSessionStateValue(m_DELETEACCESS, "int", out temp);
                        int delete = Converter.CastToInt(temp);

                        tempGrid.AddAccessID = addAccess;
                        tempGrid.EditAccessID = update;
                        tempGrid.DeleteAccessID = delete;
                        tempGrid.AddData(dtFormula,false);
                    }
                    else
                    {
                        GridState gdState = (GridState)this.GetControlValue(m_GRIDFORMULA);
                        gdState.AddData(dtFormula, false);
                    }
                }
                else
                {
                    result += new Result(this, ResultCodesApplet.FAILEDLoad, ResultSeverity.Error, "Load Fail of IWelririxEvent in LoadRateTableSetupFormulaGrid().");
                }

            }

            return result;
        }
        #endregion


    }
}
