using System;

using Welririx.Core;
using Welririx.Core.Business;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;

namespace Welririx.Resources.RateTable
{
    
    #region RateTableSetupApplet

    public partial class ManageRateTableDetailApplet : VisualApplet
    {
        #region actions
        /// <summary>
        /// Builds the right-click menu for a rate table detail tree node. Non-root nodes get
        /// create, modify, remove and clone; root nodes take each permission from
        /// RateTableSetupDefaultNode, except where the range flag or sibling count overrides it.
        /// The merged result of the node-source lookup and attaching the menu is returned.
        /// </summary>
        private Result ContextMenuAddRateTableDetail(
            string p_nodeID, string p_nodeName, string p_nodeSource, 
            Int32 p_siblingsCount,
            string p_childNodeSource, RateCodeType p_codeType, Boolean p_rangeValue)
        {
            Result result = Result.Success;
            
            // A node counts as root only when its name equals RateTableSetupDefaultNode.NodeName
            // exactly; the comparison is ordinal and case-sensitive.
            Boolean isRootNode = false;
            Boolean isCreateEnabled = false;
            Boolean isModifyEnabled = false;
            Boolean isRemoveEnabled = false;
            Boolean isCloneEnabled = false;
      
            // Create the Context Menu.
            MenuCommandCollection menuList = new MenuCommandCollection();
            
            //Determine if the node is the root
            if (p_nodeName.Equals(RateTableSetupDefaultNode.NodeName))
                isRootNode = true;
                
            //Retrieve security levels for the node.
            
            //Determine if the user has permission to create a relationship to this node
            if (isRootNode)
                isCreateEnabled = RateTableSetupDefaultNode.IsChildrenAllowed;    
            else
                isCreateEnabled = true;

            //Determine if the user has permissions to modify rates at this node.  
            if (isRootNode)
                isModifyEnabled = RateTableSetupDefaultNode.IsModificationAllowed;
            else
                isModifyEnabled = true;
            
            //Determine if the user has permission to remove a rate code category
            if (isRootNode)
            {
                // A root node can offer remove only when it has at most one sibling, or when the
                // range flag is set. Even then the default node's IsRemovalAllowed still decides.
                // With two or more siblings and no range flag, remove stays off.
                if (p_siblingsCount <= 1 || p_rangeValue)
                    isRemoveEnabled = RateTableSetupDefaultNode.IsRemovalAllowed;
            }
            else
                isRemoveEnabled = true;

            //Determine if the user has permissions to clone rates at this node
            if (isRootNode)
            {
                // The range flag turns cloning on for a root node whatever IsCloningAllowed says.
                // Without the flag the default node's setting applies.
                if (p_rangeValue)
                    isCloneEnabled = true;
                else
                    isCloneEnabled = RateTableSetupDefaultNode.IsCloningAllowed;
            }
            else
                isCloneEnabled = true;

            //Setup Create Rate Code Category menu item
            if (isCreateEnabled)
            {
                //Retrive the table name of the parent
                
                string codeType = NullDefault.StringDefault;
                
                //If the pNodeSoucre is given, it is an empty node and parent = node source
                if (p_childNodeSource.Length > 0)
                    codeType = GetContextMenu("AddtoRateTableDetail", p_childNodeSource);
                else
                {
                    // With no child node source, the menu label comes from the display source of
                    // this node. A failure here is merged into the result, but the menu item is
                    // still built from whatever codeType holds.
                    result += GetDisplayNodeSource(p_nodeSource, ref codeType);
                    codeType = GetContextMenu(_CREATEContextMenu, codeType);

                }
                // The create item always posts back to OnClickContextMenuAddRateTableDetail,
                // whichever label was chosen above.
                MenuCommand createMenuItem =
                    new MenuCommand(codeType, "OnClickContextMenuAddRateTableDetail");
                // The access id gates whether the item is shown. Create and clone share the same
                // id, so one permission covers both.
                if (createMenuItem != null)
                    createMenuItem.ViewAccessId = 35666;
                    
                // Items are added in the order create, modify, remove, clone, and that is the
                // order the menu shows them.
                menuList.Add(createMenuItem);   
            }

            //Setup Modify Rate Code Category menu item
            if (isModifyEnabled)
            {
                // The modify label is formed from the node's own name.
                MenuCommand modifyMenuItem =
                    new MenuCommand(GetContextMenu(_MODIFYContextMenu, p_nodeName), "OnClickContextMenuModify");
                    
                // Modify has its own access id, separate from create and remove.
                if (modifyMenuItem != null)
                    modifyMenuItem.ViewAccessId = 35667;
                    
                menuList.Add(modifyMenuItem);    
            }

            //Setup Remove Rate Code Category menu item
            if (isRemoveEnabled)
            {
                // The remove label is also formed from the node's own name.
                MenuCommand removeMenuItem =
                        new MenuCommand(GetContextMenu(_REMOVEContextMenu, p_nodeName),
                        "OnClickContextMenuRemove");
                    
                // Remove has its own access id.
                if (removeMenuItem != null)
                    removeMenuItem.ViewAccessId = 35668;
                    
                menuList.Add(removeMenuItem);    
            }

            //Setup Clone Rate Code Category menu item
            if (isCloneEnabled)
            {
                // Cloning posts back to OnClickContextMenuCloneRateTableDetails rather than to the
                // create handler.
                MenuCommand cloneMenuItem =
                        new MenuCommand(GetContextMenu(_CLONEContextMenu, p_nodeName),
                        "OnClickContextMenuCloneRateTableDetails");
                        
                // This reuses the create item's access id, so users who can create can also clone.
                if (cloneMenuItem != null)
                    cloneMenuItem.ViewAccessId = 35666;
                    
                menuList.Add(cloneMenuItem);    
            }
              
            // Add the Context menu to the tree node.    
            result += TreeNodeAddContext(p_nodeID, menuList);
          
            // Menu errors are merged into the result instead of stopping early, so a node may end
            // up with a partial menu.
            return result;

        }

        /* <summary>
         CreateRateCodeCategory - Execute all logic related to the creation of a Rate 
         Code Category entity instance.  Upon completion of this method, success will be returned to
         indicate that the instance was created or failure will be returned to indicate that an error 
         occured performing all logic described.
         1.  The relation key will be set with 0 and the relation key space will be set with 2 on the RateCodeCategory object
         2.  Verify the name is not empty.
         3.  Request the RateCodeCategory component from the GetByID() method of the component list
         4.  Validate the name of the category is unique, no other category of the same level (based
         on the root and the rootCodeType) have the name.
         5.  Call the component bussiness method Add() to create the new component
         </summary>*/
        private Result CreateRateCodeCategory(
            Int32 p_rateCodeCategoryKey,
            String p_rootCodeType, out Boolean p_isValidPage)
        {
            // Adds the category held in the component list under the parent key, typed by the root
            // code type.
            Result result = Result.Success;
            // Stays false unless the name passes the uniqueness check. The page-valid flag reports
            // this value even when Add fails afterwards.
            Boolean createCode = false;

            // Create database component instance - retrieve by ID to ensure all user
            // proxies are set.
            IRateCodeCategory codeCategory =
                CompList.GetByID(_RATECODECATEGORY) as IRateCodeCategory;
            
            // A null component only produces an error result; p_isValidPage still reports false.
            if (codeCategory != null)
            {

                //Verify Category Name is valid
                if (codeCategory.CategoryName != NullDefault.StringDefault)
                {
                    // The category name is checked for uniqueness before any write. createCode is
                    // false when the name already exists.
                    result += ValidateRateCodeCategory(codeCategory.CategoryName, out createCode);      
                    
                    //If the rate code is valid, insert the information, otherwise return error
                    if (result.IsSuccess)
                    {
                        // The parent key and type are set only after validation, so a rejected
                        // name leaves the component unchanged.
                        if (createCode)
                        {
                            //Set Parent, do not set RateCodeCategoryKey since this is a root
                            codeCategory.Child.RateCodeCategoryKey = p_rateCodeCategoryKey;
                            //Set Type
                            codeCategory.RateCodeType = (RateCodeType)Enum.Parse(
                            typeof(RateCodeType), p_rootCodeType);
                            //Add Rate Code Category entity instance.
                            result += codeCategory.Add();
                            // After a successful add, the navigation state moves to Category and
                            // the category page is shown before the parent is reselected. The
                            // parent must be selected after the page swap so the tree and grid
                            // match the page.
                            if (result.IsSuccess)
                            {
                                //Set the navigation state
                                CurrentGroupName = GroupName.Category;
                                
                                //Swap the category page and set the fields.
                                result += SwapPageInContainer(_RATECODECATEGORYPage);
                                // The page swap must succeed before the tree is rebuilt around the
                                // parent.
                                if (result.IsSuccess)
                                    result += SetCategoryParentAsSelected(codeCategory.Child.RateCodeCategoryKey,
                                        codeCategory.RateCodeType.ToString());
                                    
                            }
                            else
                            {
                                //Return Failure Status
                                result += new Result(this, ResultCodesApplet.FAILEDOperation, ResultSeverity.Error, 
                                    "Failed to Add Rate Code in CreateRateCode().");   
                            }
                        }
                        else  //Category Name is not valid, set message
                        { result += DisplayMessage("ALREADYEXISTSRateTableCategory", _RATECATEGORYEditBox);}
                    }
                }
                else {result += DisplayMessage("VALIDATERateCategory", _RATECATEGORYEditBox);}
            }
            else
            {
                // A missing category component is reported as code 0; a failed add uses code 4.
                result += new Result(this, ResultCodesApplet.NULLComponent, ResultSeverity.Error, 
                            "Null RateCodeCategory object in CreateRateCodeCategory().");       
            }
            
            //export the page status
            p_isValidPage = createCode;

            // The result may carry both the validation messages and any add errors.
            return result;
        }

        /* <summary>
         ModifyRateCodeCategoryAction - Execute all logic related to the modification of a RateCodeCategory
         entity instance.  Upon completion of this method, success will be returned to
         indicate that the instance was modified or failure will be returned to indicate that an error 
         occured performing all logic described.
         1.  Verify the name is not empty, if so return error
         2.  Request the rate code category from the GetByID() method of the component list
         3.  Validate the category name is unique, not the same key but same name
         4.  Update Rate Code Category entity instance.
         </summary>*/
        private Result ModifyRateCodeCategory(out Boolean p_IsValidPage)
        {
            // Updates the category from the component list once its name is non-empty and unique.
            // The page-valid flag reports whether the uniqueness check passed.
            Result result = Result.Success;
            // Stays at the default until validation runs, so an empty name or a null component
            // reports it unchanged.
            Boolean okToModify = NullDefault.BoolDefault;

            // Retrieve database component
            IRateCodeCategory rateCodeCategory =
                CompList.GetByID(_RATECODECATEGORY) as IRateCodeCategory;
            // Without the component, no validation or update happens.
            if (rateCodeCategory != null)
            {
                //Verify Category Name is valid
                if (rateCodeCategory.CategoryName != NullDefault.StringDefault)
                {
                    // The same uniqueness check as create. The category's own name presumably must
                    // not count as a duplicate of itself, but that depends on the validator.
                    result += ValidateRateCodeCategory(rateCodeCategory.CategoryName, out okToModify);
                    
                    //If the rate code categoy is a non-duplicate, insert the information, otherwise
                    //return error
                    if (result.IsSuccess)
                    {
                        // Only a unique name reaches Update.
                        if (okToModify)
                        {
                            // A failed update adds an error, but okToModify is already true, so
                            // the page still reports valid.
                            result += rateCodeCategory.Update();           
                            // The tree is only rebuilt after the update succeeds.
                            if(result.IsSuccess)
                            {
                                //Prepare to reset tree nodes
                                String categoryPath = _selectedNodeID;

                                //Prepare to set the selected rate table detail
                                String newKey = rateCodeCategory.RateCodeType.ToString() + "_";
                                // A parent key above 1 means a category parent; a key of 1 or
                                // lower is treated as root, which always uses key 1. Example: type
                                // Water with parent key 7 gives "Water_Category_7"; parent key 1
                                // gives "Water_Root_1".
                                if (rateCodeCategory.Child.RateCodeCategoryKey > _ROOTNODEKey)
                                    newKey += GroupName.Category.ToString() + "_"
                                     + rateCodeCategory.Child.RateCodeCategoryKey.ToString();
                                else
                                    newKey += GroupName.Root.ToString() + "_" + _ROOTNODEKey;   

                                //Save the newly selected RateTableDetail
                                SaveParentAsSelected(newKey);
                                
                                //Set the Node as Selected
                                result += SetParentNodeAsSelected(_RATECODECATEGORYPage, categoryPath);
                            }
                            else
                            { //Return Failure Status
                                // This is the same error code as other persistence failures in
                                // this file.
                                result += new Result(this, ResultCodesApplet.FAILEDOperation, ResultSeverity.Error, 
                                    "Unable to Modify Rate Code in ModifyRateCode().");     
                            }              
                        }
                        else  //Category Name is not valid, set message
                        { result += DisplayMessage("ALREADYEXISTSRateTableCategory", _RATECATEGORYEditBox);}
                    }
                }
                else {result += DisplayMessage("VALIDATERateCategory", _RATECATEGORYEditBox);}
            }
            else //Indicate NULL Object error
            {
                // The message names the rate code method even though this is the category path.
                result += new Result(this, ResultCodesApplet.NULLComponent, ResultSeverity.Error, 
                            "Null RateCode object in ModifyRateCode().");     
            }
            
            //Set outgoing Variable
            p_IsValidPage = okToModify;
            
            // The page-valid flag is set above whatever the outcome of the update.
            return result;
        }

        /* <summary>
         AddRateCodeCategoryNodes - This method will display RateCodeCategories for a given RateCategoryDetail.
         1.  Return a collection of categories 
         2.  Retrieve an enumerator
         3.  Loop through all categories in the category collection
         4.  add the relevant category information
         </summary>*/
        private Result AddRateCodeCategoryNodes(RateCodeType p_codeType, Int32 p_rateCodeCategoryKey)
        {
            // Adds a tree node for each category under the given parent, then adds the rate codes
            // at that same level.
            Result result = Result.Success;

            // A fresh collection is created for each call, so nodes from earlier loads are not
            // reused.
            IRateCodeCategoryCollection rateCodeCategoryCollection =
                NewComponent(_RATECODECATEGORYSMoniker, CurrentUser)
                as IRateCodeCategoryCollection;

            // If the collection cannot be created, nothing is added and an error is returned.
            if (rateCodeCategoryCollection != null)
            {
                // Loads categories filtered by both code type and parent key.
                result += rateCodeCategoryCollection.LoadRateCodeCategories(p_codeType, p_rateCodeCategoryKey);
                // When loading fails, no codes are added either; the method returns early below.
                if (result.IsSuccess)
                {
                    // An empty collection skips the loop but still continues to add rate codes.
                    if (rateCodeCategoryCollection.Count > 0)
                    {
                        //Create a tree node for each category in the collection
                        foreach (IRateCodeCategory category in rateCodeCategoryCollection)
                        {
                            // Errors from each node are merged; one failing node does not stop the
                            // rest.
                            result += AddRateCodeCategoryNode(category);
                        }
                    }
                    
                    //Continue creating child nodes from the given root category
                    //Load Rate Codes
                    result += AddRateCodeNodes(p_codeType, p_rateCodeCategoryKey);
                }
                else
                {
                    // Code 2 marks a load failure.
                    result += new Result(this, ResultCodesApplet.FAILEDLoad, ResultSeverity.Error, 
                        "Failed to load RateCodeCategoryCollection in AddRateCodeCategoryNodes().");     
                    // This returns at once so no rate code nodes are added after a failed load.
                    return result;     
                }
            }
            else
            {
                // Code 0 marks a component that could not be created.
                result += new Result(this, ResultCodesApplet.NULLComponent, ResultSeverity.Error, 
                    "Unable to retrieve RateCodeCategoryCollection from complist in AddRateCodeCategoryNodes().");
                // This returns before the rate codes are loaded.
                return result;     
            }

            // The result combines every node addition and the rate code load.
            return result;
        }

        /* <summary>
         AddRateCodeCategoryNode - This method will gather category information and Insert a node.
         1.  Retrieve the type code in order to determine the image used
         2.  Determine if there are any children resources
         3.  Add the tree node with the category information
         4.  Add the menu options for the category node.
         </summary>*/
        private Result AddRateCodeCategoryNode(IRateCodeCategory p_rateCodeCategory)
        {
            // Adds one category node under the selected node and attaches its context menu.
            Result result = Result.Success;
            // Filled in by CheckForChildren; it controls whether the node shows as expandable.
            Boolean childrenExist = NullDefault.BoolDefault;

            // The code type sets both the node key prefix and the image.
            RateCodeType codeType = p_rateCodeCategory.RateCodeType;
            
            // The key has the form type_Category_key. Example: type Gas with key 12 gives
            // "Gas_Category_12". Other methods build the same form to reselect this node.
            String nodeKey = codeType.ToString() + "_" + GroupName.Category.ToString()
                + "_" + p_rateCodeCategory.RateCodeCategoryKey;

            //Determine if there are any children resources
            result += p_rateCodeCategory.CheckForChildren(ref childrenExist);

            // The node is only added when the child check succeeded.
            if(result.IsSuccess)
            {
                //Add Category Node
                result += TreeNodeAdd(_selectedNodeID, //Parent Node
                    nodeKey, //Category Unique ID - Concatentation of Tableset Name and Welririx Unique Key
                    p_rateCodeCategory.CategoryName, //Category Display Name
                    GetCategoryImagePath(codeType), //Category Image 16x16 
                    childrenExist); //Indicates whether the resource has children

                //add the context menu for the node.
                if (result.IsSuccess)
                    result += ContextMenuAddRateCodeCategory(nodeKey, p_rateCodeCategory.CategoryName);
            }
            else
            {
                // A failed child check skips both the node and its menu.
                result += new Result(this, ResultCodesApplet.FAILEDOperation, ResultSeverity.Error, 
                    "Check for children failed in AddRateCodeCategoryNode().");     
            }

            // The node and its menu are added together, or neither is added when the child check
            // fails.
            return result;
        }

        /* <summary>
         RemoveRateCodeCategoryNode - Execute all logic related to the removal of a RateCodeCategory
         entity instance.  Upon completion of this method, success will be returned to
         indicate that the instance was created or failure will be returned to indicate that an error 
         occured performing all logic described.
         1.  Remove the category node being removed
         2.  Delete relationship between the parent and its child
         2.  Clear the entity being removed
         </summary>*/
        private Result RemoveRateCodeCategoryNode(IRateCodeCategory p_rateCodeCategory)
        {
            // Removes a category node from the tree, deletes the category, clears the component,
            // then selects its parent.
            Result result = Result.Success;
            
            //Remove Tree Node
            result += TreeNodeRemove();
            // The database delete runs only after the tree node has been removed. A failed delete
            // therefore leaves the tree without a node whose row still exists.
            if (result.IsSuccess)
            {
                //Get parent's information for the transition of selected node
                Int32 parentKey = p_rateCodeCategory.Child.RateCodeCategoryKey;
                // The parent key and type are read before Clear, which would reset them.
                String codeType = p_rateCodeCategory.RateCodeType.ToString();

                //Delete relationship between the parent and its child
                result += p_rateCodeCategory.Delete();
                
                //Remove selection before clearing RateTableSetup
                if (result.IsSuccess)
                {
                    //Clear Tableset information
                    result += p_rateCodeCategory.Clear();
                    // The parent is reselected only after the clear succeeds.
                    if(result.IsSuccess)
                    {
                        //Set the parent as selected
                        result += SetCategoryParentAsSelected(parentKey, codeType);
                    }
                }
                else
                {
                    // This error covers the delete failing.
                    result += new Result(this, ResultCodesApplet.FAILEDOperation, ResultSeverity.Error, 
                        "Failed to remove Rate Code Category Node in RemoveRateCodeCategoryNode().");     
                }   
            }
            else
            {
                // This error covers the tree removal failing; nothing is deleted in that case.
                result += new Result(this, ResultCodesApplet.FAILEDOperation, ResultSeverity.Error, 
                    "Failed to delete Rate Code Category Node from tree in RemoveRateCodeCategoryNode().");     
            }    

            // The result reflects the first failing step plus any later messages.
            return result;
        }

        /* <summary>
         SetCategoryParentAsSelected - Set the parent of "us" to be selected, either root or category.
         1.  determine if the parent is a root
         .1.  It is a root - Set selected node, Set the grid with all objects,
         ..  reset the page back to root
         .2.  It is a category - Set selected node
         </summary>*/
        private Result SetCategoryParentAsSelected(Int32 p_parentKey, String p_rateCodeType)
        {
            // Reselects the parent of a category, treating key 1 as the root of its type.
            Result result = Result.Success;

            // Key 1 is the root; every other key is treated as a category and loaded.
            if (p_parentKey == _ROOTNODEKey)
            {
                // Example: type Water gives "Water_Root_1".
                String rootKey = p_rateCodeType + "_" + GroupName.Root.ToString()
                    + "_" + _ROOTNODEKey.ToString();

                //Save the current RateTableDetail in order to set selected in Rate Table Detail page
                SaveParentAsSelected(rootKey);
                        
                //Reset the tree
                result += TreeNodeReset(rootKey);
                
                // The code type string must parse as a RateCodeType name; Enum.Parse throws if it
                // does not.
                if (result.IsSuccess)
                    result += AddRateCodeCategoryNodes(
                        (RateCodeType)Enum.Parse(
                        typeof(RateCodeType), p_rateCodeType),
                        p_parentKey);
                // The page goes back to blank root only after the tree rebuild succeeded.
                if (result.IsSuccess)
                {
                    //Set the current group name
                    CurrentGroupName = GroupName.Root;

                    //Reset the page back to root
                    result += SwapPageInContainer(_RATETABLEDETAILBLANKPage);
                }
            }
            else
                result += ParentIsCategory(p_parentKey);
                 
            // The result combines the reset, rebuild and page swap, or the category path.
            return result;
        }

        /* <summary>
         ParentIsCategory - Set the category to be selected, load the detail page and set the "children".
         1.  Load all the parents information
         2.  Set the parent as selected
         3.  Set the codes that belong to itself.
         4.  Load the category into the information
         <summary>*/
        private Result ParentIsCategory(Int32 p_parentKey)
        {
            // Loads the parent category, resets the tree to it and fills its page and grid.
            Result result = Result.Success;

            // This reuses the shared category component. Its key and loaded state are overwritten
            // here.
            IRateCodeCategory category = 
                CompList.GetByID(_RATECODECATEGORY) as IRateCodeCategory;
            // A null component returns an error and changes nothing.
            if (category != null)
            {
                // The key must be set before LoadByKey, which reads it.
                category.RateCodeCategoryKey = p_parentKey;
                // A failed load returns without an error of its own and leaves the tree as it was.
                result += category.LoadByKey();
                // The node key is built from the loaded type, so the load must succeed first.
                if (result.IsSuccess)
                {
                    //Retrieve parents information
                    String parentKey = category.RateCodeType.ToString() + "_"
                        + GroupName.Category.ToString() + "_" + p_parentKey.ToString();

                    //Save the current RateTableDetail in order to set selected in Rate Table Detail page
                    SaveParentAsSelected(parentKey);
                        
                    //Reset the tree
                    result += TreeNodeReset(parentKey);
                    
                    //Set the page back to Category - with the right information
                    if (result.IsSuccess)
                        result += LoadChildForRateCodeCategory(p_parentKey, category.RateCodeType.ToString());

                    //Fill the grid information with parent information
                    if (result.IsSuccess)
                        result += LoadRateCodeCategoryDetails(p_parentKey);
                }
            }
            else
            {
                // Code 0 matches the other missing-component errors.
                result += new Result(this, ResultCodesApplet.NULLComponent, ResultSeverity.Error, 
                        "NULL component RateCodeCategory in ParentIsCategory().");     
            }
            
            // The result merges the load, the reset, the child load and the details.
            return result;
        }

        /* <summary>
         CreateRateCode- This method is used to add a rate code to the Rate Code Category
         1.  Verify the rate code is not empty.
         2.  Retrieve the RateCode Component from the Component Collection
         3.  Validate the rate code is unique at the current level transmitted
         4.  Insert the rate code
         </summary>*/
        private Result CreateRateCode(
            String p_rootCodeType,
            Int32 p_rateCodeCategoryKey, out Boolean p_isValidPage)
        {
            // Adds the rate code held in the component list under the given category, typed by the
            // root code type.
            Result result = Result.Success;
            // Reported as the page-valid flag; it is true only when the code is unique.
            Boolean createCode = false;

            // Create database component instance - retrieve by ID to ensure all user
            // proxies are set.
            IRateCode rateCode =
                CompList.GetByID(_RATECODE) as IRateCode;
            
            // A null component means no validation runs and the flag stays false.
            if (rateCode != null)
            {

                //Verify Rate Code is valid
                if (rateCode.RateCode != NullDefault.StringDefault)
                {
                    // The key 1 is passed for a new code. How the validator uses it to exclude a
                    // record is decided inside ValidateRateCode.
                    result += ValidateRateCode(1, rateCode.RateCode, out createCode);      
                    
                    //If the rate code is valid, insert the information, otherwise return error
                    if (result.IsSuccess)
                    {
                        // The category and type are only set after uniqueness passes.
                        if (createCode)
                        {
                            // Links the code to its parent category before Add persists it.
                            rateCode.RateCodeCategory.RateCodeCategoryKey = p_rateCodeCategoryKey;
                            // The root type string must name a RateCodeType value.
                            rateCode.CodeType = (RateCodeType)Enum.Parse(
                            typeof(RateCodeType), p_rootCodeType);
                            
                            //Add Rate Code entity instance.
                            result += rateCode.Add();
                            // After a successful add, the Code page is shown and then the parent
                            // category is reselected.
                            if (result.IsSuccess)
                            {
                                //Set the navigation state
                                CurrentGroupName = GroupName.Code;
                                
                                //Swap the category page and set the fields.
                                result += SwapPageInContainer(_RATECODEINFORMATIONPage);
                                // Reselection happens only after the page swap has succeeded.
                                if (result.IsSuccess)
                                    result += SetCodeParentAsSelected(rateCode.RateCodeCategory.RateCodeCategoryKey, 
                                        rateCode.CodeType.ToString());   
                                        
                            }
                            else
                            {
                                //Return Failure Status
                                result += new Result(this, ResultCodesApplet.FAILEDOperation, ResultSeverity.Error, 
                                    "Failed to Add Rate Code in CreateRateCode().");   
                            }
                        }
                        else  //Rate Code is not valid, set message
                        { result += DisplayMessage("ALREADYEXISTSRateCode", _RATECODEEditBox);}
                    }
                }
                else {result += DisplayMessage("VALIDATERateCode", _RATECODEEditBox);}
            }
            else
            {
                // Code 0 marks the missing component.
                result += new Result(this, ResultCodesApplet.NULLComponent, ResultSeverity.Error, 
                            "Null RateCode object in CreateRateCode().");       
            }
            
            // This reports the uniqueness result, not whether Add succeeded.
            p_isValidPage = createCode;

            // The result merges validation, add and navigation results.
            return result;
        }

        /* <summary>
         ModifyRateCode -  This method is used to modify a rate code to the Rate Code Category
         1.  Verify the rate code is not empty.
         2.  Retrieve the RateCode Component from the Component Collection
         3.  Validate the rate code is unique at the current level transmitted
         3.  Update the rate code
         </summary>*/
        private Result ModifyRateCode(out Boolean p_isValidPage)
        {
            // Modifies the rate code held in the component list after checking it is non-empty and
            // unique.
            Result result = Result.Success;
            // Stays at the default when the code is empty or the component is missing.
            Boolean okToModify = NullDefault.BoolDefault;

            // Retrieve database component
            IRateCode rateCode =
                CompList.GetByID(_RATECODE) as IRateCode;
            // Nothing is validated without the component.
            if (rateCode != null)
            {
                //Verify Rate Code is valid
                if (rateCode.RateCode != NullDefault.StringDefault)
                {
                    // The code's own key is passed so the validator can tell it apart from other
                    // codes with the same value.
                    result += ValidateRateCode(rateCode.RateCodeKey, rateCode.RateCode, out okToModify);
                    
                    //If the rate code is a non-duplicate, insert the information, otherwise
                    //return error
                    if (result.IsSuccess)
                    {
                        // Only a unique code reaches the update and tree refresh.
                        if (okToModify)
                            result += ModifyValidRateCode(rateCode);
                        else  //Rate Code is not valid, set message
                        { result += DisplayMessage("ALREADYEXISTSRateCode", _RATECODEEditBox);}
                    }
                }
                else {result += DisplayMessage("VALIDATERateCode", _RATECODEEditBox);}
            }
            else //Indicate NULL Object error
            {
                // Code 0 marks the missing component.
                result += new Result(this, ResultCodesApplet.NULLComponent, ResultSeverity.Error, 
                            "Null RateCode object in ModifyRateCode().");     
            }

            // This reports uniqueness only; an update failure inside ModifyValidRateCode does not
            // clear it.
            p_isValidPage = okToModify;
            // The result merges validation and modification results.
            return result;
        }

        /* <summary>
         ModifyValidRateCode - set the category key, insert the rate code, remove the node, set the node back.
         1.  Retrieve the selected category and set it
         2.  Update the rate code
         3.  Remove and reset the tree node.
         4.  Load the category dropdown
         </summary>*/
        private Result ModifyValidRateCode(IRateCode p_rateCode)
        {
            // Saves the edited code with the category chosen in the dropdown, then rebuilds and
            // reselects the tree.
            Result result = Result.Success;

            //Set the Category in the component
            p_rateCode.RateCodeCategory.RateCodeCategoryKey = GetSelectedCategory();
            
            //Update Rate Code Category entity instance.
            result += p_rateCode.Update();
            
            //Set the tree node
            if(result.IsSuccess)
            {
                //Remove node from the tree to update the node.
                result += TreeNodeRemove();
                // The tree is refreshed only after the old node was removed.
                if (result.IsSuccess)
                {
                    //Prepare to reset tree nodes
                    String codePath = _selectedNodeID;

                    //Prepare to set the selected rate table detail
                    String newKey = p_rateCode.CodeType.ToString() + "_";
                    // A key above 1 is a category; otherwise the root key "type_Root_1" is used.
                    if (p_rateCode.RateCodeCategory.RateCodeCategoryKey > _ROOTNODEKey)
                        newKey += GroupName.Category.ToString() + "_"
                            + p_rateCode.RateCodeCategory.RateCodeCategoryKey.ToString();
                    else
                        newKey += GroupName.Root.ToString() + "_" + _ROOTNODEKey;
            
                    //For showing the updated node, save it as the selected table detail
                    SaveParentAsSelected(newKey);

                    //Set the Node as Selected
                    result += SetParentNodeAsSelected(_RATECODEINFORMATIONPage, codePath);

                    // The category dropdown is reloaded last so it reflects the saved parent.
                    if (result.IsSuccess)
                        result += LoadParentCategoryDropDown(p_rateCode);
                }
            }
            else
            { //Return Failure Status
                // An update failure skips all tree changes.
                result += new Result(this, ResultCodesApplet.FAILEDOperation, ResultSeverity.Error, 
                    "Unable to Modify Rate Code in ModifyRateCode().");     
            }      

            // The result merges the update, tree and dropdown results.
            return result;
        }

        /* <summary>
         GetSelectedCategory return the unique key indicated in the category dropdown
         1.  Retrieve the value of the Category Dropdown
         2.  Cast it as an integer
         </summary>*/
        private Int32 GetSelectedCategory()
        {
            // Returns the category key selected in the parent dropdown, converted to an integer.
            String selectedValue = NullDefault.StringDefault;
            
            // The dropdown value, not its display text, holds the key.
            GetFormControlValue(_PARENTCATEGORYDropDown, ref selectedValue);
            
            // How a blank or non-numeric value converts depends on Converter.CastToInt.
            return Converter.CastToInt(selectedValue);
        }

        /* <summary>
         AddRateCodeNodes - This method will display RateCodes for a given RateCategoryDetail.
         1.  Return a collection of codes 
         2.  Retrieve an enumerator
         3.  Loop through all codes in the category collection
         4.  add the relevant code information
         </summary>*/
        private Result AddRateCodeNodes(RateCodeType p_codeType, Int32 p_rateCodeCategoryKey)
        {
            // Adds a tree node for each rate code under the given category and type.
            Result result = Result.Success;

            // A fresh collection is created for each call.
            IRateCodeCollection rateCodeCollection =
                NewComponent(_RATECODESMoniker, CurrentUser)
                as IRateCodeCollection;

            // If the collection cannot be created, an error is returned and nothing is added.
            if (rateCodeCollection != null)
            {
                // Codes are filtered by type and category key.
                result += rateCodeCollection.LoadRateCodes(p_codeType, p_rateCodeCategoryKey);
                // A load failure returns at once below.
                if (result.IsSuccess)
                {
                    // An empty collection adds nothing and still succeeds.
                    if (rateCodeCollection.Count > 0)
                    {
                        //Create a tree node for each code in the collection
                        foreach (IRateCode code in rateCodeCollection)
                        {
                            // Errors from each node are merged without stopping the loop.
                            result += AddRateCodeNode(code);
                        }
                    }
                }
                else
                {
                    // Code 2 marks a load failure.
                    result += new Result(this, ResultCodesApplet.FAILEDLoad, ResultSeverity.Error, 
                        "Failed to load RateCodeCollection in LoadRateCodeAndRateTableSetupTreeNode().");     
                    // This returns before any nodes are added.
                    return result;     
                }
            }
            else
            {
                // Code 0 marks the missing component.
                result += new Result(this, ResultCodesApplet.NULLComponent, ResultSeverity.Error, 
                    "Unable to retrieve RateCodeCollection from complist in LoadRateCodeAndRateTableSetupTreeNode().");
                // This returns early with only the error.
                return result;     
            }

            // The result merges the results of every code node.
            return result;
        }

        /* <summary>
         AddRateCodeNode - This method will gather category information and Insert a node.
         1.  Retrieve the type code in order to determine the image used
         2.  Add the tree node with the category information
         3.  Add the menu options for the category node.
         </summary>*/
        private Result AddRateCodeNode(IRateCode p_rateCode)
        {
            // Adds one rate code node, shown as expandable when it has table setups, and attaches
            // its menu.
            Result result = Result.Success;

            // The key has the form type_Code_key. Example: type Gas with key 40 gives
            // "Gas_Code_40". SetTableParentAsSelected builds the same form.
            String nodeKey = p_rateCode.CodeType.ToString() + "_" + GroupName.Code.ToString()
                + "_" + p_rateCode.RateCodeKey;

            //Add Category Node
            result += TreeNodeAdd(_selectedNodeID, //Parent Node
                nodeKey, //Category Unique ID - Concatentation of Root Type and Welririx Unique Key
                p_rateCode.RateCode, //Category Display Name
                GetTierImagePath(GroupName.Code), //Category Image 16x16 
                p_rateCode.RateTableSetups.Count >= 1);  //Children exist when rate table setups are present
                
            //add the context menu for the node.
            if (result.IsSuccess)
                result += ContextMenuAddRateCode(nodeKey, p_rateCode.RateCode);
            else
                result += new Result(this, ResultCodesApplet.FAILEDOperation, ResultSeverity.Error, 
                    "Unable to create tree node in LoadRateCodeAndRateTableSetupChildNodes().");     

            // A failed node add skips the menu and records code 4.
            return result;
        }

        /* <summary>
         CheckRateCodeAssociation - Determine whether a rate code is still in use before removal.
         1.  If licensed for billing, check whether billing uses the rate code
         2.  If licensed for CDR, check whether CDR uses the rate code
         3.  If the rate code is used, display a message
         </summary>*/
        private Result CheckRateCodeAssociation(Int32 p_rateCodeKey, out Boolean p_isSafeToRemove)
        {
            // Reports whether the rate code may be removed, checking only the modules the user is
            // licensed for.
            Result result = Result.Success;
            // Stays false when neither license is held, so removal is allowed.
            Boolean isUsed = false;

            // Billing usage is only checked when the billing license is present.
            if (CurrentUser.HasLicense(_BILLINGLicense))
            {
                BillingSupport billingSupport = new BillingSupport(CurrentUser);
                // Billing sets isUsed directly; the CDR check below can only add to it.
                result += billingSupport.ValidateRateCodeUsed(p_rateCodeKey, out isUsed);
            }

            // The CDR check runs independently, even when billing already found usage.
            if (CurrentUser.HasLicense(_CDRLicense))
            {
                Boolean isUsedByCDR = false;
                CDRSupport cdrSupport = new CDRSupport(CurrentUser);
                result += cdrSupport.ValidateRateCodeUsed(p_rateCodeKey, out isUsedByCDR);
                // Use by either module blocks removal.
                isUsed = isUsed || isUsedByCDR;
            }

            //The rate code is linked, it can not be removed
            if (isUsed)
                result += DisplayMessage("NODELINKEDIsUsed", NullDefault.StringDefault);

            // A check that fails still reports its out value; callers should look at the result as
            // well.
            p_isSafeToRemove = !isUsed;

            // The result merges both module checks and the message.
            return result;
        }

        /*<summary>
         RemoveRateCodeNode - Execute all logic related to the removal of a RateCode
         entity instance.  Upon completion of this method, success will be returned to
         indicate that the instance was created or failure will be returned to indicate that an error 
         occured performing all logic described.
         1.  Remove the category node being removed
         2.  Delete relationship between the parent and its child and clear the object
         </summary>*/
        private Result RemoveRateCodeNode(IRateCode p_rateCode)
        {
            // Removes a rate code node, deletes the code, clears the component and selects its
            // parent.
            Result result = Result.Success;

            //Remove Tree Node
            result += TreeNodeRemove();
            // The delete runs only after the tree node has been removed.
            if (result.IsSuccess)
            {
                //Get parent's information for the transition of selected node
                Int32 parentKey = p_rateCode.RateCodeCategory.RateCodeCategoryKey;
                // The parent key and type are read before Clear resets them.
                String codeType = p_rateCode.CodeType.ToString();

                //Delete relationship between the parent and its child
                result += p_rateCode.Delete();
                
                //Remove selection before clearing RateTableSetup
                if (result.IsSuccess)
                {
                    //Clear Rate Code Information
                    result += p_rateCode.Clear();
                    // The parent is reselected only after the clear succeeds.
                    if(result.IsSuccess)
                    {
                        //Set the parent as selected
                        result += SetCodeParentAsSelected(parentKey, codeType);
                    }
                }
                else
                {
                    // This covers the delete failing.
                    result += new Result(this, ResultCodesApplet.FAILEDOperation, ResultSeverity.Error, 
                        "Failed to remove Rate Code Node in RemoveRateCodeNode().");     
                }   
            }
            else
            {
                // This covers the tree removal failing; nothing is deleted in that case.
                result += new Result(this, ResultCodesApplet.FAILEDOperation, ResultSeverity.Error, 
                    "Failed to delete Rate Code Node from tree in RemoveRateCodeNode().");     
            }    

            // The result reflects the first failure and any later messages.
            return result;
        }

        /* <summary>
         SetCodeParentAsSelected - Set the parent of "us" to be selected, either root or a category.
         1.  determine if the parent is a root
         .1.  It is a root - Set selected node, Set the grid with all objects,
         ..  reset the page back to root
         .2.  It is a category - Set selected node
         </summary>*/
        private Result SetCodeParentAsSelected(Int32 p_parentKey, String p_rateCodeType)
        {
            // Reselects the parent of a rate code: key 1 rebuilds the root of that type, any other
            // key loads the category.
            Result result = Result.Success;

            // Key 1 is the root key used throughout this file.
            if (p_parentKey == _ROOTNODEKey)
            {
                //Save the current RateTableDetail in order to set selected in Rate Table Detail page
                String rootKey = p_rateCodeType + "_" + GroupName.Root.ToString()
                    + "_" + _ROOTNODEKey.ToString();
                // Example: type Water saves "Water_Root_1".
                SaveParentAsSelected(rootKey);
                        
                //Reset the tree
                result += TreeNodeReset(rootKey);
                
                //Fill the grid information with parent information
                if (result.IsSuccess)
                    result += AddRateCodeCategoryNodes(
                            (RateCodeType)Enum.Parse(
                            typeof(RateCodeType), p_rateCodeType),
                            p_parentKey);
                // The page swap only happens after the tree rebuild succeeded.
                if (result.IsSuccess)
                {
                    //Set the current group name
                    CurrentGroupName = GroupName.Root;

                    //Reset the page back to root
                    result += SwapPageInContainer(_RATETABLEDETAILBLANKPage);
                }
            }
            else
                result += ParentIsCategory(p_parentKey);
                 
            // The result merges the root or category path results.
            return result;
        }

        /* <summary>
         CreateRateTableSetup - This method adds a new rate table setup to the existing rate code
         1.  verify that the effective date is valid.
         2.  verify that the final cycle days is valid if rateTable is preprated
         3.  Retieve the Rate Table Setup Component from the complist
         4.  Verify a the combination of rate code key and effective date are unique
         5.  Set isValidPage flag to true for success.   
         </summary>*/
        private Result CreateRateTableSetup(
            String p_rootCodeType, out Boolean p_isValidPage)
        {
            // Adds the table setup held in the component list after checking the date, the
            // proration days and that no other setup for the same rate code has that effective
            // date.
            Result result = Result.Success;
            // Set by the validator; true means a setup with that rate code and date already
            // exists.
            Boolean checkForDuplicate = NullDefault.BoolDefault;
            // Becomes true only after a successful add, and reports the page as valid.
            Boolean tableIsValid = NullDefault.BoolDefault;
            IRateTableSetup rateTableSetup =
                CompList.GetByID("RateTableSetup") as IRateTableSetup;
            
            // A null component returns an error and reports the page as not valid.
            if (rateTableSetup != null)
            {
                // The default DateTime counts as a missing date.
                if (rateTableSetup.EffectiveDate != NullDefault.DateTimeDefault)
                {
                    // Invalid cycle days show their own messages and skip the rest without adding
                    // anything to the result.
                    if (ValidateRateTableFinalCycleDays(rateTableSetup))
                    {
                        // The key 1 is passed for a new setup; how it is used is decided inside
                        // ValidateRateCodeAndEffectiveDate.
                        result += ValidateRateCodeAndEffectiveDate(1, 
                            rateTableSetup.RateCode.RateCodeKey,
                            rateTableSetup.EffectiveDate, out checkForDuplicate);
                            
                        if (result.IsSuccess)
                        {
                            // Only a rate code and date pair with no existing setup is added.
                            if (!checkForDuplicate)
                            {
                                result += rateTableSetup.Add();
                                if (result.IsSuccess)
                                {
                                    // The page counts as valid once Add succeeds, even if
                                    // navigation fails later.
                                    tableIsValid = true;
                                    
                                    //Set the navigation state
                                    CurrentGroupName = GroupName.Table;
                                    
                                    //Swap the category page and set the fields.
                                    result += SwapPageInContainer(_RATETABLESETUPINFORMATIONPage);
                                    // The page swap must succeed before the parent rate code is
                                    // reselected.
                                    if (result.IsSuccess)
                                        result += SetTableParentAsSelected(rateTableSetup.RateCode.RateCodeKey); 
                                        
                                }
                                else
                                {
                                    // Code 4 marks the add failing.
                                    result += new Result(this, ResultCodesApplet.FAILEDOperation, ResultSeverity.Error, 
                                        "Failed to add Rate Table Setup in CreateRateTableSetup().");
                                }
                            }
                            else
                                result += DisplayMessage("ALREADYEXISTSRateTableSetup", _EFFECTIVEDATEEditBox);
                        }
                    }
                }
                else
                    result += DisplayMessage("INVALIDDate", _EFFECTIVEDATEEditBox);
            }
            else
            {
                // Code 0 marks the missing component.
                result += new Result(this, ResultCodesApplet.NULLComponent, ResultSeverity.Error, 
                    "Null RateTableSetup object in CreateRateTableSetup().");
            }
            
            // The flag reflects whether Add succeeded, unlike the code and category flags, which
            // reflect validation.
            p_isValidPage = tableIsValid;
            
            // The result merges validation, add and navigation results.
            return result;
        }

        /* <summary>
         ValidateRateTableFinalCycleDays - 
         1.  Determine if the rate table is prorated
         2.  If prorated, determine if the final cycle days is valid, if the cycleDays are
         required and if so, are they valid.
         </summary>*/
        private Boolean ValidateRateTableFinalCycleDays(IRateTableSetup rateTable)
        {
            // Returns whether a prorated setup has usable cycle days. A setup that is not prorated
            // always passes.
            Boolean validReturn = true;
            
            //Verify values if the Rate Table is prorated
            if (rateTable.IsProrated)
            {
                //Determine if days are actually added in Cycle setup
                if (rateTable.UseForProrating == UseForProrating.CycleDays
                    && rateTable.CycleDays < 1)
                {
                    // The message result is only asserted, not returned. Callers see only the
                    // Boolean.
                    DisplayMessage("INVALIDCycleDays", _CYCLEDAYSEditbox).Assert();
                    // Both checks still run, so both messages can appear together.
                    validReturn = false;
                }

                // Final cycle days must be at least 1 for any prorated setup, whatever proration
                // mode is used.
                if (rateTable.FinalCycleDays < 1)
                {
                    // As above, the message result is asserted and not merged.
                    DisplayMessage("INVALIDFinalCycleDays", _FINALCYCLEDAYSEditbox).Assert();
                    validReturn = false;
                }                
            }

            // A false value means at least one message has been displayed.
            return validReturn;
        }

        /* <summary>
         ModifyRateTableSetup - This method decides which rate table setup to set based the category key
         1.  verify that the effective date is valid.
         2.  verify that the final cycle days is valid if the rate is prorated
         3.  retrieve the complist component for rate table setup
         4.  Verify the combination of rate code key and effective date are unique
         5.  Update the rate table setup
         </summary>*/
        private Result ModifyRateTableSetup(out Boolean p_isValidPage)
        {
            // Updates the setup held in the component list under the same date, proration and
            // uniqueness rules as create.
            Result result = Result.Success;
            Boolean tableValid = NullDefault.BoolDefault;
            // This is set early so every path leaves it assigned; it is overwritten at the end.
            p_isValidPage = false;
            
            // Use the default constructor method for Component Instantiation. 
            // TableSetup Component information are in the Complist
            IRateTableSetup rateTableSetup =
                CompList.GetByID("RateTableSetup") as IRateTableSetup;
                
            // A null component returns an error and leaves the page invalid.
            if (rateTableSetup != null)
            { 
                // The default DateTime counts as a missing date.
                if (rateTableSetup.EffectiveDate != NullDefault.DateTimeDefault)
                {
                    // Failed day checks show their own messages and return without an error
                    // result.
                    if (ValidateRateTableFinalCycleDays(rateTableSetup))
                    {
                        // True means another setup already uses this rate code and date.
                        Boolean duplicateValue = false;
                        // The setup's own key is passed so the validator can tell it apart from
                        // other setups on the same code.
                        result += ValidateRateCodeAndEffectiveDate(rateTableSetup.RateTableSetupKey,
                            rateTableSetup.RateCode.RateCodeKey,
                            rateTableSetup.EffectiveDate, out duplicateValue);
                            
                        // A failed validation skips the update.
                        if (result.IsSuccess)
                        {
                            if (!duplicateValue)
                            {
                                // Only a unique pair is saved.
                                result += rateTableSetup.Update();
                                if (result.IsSuccess)
                                {
                                    // The page counts as valid once the update succeeds.
                                    tableValid = true;
                                    
                                    //Prepare to reset tree nodes
                                    String nodePath = _selectedNodeID;

                                    //Prepare to set the selected rate table detail
                                    String newKey = rateTableSetup.RateCode.CodeType.ToString() + "_"
                                        + GroupName.Code.ToString() + "_"
                                        + rateTableSetup.RateCode.RateCodeKey.ToString();

                                    //For showing the updated node, save it as the selected table detail
                                    SaveParentAsSelected(newKey);
                                    
                                    //Set the Node as Selected
                                    result += SetParentNodeAsSelected(_RATETABLESETUPINFORMATIONPage, nodePath);

                                    // The parent rate code is reloaded only after the node was
                                    // selected.
                                    if (result.IsSuccess)
                                        result += SetTableParentAsSelected(rateTableSetup.RateCode.RateCodeKey);
                                }
                                else
                                {
                                    // Code 4 marks the update failing.
                                    result += new Result(this, ResultCodesApplet.FAILEDOperation, ResultSeverity.Error, 
                                    "Unable to update Rate Table Setup ModifyRateTableSetup().");
                                }
                            }
                            else
                                result += DisplayMessage("ALREADYEXISTSRateTableSetup", _EFFECTIVEDATEEditBox);
                        }
                    }
                }
                else
                    result += DisplayMessage("INVALIDDate", _EFFECTIVEDATEEditBox);
            }
            else
            {
                // Code 0 marks the missing component.
                result += new Result(this, ResultCodesApplet.NULLComponent, ResultSeverity.Error, 
                    "Null RateTableSetup object in ModifyRateTableSetup().");
            }

            // This reports whether the update succeeded.
            p_isValidPage = tableValid;
            
            // The result merges validation, update and navigation results.
            return result;
        }

        /* <summary>
         RemoveRateTableSetupNode - Execute all logic related to the removal of a RateCode
         entity instance.  Upon completion of this method, success will be returned to
         indicate that the instance was created or failure will be returned to indicate that an error 
         occured performing all logic described.
         1.  Remove the selected Rate Table Detail record
         2.  Remove the Tree Node
         3.  Clear all the properties in the component
         4.  Set the page information back to the parent's
         </summary>*/
        private Result RemoveRateTableSetupNode(IRateTableDetail p_objRateTableDetail)
        {
            // Removes a table setup node, deletes the setup, clears the detail and reselects the
            // parent rate code.
            Result result = Result.Success;
            
            // The tree node is removed before the delete, so a failed delete leaves the tree
            // without a node whose row still exists.
            result += TreeNodeRemove();
            if (result.IsSuccess)
            {
                // The parent key is read before Clear resets the detail.
                Int32 parentKey = p_objRateTableDetail.RateTableSetup.RateCode.RateCodeKey;
                // A failed delete adds no message of its own here; only the result carries the
                // error.
                result += p_objRateTableDetail.RateTableSetup.Delete();
                
                //Remove selection before clearing RateTableSetup
                if (result.IsSuccess)
                {
                    //Clear Tableset information
                    result += p_objRateTableDetail.Clear();
                    // The parent is reselected only after the clear succeeds.
                    if(result.IsSuccess)
                    {
                        //Set the parent as selected
                        result += SetTableParentAsSelected(parentKey);
                    }
                }
            }
            else
            {
                // This covers the tree removal failing; nothing is deleted in that case.
                result += new Result(this, ResultCodesApplet.FAILEDOperation, ResultSeverity.Error, 
                    "Failed to remove Rate Table Setup in OnRateTableSetupRemovePopupClose().");     
            }   

            // The result reflects the tree, delete, clear and reselect steps.
            return result;
        }

        /* <summary>
         SetTableParentAsSelected - Retrieve the information of the parent for display purposes.
         1.  Retrieve the parents information
         2.  Save the parent as the selected node
         3.  Set the tree node
         4.  Load all the children under the parent
         5.  Load resource information on the screen 
         </summary>*/
        private Result SetTableParentAsSelected(Int32 p_parentKey)
        {
            // Loads the parent rate code, resets the tree to it and fills its page and grid.
            Result result = Result.Success;

            // This reuses the shared rate code component. Its key and loaded state are overwritten
            // here.
            IRateCode rateCode =
                CompList.GetByID(_RATECODE) as IRateCode;
            // A null component returns an error only.
            if (rateCode != null)
            {
                // The key must be set before LoadByKey reads it.
                rateCode.RateCodeKey = p_parentKey;
                // A failed load returns without an error of its own and leaves the tree unchanged.
                result += rateCode.LoadByKey();
                // The node key uses the loaded type, so the load must succeed first.
                if (result.IsSuccess)
                {
                    //Retrieve parents information
                    String parentKey = rateCode.CodeType.ToString() + "_"
                        + GroupName.Code.ToString() + "_"
                        + p_parentKey.ToString();

                    //Save the current RateTableDetail in order to set selected in Rate Table Detail page
                    SaveParentAsSelected(parentKey);
                        
                    //Reset the tree
                    result += TreeNodeReset(parentKey);
                    
                    //Set the page back to RateCode - with the right information
                    if (result.IsSuccess)
                        result += LoadChildForRateCode(p_parentKey);

                    //Fill the grid information with parent information
                    if (result.IsSuccess)
                        result += LoadRateCodeDetails(p_parentKey);
                }
            }
            else
            {
                // Code 0 marks the missing component.
                result += new Result(this, ResultCodesApplet.NULLComponent, ResultSeverity.Error, 
                        "NULL component RateCode in ParentIsRateCode().");     
            }
            
            // The result merges the load, reset, child load and details.
            return result;
        }

        #endregion
    }
    
    #endregion
}
