/*
 * A modal popup for cloning a rate table. The caller passes a rate table key to InitView, which
 * stores it on a setup component created in SetDefaultValues and then opens the page. On initial
 * load that component is loaded, and for CDR root rate codes the percent-increase and
 * decimal-places boxes are made not required. On save, the page controls are validated and the new
 * effective date is checked for overlap within the same rate code; only when there is no overlap
 * is the table cloned and the modal closed. Errors accumulate in a Result through +=, and most
 * steps run only while it is still a success.
 */
using System;
using Welririx.Core;
using Welririx.Core.Business;
using Welririx.Utilities.Strings;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;

namespace Welririx.Resources.RateTable
{
  /// <summary>
  /// Popup applet that clones a rate table.
  /// </summary>

  public class RateTableClonePopupApplet : ChildVisualApplet
  {
    #region Local Constants
    /// <summary>
    /// Moniker strings passed to ServerApplication.NewComponent to create the setup component and
    /// the setup collection.
    /// </summary>
    private const string _RATETABLESETUPMoniker = "Welririx.Resources.RateTable.RateTableSetup";
    private const string _RATETABLESETUPCOLLECTIONMoniker = "Welririx.Resources.RateTable.RateTableSetupCollection";
    /// <summary>
    /// ID of the setup component in CompList. SetDefaultValues adds it, and InitView,
    /// LoadRateTableSetup and DefaultSaveRule fetch it by this ID, so it is the state shared across
    /// requests.
    /// </summary>
    private const string _RATETABLESETUP = "RateTableSetup";

    private const string _PAGEUrl = "RateTableClonePopup.aspx";
    private const string _TITLE = "Clone Rate Table";
    /// <summary>
    /// Popup size passed to OpenModalWindow.
    /// </summary>
    private const int _WIDTH = 320;
    private const int _HEIGHT = 390;
    /// <summary>
    /// Raw control IDs; they are passed through GetDecoratedName before being sent in page
    /// commands.
    /// </summary>
    private const string _EFFECTIVEDATEEditBox = "ebNewEffectiveDate";
    private const string _PERCENTINCREASEEditBox = "ebPercentIncrease";
    private const string _DECIMALPLACESEditBox = "ebDecimalPlaces";
    #endregion

    #region Result Codes
    /// <summary>
    /// Codes for the Results this applet creates: NULLComponent for a missing component, FAILEDLoad
    /// for a failed load, NOTFOUNDData for an empty load, and FAILEDOperation for message display
    /// failures.
    /// </summary>
    public struct ResultCodesApplet
    {
      public const long NULLComponent = 0;
      public const long FAILEDLoad = 1;
      public const long NOTFOUNDData = 2;
      public const long FAILEDOperation = 3;
    }
    #endregion

    #region Property Overrides
    protected override string PageUrl
    {
      get
      {
        // For example, a PagePath of "/Resources" gives "/Resources/RateTableClonePopup.aspx".
        return PagePath + "/" + _PAGEUrl;
      }
    }
    #endregion

    #region Construction
    /// <summary>
    /// RateTableClonePopupApplet constructor.
    /// </summary>
    public RateTableClonePopupApplet()
    {
    }
    #endregion

    #region Initialization
    protected override Result SetDefaultValues()
    {
      Result l_rResult = Result.Success;

      l_rResult += base.SetDefaultValues();

      if (l_rResult.IsSuccess)
      {
        // The component is created only after the base defaults succeed. If it cannot be created,
        // nothing is added and no error is raised here; InitView reports it later as a critical
        // NULLComponent.
        IRateTableSetup objRateTableSetup = ServerApplication.NewComponent(_RATETABLESETUPMoniker, CurrentUser) as IRateTableSetup;
        if (objRateTableSetup != null)
        {
          CompList.Add(objRateTableSetup, _RATETABLESETUP);
        }
      }
      return l_rResult;
    }

    protected override void CleanUpStateSettings()
    {
      base.CleanUpStateSettings();
    }

    /// <summary>
    /// Set the rate table key and open the popup window.
    /// </summary> 
    /// <param name="p_iRateTableSetupKey">Key of the rate table to clone.</param> 
    /// <returns>Result of operation.</returns> 
    public Result InitView(int p_iRateTableSetupKey)
    {
      Result l_rResult = Result.Success;

      // l_rResult is still Success at this point, so this block always runs.
      if (l_rResult.IsSuccess)
      {
        IRateTableSetup objRateTableSetup = CompList.GetByID(_RATETABLESETUP) as IRateTableSetup;
        if (objRateTableSetup != null)
        {
          // LoadByKey takes no key argument, so the key set here is what LoadRateTableSetup loads
          // when the page starts.
          objRateTableSetup.RateTableSetupKey = p_iRateTableSetupKey;
        }
        else
        {
          l_rResult += new Result(this, ResultCodesApplet.NULLComponent, ResultSeverity.Critical,
                                  "RateTableSetup is null in InitView().");
        }

        if (l_rResult.IsSuccess)
        {
          // The popup opens only when the key was stored.
          l_rResult += OpenModalWindow(PageUrl, _WIDTH, _HEIGHT, _TITLE);
        }
      }
      return l_rResult;
    }

    /// <summary>
    /// Initial view load event.
    /// </summary> 
    /// <returns>Result of operation.</returns> 
    protected override Result InitialLoad()
    {
      Result l_rResult = Result.Success;

      l_rResult += base.InitialLoad();
      if (l_rResult.IsSuccess)
      {
        l_rResult += SetViewTabTitle(_TITLE);
      }

      if (l_rResult.IsSuccess)
      {
        // The component is loaded only after the tab title was set successfully.
        l_rResult += LoadRateTableSetup();
      }
      return l_rResult;
    }
    #endregion

    /// <summary>
    /// Save rule event handler. Validate the new effective date then call CloneRateTable().
    /// </summary> 
    /// <returns>Result of operation.</returns> 
    public override Result DefaultSaveRule()
    {
      Result l_rResult = Result.Success;

      int l_iRateCodeKey;

      // When control validation fails, Success is returned with no save, and the popup stays open.
      if (ValidatePageControls())
      {
        IRateTableSetup objRateTableSetup = CompList.GetByID(_RATETABLESETUP) as IRateTableSetup;

        if (objRateTableSetup != null)
        {
          // The overlap check is scoped to the rate code of the table being cloned.
          l_iRateCodeKey = objRateTableSetup.RateCode.RateCodeKey;

          IRateTableSetupCollection objRateTableSetupCollection = ServerApplication.NewComponent(_RATETABLESETUPCOLLECTIONMoniker, CurrentUser) as IRateTableSetupCollection;
          if (objRateTableSetupCollection != null)
          {
            // Set by the validation call through its ref parameter.
            bool l_bIsDateOverlapping = NullDefault.BoolDefault;

            l_rResult += objRateTableSetupCollection.ValidateRateTableSetupEffectiveDate(1, l_iRateCodeKey, objRateTableSetup.NewEffectiveDate, ref l_bIsDateOverlapping);
            
            if (l_rResult.IsSuccess)
            {
              if (!l_bIsDateOverlapping)
              {
                // The clone runs only when no overlapping effective date was found.
                l_rResult += objRateTableSetup.CloneRateTable(RateTableSetupDefaultNode.NodeName);
                if (l_rResult.IsSuccess)
                {
                  // The modal closes only after the clone succeeds. "Save" and the result code are
                  // passed back to the opener.
                  l_rResult += CloseModalView(true, "Save", l_rResult.Code);
                }
              }
              else
              {
                // An overlap is not a critical error. A localized message is shown at the
                // effective date box, and the popup stays open for correction.
                l_rResult += DisplayMessage("INVALIDNewEffectiveDate", _EFFECTIVEDATEEditBox);
              }
            }
          }
          else
          {
            l_rResult += new Result(this, ResultCodesApplet.NULLComponent, ResultSeverity.Critical,
                                    "RateTableSetupCollection failed to load in DefaultSaveRule().");
          }
        }
        else
        {
          l_rResult += new Result(this, ResultCodesApplet.NULLComponent, ResultSeverity.Critical,
                                "RateTableSetup failed to load in DefaultSaveRule().");
        }
      }
      return l_rResult;
    }

    /// <summary>
    /// Display a validation message or a message box.
    /// </summary> 
    /// <param name="p_strMsgID">Message Id.</param> 
    /// <param name="p_strControlID">Control Id.</param> 
    /// <returns>Result of operation.</returns> 
    private Result DisplayMessage(string p_strMsgID, string p_strControlID)
    {
      Result l_rResult = Result.Success;
      string l_strMessage = NullDefault.StringDefault;

      // Loads the localized text for the message ID from this applet's string resources.
      l_rResult += ServerApplication.Strings.LoadLocalString(ref l_strMessage, this, p_strMsgID);

      if (l_rResult.IsSuccess)
      {
        // A control ID equal to NullDefault.StringDefault selects an OK message box. Any other ID
        // attaches the text as an inline validation message on that decorated control.
        if (p_strControlID.Equals(NullDefault.StringDefault))
        {
          l_rResult += OpenMessageBox(l_strMessage, CmdShowMessageBox.MessageBoxType.OK);
        }
        else
        {
          l_rResult += Page.AddCommand(new CmdSetValidationMsg(GetDecoratedName(p_strControlID), l_strMessage));
        }

        // If either display command fails, a critical FAILEDOperation is added on top of the
        // existing failure.
        if (!l_rResult.IsSuccess)
        {
          l_rResult += new Result(this, ResultCodesApplet.FAILEDOperation, ResultSeverity.Critical,
                                  "Display Message failed in DisplayMessage().");
        }
      }
      else
      {
        l_rResult += new Result(this, ResultCodesApplet.FAILEDOperation, ResultSeverity.Critical,
                                "Unable to read resource file in DisplayMessage().");
      }
      return l_rResult;
    }

    /// <summary>
    /// Load the component.
    /// </summary> 
    /// <returns>Result of operation.</returns> 
    private Result LoadRateTableSetup()
    {
      Result l_rResult = Result.Success;
      IRateTableSetup objRateTableSetup = CompList.GetByID(_RATETABLESETUP) as IRateTableSetup;
      RateTableUtilities objRateTableUtilities = new RateTableUtilities(CurrentUser);

      if (objRateTableSetup != null)
      {
        l_rResult += objRateTableSetup.LoadByKey();
        if (l_rResult.IsSuccess)
        {
          // A load can succeed but still flag no data. That case becomes a critical NOTFOUNDData,
          // and the CDR check is skipped.
          if (l_rResult.IsNoDataFound)
          {
            l_rResult += new Result(this, ResultCodesApplet.NOTFOUNDData, ResultSeverity.Critical,
                           "Data Not found in objRateTableSetup in InitialLoad().");
          }
          // Check if the root node of the rate table is CDR. If yes, then the values for 
          // PercentIncrease and DecimalPlaces edit boxes will be set based on the number of 
          // characteristics. Therefore, these 2 edit boxes are not required.
          else if (objRateTableUtilities.CheckRootNodeCDR(objRateTableSetup.RateCode.CodeType))
          {
            // Both attributes are sent as page commands in the same pass, and each command's
            // result is added to the total.
            l_rResult += Page.AddCommand(new CmdSetControlAttribute(GetDecoratedName(_PERCENTINCREASEEditBox), "Required", false));
            l_rResult += Page.AddCommand(new CmdSetControlAttribute(GetDecoratedName(_DECIMALPLACESEditBox), "Required", false));
          }
        }
        else
        {
          l_rResult += new Result(this, ResultCodesApplet.FAILEDLoad, ResultSeverity.Critical,
                        "Failed to load RateTableSetup component in InitialLoad().");
        }
      }
      else
      {
        l_rResult += new Result(this, ResultCodesApplet.NULLComponent, ResultSeverity.Critical,
                                "RateTableSetup is null in InitialLoad().");
      }
      return l_rResult;
    }
    /// <summary>
    /// Builds a full date from a partial one by appending "/" and RateTableSetupDate.Year. For
    /// example, "3/15" becomes "3/15/" followed by that year before parsing. The returned Result is
    /// always Success. Any input that is not parsed leaves the output at
    /// NullDefault.DateTimeDefault.
    /// </summary>
    private Result ParseRateCodeEffectiveDate(string p_sEffectiveDate, out DateTime p_dEffectiveDate)
    {
      Result l_rResult = Result.Success;

      DateTime l_dEffectiveDate = NullDefault.DateTimeDefault;
      p_dEffectiveDate = NullDefault.DateTimeDefault;

      // Input with no slash, or with a slash as its first character (index 0), is not parsed.
      if (p_sEffectiveDate.IndexOf("/") > 0)
      {
        try
        {
          // DateTime.Parse reads the string using the current culture's date format.
          l_dEffectiveDate = DateTime.Parse(p_sEffectiveDate + "/" + RateTableSetupDate.Year);
        }
        catch //if we fail to parse then dates are null and lo and behold no data
        {
          l_dEffectiveDate = NullDefault.DateTimeDefault;
        }
      }
      p_dEffectiveDate = l_dEffectiveDate;
      return l_rResult;
    }
  }
}
