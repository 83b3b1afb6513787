/*
 * Drives a setup screen whose tree lists code violation groups and whose side panel swaps in a
 * grid for one group's code violations, inspection-type links or review-type links. Tree node ids
 * carry the group code behind a prefix: "GROUP_" for a group under "Root", and "CCAT_", "ICAT_" or
 * "PCAT_" for its three category children, so handlers recover the code with Substring.
 * SetDefaultValues puts one group component and three collections into CompList, and the tree,
 * grid and modal handlers then reuse them. The state values CurrentPage, AddOrUpdate, GroupInGrid
 * and TypeKey carry context from one request to the next. Grid edits go through business
 * components inside a transaction, after which the shared collection is reloaded and the grid
 * refreshed. Popup launchers store the calling control's id in session so that PopupClosed can
 * write the chosen value back into it.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.SessionState;
using System.ComponentModel;
using Welririx.Core;
using Welririx.Core.Business;
using Welririx.Core.Data;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;
using Welririx.UI.Web.Events;
using Welririx.CDR.Building;

namespace Welririx.CDR.Building
{
	//<summary>
	//BldgCodeViolationManagerApplet Applet acts as the controller for BldgCodeViolationManager (Tree View)
	//This is the first page that shows up in Setup Navigation for Bldg Codeviolation link in Manage Group box.
	//</summary>
	public class BldgCodeViolationManagerApplet : VisualApplet 
	{
        //Constants
        private const string m_cvGroupId = "CodeViolationGroup";
        /// <summary>
        /// These keys, together with m_cvGroupId above, name the shared components that
        /// SetDefaultValues stores in CompList. m_inspCVGroupId and m_revCVGroupId are also the
        /// names matched in the UpdateGridRows(grid, name) switch, so a changed value must stay in
        /// step with both uses.
        /// </summary>
        private const string m_cvTypeCollId = "CodeViolationTypeCollection";
        private const string m_inspCVGroupId = "InspectionTypeCodeViolationGroup";
        private const string m_revCVGroupId = "ReviewTypeCodeViolationGroup";
        /// <summary>
        /// State key for the group code of the grid now shown. The inspection and review handlers
        /// read it to link rows to that group, OnDeleteCVGroup compares it to decide whether to
        /// close the grid, and CloseGrid clears it.
        /// </summary>
        private const string m_groupInGrid = "GroupInGrid";
        /// <summary>
        /// Id of the tree control. GetControlValue on it yields the TreeSelectionState whose
        /// ActionNodeId every tree handler parses, and all tree commands address it.
        /// </summary>
        private const string m_treeId = "trCodeViolationTree";
        private const string m_root_id = "";

        //<summary>
        //Default Constructor 
        //</summary>
        public BldgCodeViolationManagerApplet()
		{
		}

        protected override string PageUrl
        {
            // Points the view at the tree page. InitView saves the same page name as CurrentPage,
            // so InitialLoad can tell the tree page from the group modal.
            get { return PagePath + "/BldgCodeViolationManagerTree.aspx"; }
        }

        protected string SessionPopupSource
        {
            // Session key for the id of the control that opened a popup. Prefixing it with the
            // instance id keeps separate applet instances in one session from reading each other's
            // source.
            get { return VContext.InstanceId + "_SOURCE"; }
        }

        protected override void CleanUpStateSettings()
        {
            // The base cleanup runs first. Then the four state values this class writes are
            // cleared, so a later use of the applet does not inherit a stale page, grid group,
            // popup type key or add/update mode.
            base.CleanUpStateSettings();
            ClearStateValue("CurrentPage");
            ClearStateValue(m_groupInGrid);
            ClearStateValue("TypeKey");
            ClearStateValue("AddOrUpdate");
        }

        protected override Result SetDefaultValues()
        {
            Result result = Result.Success;
            // A type key left over from an earlier popup is dropped before components are set up,
            // so it cannot be applied to rows edited later.
            ClearStateValue("TypeKey");
            try
            {
                // Components are created only when the base defaults succeed; otherwise CompList
                // is left as it is and the base result is returned.
                result = base.SetDefaultValues();
                if (result.IsSuccess)
                {
                    // Each component is created only when its key is missing, so repeated calls
                    // keep components that already hold loaded data. A null from NewComponent
                    // leaves the key empty, and the later handlers check for that case before use.
                    if (CompList.GetByID(m_cvGroupId) == null)
                    {
                        ICodeViolationGroup CVG = ((ICodeViolationGroup)ServerApplication.NewComponent("Welririx.CDR.Building.CodeViolationGroup", null, CurrentUser));
                        if (CVG != null)
                            CompList.Add(CVG, m_cvGroupId);
                    }
                    if (CompList.GetByID(m_cvTypeCollId) == null)
                    {
                        ICodeViolationCollection CVColl = ((ICodeViolationCollection)ServerApplication.NewComponent("Welririx.CDR.Building.CodeViolationCollection", null, CurrentUser));
                        if (CVColl != null)
                            CompList.Add(CVColl, m_cvTypeCollId);
                    }
                    if (CompList.GetByID(m_inspCVGroupId) == null)
                    {
                        IInspectionTypeCodeViolationGroupCollection InspCVGColl = ((IInspectionTypeCodeViolationGroupCollection)ServerApplication.NewComponent("Welririx.CDR.Building.InspectionTypeCodeViolationGroupCollection", null, CurrentUser));
                        if (InspCVGColl != null)
                            CompList.Add(InspCVGColl, m_inspCVGroupId);
                    }
                    if (CompList.GetByID(m_revCVGroupId) == null)
                    {
                        IReviewTypeCodeViolationGroupCollection RevCVGColl = ((IReviewTypeCodeViolationGroupCollection)ServerApplication.NewComponent("Welririx.CDR.Building.ReviewTypeCodeViolationGroupCollection", null, CurrentUser));
                        if (RevCVGColl != null)
                            CompList.Add(RevCVGColl, m_revCVGroupId);
                    }
                }
            }
            catch (Exception exp)
            {
                // An exception is shown to the user instead of being thrown, and the method still
                // returns the result last assigned, which may be Success.
                OpenErrorBox(exp);
            }
            return result;
        }

        protected override Result AddGridRows(GridState grid)
        {
            // Grid ids are matched with Contains, so any grid id that includes "grCVTypes" goes to
            // OnCreateCVType. Every other grid falls back to the base row handling.
            Result result = Result.Success;
            //Switch on the Grid name
            if (grid.ID.Contains("grCVTypes"))
            {
                result = OnCreateCVType(grid);
            }
            else
            {
                result = base.AddGridRows(grid);
            }
            return result;
        }

        protected override Result UpdateGridRows(GridState gs)
        {
            // Uses the same routing as AddGridRows: code violation grids are updated by
            // OnUpdateCVType and all others by the base class.
            Result result = Result.Success;
            if (gs.ID.Contains("grCVTypes"))
            {
                result = OnUpdateCVType(gs);
            }
            else
            {
                result = base.UpdateGridRows(gs);
            }
            return result;
        }

        //<summary>
        //Inits the view
        //Swaps the screen to Tree
        //</summary>
        public override Result InitView()
        {
            // CurrentPage must name the tree page here. OnCreateCVGroup and OnUpdateCVGroup switch
            // it to the group modal, and InitialLoad reads it to decide whether to lock the code
            // field.
            SaveStateValue("CurrentPage", "BldgCodeViolationManagerTree.aspx");
            return SetViewPage(PageUrl);
        }

        //<summary>
        //Loads the initial values for the current page
        //</summary>
        protected override Result InitialLoad()
        {
            Result result = Result.Success;
            try
            {
                //call SetDefaultValues
                result = base.InitialLoad();
                // Page-specific setup runs only when the base load succeeded.
                if (result.IsSuccess)
                {
                    //Load the tree with initial values.
                    object obj = GetStateValue("CurrentPage");
                    // The type test skips the page check when CurrentPage is absent or holds
                    // something other than a string, so the cast below cannot fail.
                    if (obj is string)
                    {
                        string page = (string)GetStateValue("CurrentPage");
                        // Only the code violation group modal needs extra setup at load time.
                        if (page.Equals("BldgCodeViolationGroup.aspx"))
                        {
                            IntialLoadCVGroup();
                        }
                    }
                }
            }
            catch (Exception exp)
            {
                OpenErrorBox(exp);
            }

            return result;
        }

        private void IntialLoadCVGroup()
        {
            //Get the add or update state value, for CV group pop up
            string addOrUpdate = (string)GetStateValue("AddOrUpdate");
            // A missing AddOrUpdate value is handled like Add, which leaves the field editable.
            if (addOrUpdate != null && addOrUpdate.Equals("Update"))
            {
                // In update mode the group was loaded by its code, and SaveCVGroup calls Update on
                // that same component, so the code must stay fixed. The cast expects the modal
                // page to hold an EditBox with this id.
                EditBox eb = (EditBox)FindControl("ebCvGroupCode");
                //Make the code field readlonly for update
                eb.Enabled = false;
                eb.ReadOnly = true;
            }
        }

        public void MakeTree()
        {
            try
            {
                // The action node is the one the tree reports the user acted on. A missing value,
                // or one of another type, becomes null through the as cast and is ignored.
                TreeSelectionState tree = GetControlValue(m_treeId) as TreeSelectionState;
                if (tree != null)
                {
                    string nodeId = tree.ActionNodeId;
                    // LoadChildren decides from the id prefix what, if anything, is added beneath
                    // this node.
                    LoadChildren(nodeId);
                }
            }
            catch (Exception exp)
            {
                OpenErrorBox(exp);
            }
        }

        public void LoadGrid()
        {
            try
            {
                TreeSelectionState tree = GetControlValue(m_treeId) as TreeSelectionState;
                if (tree != null)
                {
                    string nodeId = tree.ActionNodeId;

                    // Category node ids are a five-character prefix followed by the group code, so
                    // Substring(5) turns "CCAT_B1" into "B1". The prefix tests are separate ifs,
                    // but no prefix is a prefix of another, so at most one branch runs.
                    if (nodeId.StartsWith("CCAT_"))
                    {
                        // The collection comes from CompList, so SetDefaultValues must already
                        // have run. If the collection is missing, the message below is shown
                        // instead of a grid.
                        ICodeViolationCollection cvCollection = (ICodeViolationCollection)CompList.GetByID(m_cvTypeCollId);
                        if (cvCollection != null)
                        {
                            // The shared collection is cleared and reloaded for the chosen group.
                            // The group code is saved in GroupInGrid before the grid control is
                            // swapped in, so the grid binds to fresh data and the later add and
                            // update handlers know which group to use.
                            cvCollection.Clear();
                            cvCollection.CodeViolationGroup = nodeId.Substring(5);
                            cvCollection.Load();
                            SaveStateValue(m_groupInGrid, nodeId.Substring(5));
                            CmdSwapView swap;
                            SwapView("uccCodeViolation", PagePath + "/BldgCodeViolationGrid.ascx", out swap);
                        }
                        else
                        {
                            OpenMessageBox("Unable to load Code Violation Collection into the grid.");
                        }
                    }
                    if (nodeId.StartsWith("ICAT_"))
                    {
                        // Follows the same steps as the code violation branch, using the
                        // inspection-type link collection and its grid control.
                        IInspectionTypeCodeViolationGroupCollection iCollection = (IInspectionTypeCodeViolationGroupCollection)CompList.GetByID(m_inspCVGroupId);
                        if (iCollection != null)
                        {
                            iCollection.Clear();
                            iCollection.CodeViolationGroup = nodeId.Substring(5);
                            iCollection.Load();
                            SaveStateValue(m_groupInGrid, nodeId.Substring(5));
                            CmdSwapView swap;
                            SwapView("uccCodeViolation", PagePath + "/BldgInspectionTypeGrid.ascx", out swap);
                        }
                        else
                        {
                            OpenMessageBox("Unable to load Inspection Type-Code Violation links into the grid.");
                        }
                    }
                    if (nodeId.StartsWith("PCAT_"))
                    {
                        // Follows the same steps for review-type links and the review grid
                        // control.
                        IReviewTypeCodeViolationGroupCollection reviewCollection = (IReviewTypeCodeViolationGroupCollection)CompList.GetByID(m_revCVGroupId);
                        if (reviewCollection != null)
                        {
                            reviewCollection.Clear();
                            reviewCollection.CodeViolationGroup = nodeId.Substring(5);
                            reviewCollection.Load();
                            SaveStateValue(m_groupInGrid, nodeId.Substring(5));
                            CmdSwapView swap;
                            SwapView("uccCodeViolation", PagePath + "/BldgReviewTypeGrid.ascx", out swap);
                        }
                        else
                        {
                            OpenMessageBox("Unable to load Review Type-Code Violation links into the grid.");
                        }
                    }
                    // Selecting a group node itself shows no grid, so the blank control replaces
                    // whatever grid was open.
                    if (nodeId.StartsWith("GROUP_"))
                    {
                        CloseGrid();
                    }
                }
            }
            catch (Exception exp)
            {
                OpenErrorBox(exp);
            }
        }

        public Result PopupClosed(params Object[] info)
        {
            // Called back when a child popup closes. It acts only when the first argument is a
            // GridState and a popup launcher has saved a source id in session; otherwise it
            // returns Success and changes nothing.
            if (info != null && info.Length > 0)
            {
                if (info[0] is GridState)
                {
                    if (VContext.Session[SessionPopupSource] != null)
                    {
                        string sourceID = (string)VContext.Session[SessionPopupSource];
                        // The session entry is removed as soon as it is read, so a later popup
                        // close with no fresh launcher call finds no source and does nothing.
                        VContext.Session.Remove(SessionPopupSource);

                        GridState grid = info[0] as GridState;
                        if (grid != null)
                        {
                            // Sources ending in gcInspectionType or gcReviewType are cells of the
                            // link grids; for these, the chosen type key goes into state and the
                            // code goes into the cell. Any other source receives the popup grid's
                            // SelectedKey.
                            if (sourceID.EndsWith("gcInspectionType") || sourceID.EndsWith("gcReviewType"))
                            {
                                if (grid.SelectedRows.Count > 0)
                                {
                                    // Each selected row overwrites TypeKey and the control value,
                                    // so when several rows are selected the last one wins.
                                    foreach (GridState.GridRow row in grid.SelectedRows)
                                    {
                                        foreach (GridState.GridCell cell in row.Cells)
                                        {
                                            if (cell.Column.Bind.EndsWith("TypeKey"))
                                            {
                                                // TypeKey is parsed from the cell's text with
                                                // int.Parse, so non-numeric text throws here. The
                                                // add and update handlers later read the value back
                                                // as an int and then clear it.
                                                SaveStateValue("TypeKey", (int.Parse(cell.Value.ToString())));
                                            }
                                            //set the code from popup to InspectionType/ReviewType
                                            if (cell.Column.ID != null)
                                            {
                                                // The code column is matched to its source, so a
                                                // review-type code is written only into a
                                                // review-type cell and an inspection-type code only
                                                // into an inspection-type cell.
                                                if (cell.Column.Bind.CompareTo("ReviewType.Code") == 0 && sourceID.EndsWith("gcReviewType"))
                                                {
                                                    SetControlValue(sourceID, cell.Value.ToString());
                                                }
                                                else if (cell.Column.Bind.CompareTo("InspectionType.Code") == 0 && sourceID.EndsWith("gcInspectionType"))
                                                {
                                                    SetControlValue(sourceID, cell.Value.ToString());
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                            else if (grid.SelectedKey != null)
                            {
                                // Converter.CastToString turns the selected key into the text
                                // written to the source control, and the result of that write is
                                // returned.
                                return SetControlValue(sourceID, Converter.CastToString(grid.SelectedKey));
                            }
                        }
                    }
                }
            }
            return Result.Success;
        }

        private void LoadChildren(string nodeId)
        {
            //If the selected node is the Root node
            if (nodeId.Equals("Root"))
            {
                // Only "Root" and "GROUP_" ids have children. Category nodes were marked as leaves
                // when they were added, and any other id is ignored.
                LoadRootNode(nodeId);
            }
            //if the node is a code violation group
            else if (nodeId.StartsWith("GROUP_"))
            {
                LoadGroupNode(nodeId);
            }
        }

        private Result LoadRootNode(string nodeId)
        {
            Result result = Result.Success;
            // The node is reset before groups are added, so reloading Root after a save or delete
            // replaces the group list instead of appending to it.
            try
            {
                //Reset the node before adding entries
                Page.AddCommand(new CmdResetNode(m_treeId, nodeId));

                // A fresh collection is created on each call, so the shared components in CompList
                // are not touched.
                ICodeViolationGroupCollection CVCollection = ((ICodeViolationGroupCollection)NewComponent("Welririx.CDR.Building.CodeViolationGroupCollection", CurrentUser));
                if (CVCollection != null)
                {
                    //Load the collection of code violation groups
                    result = CVCollection.Load();
                    // NoDataFound is excluded separately from IsSuccess, so an empty group table
                    // adds no nodes and that result is returned.
                    if (result.IsSuccess && result != Result.NoDataFound)
                    {
                        string treeText, groupDesc, groupCode;
                        foreach (ICodeViolationGroup tempCVG in CVCollection)
                        {
                            treeText = "";
                            groupDesc = tempCVG.Description;
                            groupCode = tempCVG.Code;
                            // The label is the code, followed by " - " and the description when
                            // the description is non-empty. Code B1 with description Plumbing
                            // gives "B1 - Plumbing"; code B1 with an empty description gives just
                            // "B1".
                            if (groupDesc.Length > 0)
                            {
                                treeText = groupCode + " - " + groupDesc;
                            }
                            else
                            {
                                treeText = groupCode;
                            }

                            // Result is overwritten for each group, so the method returns the
                            // outcome of the last group added.
                            result = AddCodeViolationGroupToTree(treeText, groupCode);

                        }
                    }
                }
                else
                {
                    OpenMessageBox("Failed to create CodeViolationGroupCollection component.");
                }

            }
            catch (Exception exp)
            {
                OpenErrorBox(exp);
            }
            return result;
        }

        /// <summary>
        /// Clears the saved grid group before swapping in the blank control, so any handler that
        /// reads GroupInGrid sees no group once the grid is closed.
        /// </summary>
        private void CloseGrid()
        {
            //Clear the state value for group in grid
            ClearStateValue(m_groupInGrid);
            CmdSwapView swap;
            SwapView("uccCodeViolation", PagePath + "/BldgCodeViolationBlank.ascx", out swap);
        }

        //<summary>
        //Method to add popup menu options on the selected tree node
        //</summary>
        private void AddPopupMenuCommand(ref MenuCommandCollection commands, string sDisplayText, string sRule, int nViewAccessId)
        {
            // Builds one context-menu entry; the display text, the rule name and the view-access
            // id are passed through unchanged. If this throws, the error is shown and the
            // collection simply lacks that entry.
            try
            {
                MenuCommand mc = new MenuCommand(sDisplayText, sRule);
                mc.ViewAccessId = nViewAccessId;
                commands.Add(mc);
            }
            catch (Exception exp)
            {
                OpenErrorBox(exp);
            }
        }

        //<summary>
        //Method to add Code Violation Group to the Tree
        //</summary>
        private Result AddCodeViolationGroupToTree(string strGroup, string sNodeId)
        {
            Result result = Result.Success;
            MenuCommandCollection popupMenuCommands = new MenuCommandCollection();
            // The rule strings match the names of this class's OnUpdateCVGroup and OnDeleteCVGroup
            // handlers, so renaming either method must be matched here.
            AddPopupMenuCommand(ref popupMenuCommands, "Open Code Violation Group", "OnUpdateCVGroup", 2193);
            AddPopupMenuCommand(ref popupMenuCommands, "Delete Code Violation Group", "OnDeleteCVGroup", 2194);
            //Right click
            CmdAddTreeContextMenuCommands contextCm = new CmdAddTreeContextMenuCommands(m_treeId, ("GROUP_" + sNodeId), true, popupMenuCommands);

            // The node id is "GROUP_" plus the code, placed under "Root". The context menu targets
            // the same id, so it is attached only after the node has been added successfully.
            result = this.Page.AddCommand(new CmdAddTreeNode(m_treeId, "Root", "GROUP_" + sNodeId, strGroup, "folder"));
            if (result.IsSuccess)
                result = this.Page.AddCommand(contextCm);
            return result;
        }

        private Result LoadGroupNode(string nodeId)
        {
            Result result = Result.Success;
            try
            {

                // Strips the six-character "GROUP_" prefix, so "GROUP_B1" becomes "B1".
                string bldgCode = nodeId.Substring(6, nodeId.Length - 6);
                //Load all the inspection type and code violation type and add it to the tree
                result = AddCodeViolationCategoryNode(bldgCode, nodeId);

                // The category helpers return the Success they start with, whether or not the user
                // may see their node. All three therefore always run, in the order Code
                // Violations, Inspection Types, Review Types.
                if (result.IsSuccess)
                {
                    result = AddInspectionCategoryNode(bldgCode, nodeId);
                }
                if (result.IsSuccess)
                {
                    result = AddBldgReviewCategoryNode(bldgCode, nodeId);
                }

            }
            catch (Exception exp)
            {
                OpenErrorBox(exp);
            }
            return result;
        }

        private Result AddBldgReviewCategoryNode(string code, string nodeID)
        {
            Result result = Result.Success;
            try
            {
                // The review category appears only for users who have this access id; without it,
                // the group simply lacks that child.
                if (CurrentUser.HasAccess(2206))
                {
                    // "PCAT_" plus the group code is the id that LoadGrid later parses with
                    // Substring(5).
                    TreeNodeWeb reviewTypeNode = new TreeNodeWeb("PCAT_" + nodeID.Substring(6), "Review Types");
                    reviewTypeNode.IconUrl = "none";
                    // The node is added under the group and then marked as having no more
                    // children, so the tree shows it as a leaf.
                    Page.AddCommand(new CmdAddTreeNode(m_treeId, nodeID, reviewTypeNode, true));
                    Page.AddCommand(new CmdNoMoreTreeNodes(m_treeId, "PCAT_" + nodeID.Substring(6)));
                }
            }
            catch (Exception exp)
            {
                OpenErrorBox(exp);
            }
            return result;
        }

        private Result AddCodeViolationCategoryNode(string code, string nodeID)
        {
            Result result = Result.Success;
            try
            {
                // Same pattern as the review category: an access check, then a "CCAT_" leaf under
                // the group.
                if (CurrentUser.HasAccess(2207))
                {
                    TreeNodeWeb codeViolationNode = new TreeNodeWeb("CCAT_" + nodeID.Substring(6), "Code Violations");
                    codeViolationNode.IconUrl = "none";
                    Page.AddCommand(new CmdAddTreeNode(m_treeId, nodeID, codeViolationNode, true));
                    Page.AddCommand(new CmdNoMoreTreeNodes(m_treeId, "CCAT_" + nodeID.Substring(6)));
                }
            }
            catch (Exception exp)
            {
                OpenErrorBox(exp);
            }
            return result;
        }

        private Result AddInspectionCategoryNode(string code, string nodeID)
        {
            Result result = Result.Success;
            try
            {
                // Same pattern again, for the "ICAT_" inspection-type leaf.
                if (CurrentUser.HasAccess(2201))
                {
                    TreeNodeWeb inspTypeNode = new TreeNodeWeb("ICAT_" + nodeID.Substring(6), "Inspection Types");
                    inspTypeNode.IconUrl = "none";
                    Page.AddCommand(new CmdAddTreeNode(m_treeId, nodeID, inspTypeNode, true));
                    Page.AddCommand(new CmdNoMoreTreeNodes(m_treeId, "ICAT_" + nodeID.Substring(6)));
                }
            }
            catch (Exception exp)
            {
                OpenErrorBox(exp);
            }
            return result;
        }

        //<summary>
        //Method to add new code violation group
        //</summary>
        public Result OnCreateCVGroup()
        {
            Result result = Result.Success;
            try
            {
                // The shared group component is cleared so the modal opens blank instead of
                // showing the last group opened.
                ICodeViolationGroup cvGroup = (ICodeViolationGroup)CompList.GetByID(m_cvGroupId);
                if (cvGroup != null)
                {
                    cvGroup.Clear();
                }
                // CurrentPage makes the modal page's InitialLoad run IntialLoadCVGroup.
                // AddOrUpdate set to Add keeps the code field editable and makes SaveCVGroup call
                // Add.
                SaveStateValue("CurrentPage", "BldgCodeViolationGroup.aspx");
                //Save state value
                //Update State Value for AddOrUpdate
                SaveStateValue("AddOrUpdate", "Add");

                result = OpenModalWindow(PagePath + "/BldgCodeViolationGroup.aspx", 500, 310, "Code Violation Group");
            }
            catch (Exception exp)
            {
                OpenErrorBox(exp);
            }
            return result;
        }

        //<summary>
        //Method to update a code violation group
        //</summary>
        public Result OnUpdateCVGroup()
        {
            Result result = Result.Success;
            try
            {
                // The shared component is reused so the modal edits the same object that
                // SaveCVGroup later updates.
                ICodeViolationGroup cvGroup = (ICodeViolationGroup)CompList.GetByID(m_cvGroupId);
                if (cvGroup != null)
                {
                    cvGroup.Clear();
                }
                TreeSelectionState tree = GetControlValue(m_treeId) as TreeSelectionState;
                if (tree != null)
                {
                    string sNode = tree.ActionNodeId;
                    // The action node must be a group node: Substring(6) removes "GROUP_" to get
                    // the group code, which becomes the load key.
                    sNode = sNode.Substring(6);
                    cvGroup.Code = sNode;

                    result = cvGroup.Load();
                    // The modal opens only when the group was found, because NoDataFound is
                    // rejected alongside the IsSuccess check.
                    if (result.IsSuccess && result != Result.NoDataFound)
                    {
                        // Update mode locks the code field when the modal loads and makes
                        // SaveCVGroup call Update instead of Add.
                        SaveStateValue("CurrentPage", "BldgCodeViolationGroup.aspx");
                        //Update StateValue for AddOrUpdate
                        SaveStateValue("AddOrUpdate", "Update");

                        result = OpenModalWindow(PagePath + "/BldgCodeViolationGroup.aspx", 500, 310, "Code Violation Group");
                    }
                    else
                    {
                        OpenMessageBox("Could not load code violation group " + sNode +" into the business object.");
                    }
                }
                else
                {
                    OpenMessageBox("Unable to get selection from the tree.");
                }
            }
            catch (Exception exp)
            {
                OpenErrorBox(exp);
            }
            return result;
        }

        //<summary>
        //Method to delete code violation group
        //</summary>
        public Result OnDeleteCVGroup()
        {
            Result result = Result.Success;
            try
            {
                Result cvResult, insResult, revResult;

                // Fresh collections are used for the dependency check, so the shared CompList
                // collections behind an open grid are not reloaded.
                ICodeViolationCollection CVColl = ((ICodeViolationCollection)NewComponent("Welririx.CDR.Building.CodeViolationCollection",  CurrentUser));
                IInspectionTypeCodeViolationGroupCollection inspColl = ((IInspectionTypeCodeViolationGroupCollection)NewComponent("Welririx.CDR.Building.InspectionTypeCodeViolationGroupCollection",  CurrentUser));
                IReviewTypeCodeViolationGroupCollection revColl = ((IReviewTypeCodeViolationGroupCollection)NewComponent("Welririx.CDR.Building.ReviewTypeCodeViolationGroupCollection",  CurrentUser));

                if (CVColl != null && inspColl != null && revColl != null)
                {
                    TreeSelectionState tree = GetControlValue(m_treeId) as TreeSelectionState;
                    if (tree != null)
                    {
                        string sNode = tree.ActionNodeId;
                        // As in OnUpdateCVGroup, the node is a group node, and Substring(6) yields
                        // its code.
                        sNode = sNode.Substring(6);

                        CVColl.CodeViolationGroup = sNode;
                        inspColl.CodeViolationGroup = sNode;
                        revColl.CodeViolationGroup = sNode;

                        // All three dependents are loaded before deciding. The group is kept when
                        // any load both succeeds and finds data, so a group with even one code
                        // violation, inspection link or review link cannot be deleted.
                        cvResult = CVColl.Load();
                        insResult = inspColl.Load();
                        revResult = revColl.Load();
                        //Check if there are code violations that are related
                        if ((cvResult.IsSuccess && !cvResult.IsNoDataFound) || (insResult.IsSuccess && !insResult.IsNoDataFound) || (revResult.IsSuccess && !revResult.IsNoDataFound))
                        {
                            OpenMessageBox("You cannot delete a Code Violation Group that has associated Code Violations, Inspection Types, or Review Types.\n  Delete all associated Code Violations, Inspection Types, and Review Types before deleting this Code Violation Group.");
                        }
                        else
                        {
                            // Only when no dependents exist is the shared group component cleared,
                            // keyed by the code and loaded. It is deleted only if that load finds
                            // the group.
                            ICodeViolationGroup CVGroup = (ICodeViolationGroup)CompList.GetByID(m_cvGroupId);
                            if (CVGroup != null)
                            {
                                CVGroup.Clear();
                                CVGroup.Code = sNode;
                                result = CVGroup.Load();
                                if (result.IsSuccess && result != Result.NoDataFound)
                                {
                                    // The delete runs inside the component's transaction and is
                                    // committed only on success.
                                    CVGroup.BeginTransaction();
                                    result = CVGroup.Delete();
                                    //Check to see if the grid currently displays this code violation group
                                    if (sNode == (string)GetStateValue(m_groupInGrid))
                                    {
                                        // The open grid is closed when it shows the group being
                                        // deleted, whether or not the delete succeeds.
                                        CloseGrid();//close the grid if it does
                                    }

                                    if (result.IsSuccess)
                                    {
                                        CVGroup.CommitTransaction();
                                        // After a commit the Root node is rebuilt, so the deleted
                                        // group disappears from the tree.
                                        LoadRootNode("Root");
                                        IsClean = true;
                                    }
                                    else
                                    {
                                        CVGroup.RollBackTransaction();
                                        OpenMessageBox("Unable to delete code violation group.");
                                    }
                                }


                            }
                        }
                    }
                    else
                    {
                        OpenMessageBox("Unable to get selection from the tree.");
                    }
                }
                else
                {
                    OpenMessageBox("Failed to create collection component.");
                }
            }
            catch (Exception exp)
            {
                OpenErrorBox(exp);
            }
            return result;
        }

        //<summary>
        //Method to Save the CVGroup Component
        //</summary>
        public Result SaveCVGroup()
        {
            Result result = Result.Success;
            try
            {
                // OnSaveCVGroup names this handler in its CloseModalView call. Add is chosen only
                // when AddOrUpdate is exactly "Add", so a missing value takes the update path.
                string sAddOrUpdate = (string)GetStateValue("AddOrUpdate");
                ICodeViolationGroup tempCVG = (ICodeViolationGroup)CompList.GetByID(m_cvGroupId);
                if (tempCVG != null)
                {
                    // The shared component already holds the fields edited in the modal; Add or
                    // Update runs inside its transaction.
                    tempCVG.BeginTransaction();
                    if (sAddOrUpdate != null && sAddOrUpdate.Equals("Add"))
                    {
                        result = tempCVG.Add();
                    }
                    else
                    {
                        //When closing the grid the dirty flag gets set which displays the message. Close the grid so this will not happen for a blank grid
                        CloseGrid();
                        result = tempCVG.Update();
                    }

                    if (result.IsSuccess)
                    {
                        tempCVG.CommitTransaction();
                        // A successful save rebuilds the Root node, so new or changed groups show
                        // with their current labels.
                        LoadRootNode("Root");
                        IsClean = true;
                    }
                    else
                    {
                        tempCVG.RollBackTransaction();
                        OpenMessageBox("Unable to add a new code violation group.");
                    }
                }
            }
            catch (Exception exp)
            {
                OpenErrorBox(exp);
            }
            return result;
        }

        //<summary>
        //Method to Save Code Violation Group
        //</summary>
        public Result OnSaveCVGroup()
        {
            Result result = Result.Success;
            try
            {
                //Check if the group being added is a duplicate
                string addOrUpdate = (string)GetStateValue("AddOrUpdate");
                // Only new groups are checked for duplicates. In update mode the code field is
                // locked, so the modal closes straight into SaveCVGroup.
                if (addOrUpdate != null && addOrUpdate.Equals("Add"))
                {
                    // A separate component is used for the lookup, so the shared component keeps
                    // the values typed into the modal.
                    ICodeViolationGroup tempCVG = ((ICodeViolationGroup)ServerApplication.NewComponent("Welririx.CDR.Building.CodeViolationGroup", null, CurrentUser));

                    string cvCode = (string)GetControlValue("ebCvGroupCode");
                    // The code is trimmed before the lookup, so " B1 " is checked as "B1".
                    cvCode = cvCode.Trim();
                    if (tempCVG != null)
                    {
                        tempCVG.Code = cvCode;
                        result = tempCVG.Load();
                        // A found group means the code is taken, and the modal stays open with a
                        // message. If the code is not found, the modal closes and hands off to
                        // SaveCVGroup.
                        if (result.IsSuccess && result != Result.NoDataFound)
                        {
                            OpenMessageBox("Code Violation Group " + cvCode + " already exists.");
                        }
                        else
                        {
                            result = CloseModalView("SaveCVGroup");
                        }//close the window if the group is not found
                    }
                }
                else
                {
                    result = CloseModalView("SaveCVGroup");
                }//close the window if in update mode

            }
            catch (Exception exp)
            {
                OpenErrorBox(exp);
            }
            return result;
        }

        //<summary>
        //Method to Create Code Violation 
        //</summary>
        public Result OnCreateCVType(GridState gridState)
        {
            Result result = Result.Success;
            //Stores the columnid to have invalid marker
            string colID = "";
            //Stores the error message to be displayed
            string sErrorMsg = "";
            // colID and sErrorMsg are filled either by validation or by the add loop, and the
            // validation marker after the try is set from them. colID stays empty when gridState
            // is null, so gridState.ID is never read in that case.
            if (ValidateCodeViolationValues(gridState, ref colID, ref sErrorMsg, false))
            {
                try
                {
                    // One new CodeViolation component is reused for every added row, and its
                    // transaction spans all of them, so the rows are committed or rolled back
                    // together.
                    ICodeViolation CV = ((ICodeViolation)NewComponent("Welririx.CDR.Building.CodeViolation",  CurrentUser));
                    ICodeViolationCollection tempCVColl = (ICodeViolationCollection)CompList.GetByID(m_cvTypeCollId);
                    if (CV != null && tempCVColl != null)
                    {
                        if (gridState != null && gridState.AddedRows.Count > 0)
                        {
                            result = CV.BeginTransaction();
                            try
                            {
                                foreach (GridState.GridRow row in gridState.AddedRows)
                                {
                                    //Get the code from the cell
                                    string sCode = row.Cells["gcCode"].Value.ToString();
                                    // Codes are trimmed before the existence check, so surrounding
                                    // spaces cannot hide a duplicate.
                                    sCode = sCode.Trim();
                                    CV.Code = sCode;
                                    result = CV.Load();
                                    // A row is added only when no violation has this code. Clear
                                    // then resets the component before the group and the row's
                                    // cells are applied.
                                    if (result.IsSuccess && result == Result.NoDataFound)
                                    {
                                        CV.Clear();
                                        //Set the code violation group for the code violation object
                                        CV.CodeViolationGroup.Code = tempCVColl.CodeViolationGroup;
                                        // The group's code is set on the child object, and the
                                        // property is then assigned to itself so its setter runs
                                        // with the updated child. The group comes from the shared
                                        // collection, which LoadGrid set to the group on screen.
                                        CV.CodeViolationGroup = CV.CodeViolationGroup;
                                        foreach (GridState.GridCell cell in row.Cells)
                                        {
                                            string bindVar = cell.Column.Bind;
                                            // Each cell is pushed into the component through its
                                            // column's Bind path. NoDataFound marks that column
                                            // invalid, rolls back and stops reading this row's
                                            // cells.
                                            result = CV.SetProperty(bindVar, cell.Value);
                                            if (result == Result.NoDataFound)
                                            {
                                                colID = cell.Column.ID;
                                                sErrorMsg = "Property on grid - " + bindVar + " is invalid ";
                                                CV.RollBackTransaction();
                                                break;
                                            }
                                        }
                                        // A set colID blocks the Add for this row and for every
                                        // later row, because nothing in the loop clears it again.
                                        if (colID.Length == 0)
                                        {
                                            result = CV.Add();
                                            CV.Clear();
                                        }
                                    }
                                    else
                                    {
                                        // A duplicate code marks the code column, and the
                                        // non-empty colID makes the check after the loop roll back
                                        // the whole batch.
                                        colID = "gcCode";
                                        sErrorMsg = "Could not add code violation " + sCode + " because it already exists.";
                                    }
                                }
                                // The commit needs both a successful last result and no column
                                // error. The commit outcome is combined into the running result
                                // through Result's += operator.
                                if (result.IsSuccess && colID.Length == 0)
                                {
                                    result += CV.CommitTransaction();
                                    //Reload the code violations of the group
                                    string cvGroup = tempCVColl.CodeViolationGroup;
                                    tempCVColl.Clear();
                                    tempCVColl.CodeViolationGroup = cvGroup;
                                    tempCVColl.Load();
                                    gridState.Refresh(true);
                                }
                                else
                                {
                                    result += CV.RollBackTransaction();
                                }
                            }
                            catch (Exception exp)
                            {
                                CV.RollBackTransaction();
                                OpenErrorBox(exp);
                            }
                        }
                        else
                            OpenMessageBox("Could not find grid or new rows to add to grid");
                    }
                    else
                    {
                        OpenMessageBox("Unable to create ICodeViolation or ICodeViolationCollection component.");
                    }
                }
                catch (Exception exp)
                {
                    OpenErrorBox(exp);
                }
            }//isValid
            // The cell error key is the grid id, then "!", then the column id, for example
            // "grCVTypes!gcCode".
            if (colID.Length > 0)
            {
                SetValidationMessage(gridState.ID + "!" + colID, sErrorMsg);
            }
            return result;
        }

        //<summary>
        //Method to Delete Code Violation
        //</summary>
        public Result OnDeleteCVType()
        {
            Result result = Result.Success;

            //Get the CodeViolation Collection Object
            ICodeViolationCollection tempCVColl = (ICodeViolationCollection)CompList.GetByID(m_cvTypeCollId);

            if (tempCVColl != null)
            {
                try
                {
                    // Only the first deleted key is handled; that key is the violation's code.
                    GridState grid = (GridState)GetControlValueContaining("grCVTypes");
                    if (grid != null && grid.DeletedKeys.Count > 0)
                    {

                        //Get the Code Violation Type selected from the grid
                        string code = (string)grid.DeletedKeys[0];

                        ICodeViolation tempCV = ((ICodeViolation)NewComponent("Welririx.CDR.Building.CodeViolation",  CurrentUser));
                        tempCV.Code = code;
                        // A loaded violation is deleted only when isCodeViolationInUse finds no
                        // inspection or review records that refer to it.
                        result = tempCV.Load();
                        if (!result.IsNoDataFound)
                        {
                            if (isCodeViolationInUse(code) == false)
                            {
                                // The delete runs in its own transaction; a failed Delete or an
                                // exception rolls it back.
                                result = tempCV.BeginTransaction();
                                if (result.IsSuccess)
                                {
                                    try
                                    {
                                        result = tempCV.Delete();
                                        if (result.IsSuccess)
                                        {
                                            tempCV.CommitTransaction();
                                        }
                                        else
                                        {
                                            tempCV.RollBackTransaction();
                                        }
                                    }
                                    catch (Exception exp)
                                    {
                                        tempCV.RollBackTransaction();
                                        OpenErrorBox(exp);
                                    }
                                }
                            }
                            else
                            {
                                OpenMessageBox("Could not delete Code Violation " + code + ". Code Violation is in use by other records.");

                            }
                            //Reload the code violations of the group
                            string cvGroup = tempCVColl.CodeViolationGroup;
                            // The collection is reloaded and the grid refreshed whether the delete
                            // succeeded, failed or was refused, so a row blocked by use reappears
                            // in the grid.
                            tempCVColl.Clear();
                            tempCVColl.CodeViolationGroup = cvGroup;
                            tempCVColl.Load();
                            grid.Refresh(true);
                        }
                        else
                        {
                            OpenMessageBox("Could not load CodeViolation that is being deleted.");
                        }
                    }
                    else
                    {
                        OpenMessageBox("Could not find grid or delete item from grid.");
                    }
                }
                catch (Exception exp)
                {
                    OpenErrorBox(exp);
                }
            }
            else
                OpenMessageBox("Unable to get CodeViolationCollection.");

            return result;
        }

        //<summary>
        //Method to Update Code Violation
        //</summary>
        public Result OnUpdateCVType(GridState gridState)
        {
            Result result = Result.Success;
            //Stores the columnid to have invalid marker
            string colID = "";
            //Stores the error message to be displayed
            string sErrorMsg = "";
            // Runs the same length validation as for adds, but over UpdatedRows.
            if (ValidateCodeViolationValues(gridState, ref colID, ref sErrorMsg, true))
            {
                try
                {
                    // As in OnCreateCVType, one component and one transaction cover every updated
                    // row.
                    ICodeViolation CV = ((ICodeViolation)NewComponent("Welririx.CDR.Building.CodeViolation",  CurrentUser));
                    ICodeViolationCollection tempCVColl = (ICodeViolationCollection)CompList.GetByID(m_cvTypeCollId);
                    if (CV != null && tempCVColl != null)
                    {
                        if (gridState != null && gridState.UpdatedRows.Count > 0)
                        {
                            result = CV.BeginTransaction();
                            try
                            {
                                // If the transaction cannot begin, nothing is written or reloaded,
                                // and the failed result is returned.
                                if (result.IsSuccess)
                                {
                                    foreach (GridState.GridRow row in gridState.UpdatedRows)
                                    {
                                        // Unlike adds, the code is not trimmed here. It must match
                                        // an existing violation, whose loaded record is then
                                        // overwritten cell by cell.
                                        string sCode = row.Cells["gcCode"].Value.ToString();
                                        CV.Code = sCode;
                                        result = CV.Load();
                                        if (result.IsSuccess && result != Result.NoDataFound)
                                        {
                                            foreach (GridState.GridCell cell in row.Cells)
                                            {
                                                string bindVar = cell.Column.Bind;
                                                result = CV.SetProperty(bindVar, cell.Value);
                                                if (result == Result.NoDataFound)
                                                {
                                                    colID = cell.Column.ID;
                                                    sErrorMsg = "Property on grid - " + bindVar + " is invalid ";
                                                    CV.RollBackTransaction();
                                                    break;
                                                }
                                            }
                                            // A column error set on any row stops the Update for
                                            // that row and for every later row.
                                            if (colID.Length == 0)
                                            {
                                                result = CV.Update();
                                                CV.Clear();
                                            }
                                        }
                                        else
                                        {
                                            // A code that no longer exists marks the code column,
                                            // so the batch is rolled back.
                                            colID = "gcCode";
                                            sErrorMsg = "Could not update code violation " + sCode + " because it doesn't exists.";
                                        }
                                    }
                                    // The commit or rollback replaces result, so the returned
                                    // value is the outcome of that last transaction call.
                                    if (result.IsSuccess && colID.Length == 0)
                                    {
                                        result = CV.CommitTransaction();
                                    }
                                    else
                                    {
                                        result = CV.RollBackTransaction();
                                    }
                                    // Unlike the add path, the reload and refresh run whether the
                                    // batch was committed or rolled back, which puts the grid back
                                    // to the stored values after a failure.
                                    string cvGroup = tempCVColl.CodeViolationGroup;
                                    tempCVColl.Clear();
                                    tempCVColl.CodeViolationGroup = cvGroup;
                                    tempCVColl.Load();
                                    gridState.Refresh(true);
                                }//begin
                            }
                            catch (Exception exp)
                            {
                                CV.RollBackTransaction();
                                OpenErrorBox(exp);
                            }
                        }
                        else
                        {
                            OpenMessageBox("Could not find grid or updated rows in grid.");
                        }
                    }
                    else
                    {
                        OpenMessageBox("Unable to create CodeViolation Component");
                    }
                }
                catch (Exception exp)
                {
                    OpenErrorBox(exp);
                }
            }//is valid
            if (colID.Length > 0)
            {
                SetValidationMessage(gridState.ID + "!" + colID, sErrorMsg);
            }
            return result;
        }



        /// <summary>
        /// Checks text lengths in the added rows, or in the updated rows when IsUpdate is true. The
        /// limits are 30 for gcCode; 300 for gcStandardsGroup, gcCodeSection and gcDescription; and
        /// 15 for gcBookYear. It returns true only when no cell is too long, and returns false with
        /// an empty colID for a null grid.
        /// </summary>
        private bool ValidateCodeViolationValues(GridState grid, ref string colID, ref string sErrorMsg, bool IsUpdate)
        {
            bool isValid = false;
            // col holds the limit as text for the message. colID and sErrorMsg are reset so that
            // values passed in by the caller never survive.
            string col = "";
            colID = "";
            sErrorMsg = "";
            if (grid != null)
            {
                if (IsUpdate == false)
                {
                    foreach (GridState.GridRow row in grid.AddedRows)
                    {
                        foreach (GridState.GridCell cell in row.Cells)
                        {
                            string sValue = "";
                            //Check the length for code >30
                            if (cell.Column.ID == "gcCode")
                            {
                                sValue = cell.Value.ToString();
                                if (sValue.Length > 30)
                                {
                                    colID = cell.Column.ID;
                                    col = "30";
                                    // break leaves only this row's cell loop, so later rows are
                                    // still checked. A later offending row overwrites colID and
                                    // col, which means the last offending row is the one reported.
                                    break;
                                }
                            }
                            else if (cell.Column.ID == "gcStandardsGroup" || cell.Column.ID == "gcCodeSection" || cell.Column.ID == "gcDescription")
                            {
                                sValue = cell.Value.ToString();
                                if (sValue.Length > 300)
                                {
                                    colID = cell.Column.ID;
                                    col = "300";
                                    break;
                                }
                            }
                            else if (cell.Column.ID == "gcBookYear")
                            {
                                sValue = cell.Value.ToString();
                                if (sValue.Length > 15)
                                {
                                    colID = cell.Column.ID;
                                    col = "15";
                                    break;
                                }
                            }
                        }
                    }
                }//IsUpdate == False
                else
                {
                    // Same checks as the add branch, applied to UpdatedRows.
                    foreach (GridState.GridRow row in grid.UpdatedRows)
                    {
                        foreach (GridState.GridCell cell in row.Cells)
                        {
                            string sValue = "";
                            //Check the length for code >30
                            if (cell.Column.ID == "gcCode")
                            {
                                sValue = cell.Value.ToString();
                                if (sValue.Length > 30)
                                {
                                    colID = cell.Column.ID;
                                    col = "30";
                                    break;
                                }
                            }
                            else if (cell.Column.ID == "gcStandardsGroup" || cell.Column.ID == "gcCodeSection" || cell.Column.ID == "gcDescription")
                            {
                                sValue = cell.Value.ToString();
                                if (sValue.Length > 300)
                                {
                                    colID = cell.Column.ID;
                                    col = "300";
                                    break;
                                }
                            }
                            else if (cell.Column.ID == "gcBookYear")
                            {
                                sValue = cell.Value.ToString();
                                if (sValue.Length > 15)
                                {
                                    colID = cell.Column.ID;
                                    col = "15";
                                    break;
                                }
                            }
                        }
                    }
                }
                if (colID.Length == 0) isValid = true;
                else
                {
                    // For a 31-character code, the message reads "Length is greater than max 30
                    // allowed." and colID is gcCode.
                    sErrorMsg = "Length is greater than max " + col + " allowed.";
                    isValid = false;
                }
            }
            return isValid;
        }//ValidateCodeViolationValues

        //<summary>
        //CodeViolation in use by records
        //</summary>
        public bool isCodeViolationInUse(string Code)
        {
            // Returns true when any inspection code violation record uses the code; failing that,
            // it returns true when any review problem does. The review lookup runs only if the
            // inspection lookup found nothing.
            IInspectionCodeViolationCollection IcvColl = ((IInspectionCodeViolationCollection)NewComponent("Welririx.CDR.Building.InspectionCodeViolationCollection"));
            IReviewProblemCollection RPColl = ((IReviewProblemCollection)NewComponent("Welririx.CDR.Building.ReviewProblemCollection"));
            if (IcvColl != null && RPColl != null)
            {
                IcvColl.CodeViolation = Code;
                RPColl.CodeViolation = Code;
                Result result = IcvColl.Load();
                // Only NoDataFound counts as not in use, so a load that returns any other result
                // is treated as in use.
                if (!result.IsNoDataFound)
                {
                    return true;
                }
                else
                {
                    result = RPColl.Load();
                    if (!result.IsNoDataFound)
                    {
                        return true;
                    }
                    else return false;
                }
            }
            else
            {
                // If either collection cannot be created, the code is reported as in use, so
                // OnDeleteCVType refuses the delete.
                OpenMessageBox("Unable to get InspectionCodeViolation and ReviewProblem Components.");
                return true;
            }
        }

        //<summary>
        //Inspection type popup to show all records
        //</summary>
        public Result BldgInspectionTypePopup()
        {
            Result result = Result.Success;
            // The popup receives four arguments: flags at positions 0, 2 and 3, and at position 1
            // the key of the application type currently in the grid's application type cell.
            object[] info = new object[4];
            info[0] = true;
            info[2] = false;
            info[3] = true;
            IApplicationType tempApplicationType = (IApplicationType)NewComponent("Welririx.CDR.Building.ApplicationType", CurrentUser);
            if (tempApplicationType != null)
            {
                // The name comes from the inspection grid's application type cell, and the
                // component is loaded by that name to obtain its key.
                tempApplicationType.ApplicationType = (string)GetControlValueContaining("grInspTypes!gcApplicationType");

                tempApplicationType.Load();

                info[1] = tempApplicationType.ApplicationTypeKey;
                // SourceID names the control that raised this call. PopupClosed reads it back from
                // session to know where to write the chosen code and whether to save the type key.
                VContext.Session[SessionPopupSource] = this.VContext.SourceID;
                result = CallChildApplet("Welririx.CDR.Building.BldgInspectionTypePopupApplet", new EventDelegate(PopupClosed), info);
            }
            else
            {
                OpenMessageBox("Unable to create ApplicationType.");
            }
            return result;
        }

        //<summary>
        //Method to Add Inspection Type
        //</summary>
        public Result OnCreateInspectionType()
        {
            Result result = Result.Success;
            try
            {
                // The link component is reused for every added row, and its transaction covers all
                // of them; the shared link collection is reloaded only afterwards.
                IInspectionTypeCodeViolationGroup tempIInspCVG = (IInspectionTypeCodeViolationGroup)NewComponent("Welririx.CDR.Building.InspectionTypeCodeViolationGroup", CurrentUser);
                IInspectionTypeCodeViolationGroupCollection tempIInspCVGColl = (IInspectionTypeCodeViolationGroupCollection)CompList.GetByID(m_inspCVGroupId);
                IInspectionType tempIType = (IInspectionType)NewComponent("Welririx.CDR.Building.InspectionType", CurrentUser);
                if (tempIInspCVG != null && tempIInspCVGColl != null && tempIType != null)
                {
                    //Get the inspection types
                    GridState grid = (GridState)GetControlValueContaining("grInspTypes");

                    if (grid != null && grid.AddedRows.Count > 0)
                    {
                        result = tempIInspCVG.BeginTransaction();
                        try
                        {
                            foreach (GridState.GridRow row in grid.AddedRows)
                            {
                                tempIType.Clear();
                                // The popup's chosen key is tried first, or 0 when no key was
                                // chosen. The same key is offered to every added row, and the
                                // check below replaces it when it does not fit the row.
                                int insTypeKey = 0;
                                //Get the inspection type key from the popup, if it's seleted in the popup
                                if (GetStateValue("TypeKey") != null)
                                {
                                    insTypeKey = (int)GetStateValue("TypeKey");
                                }
                                tempIType.InspectionTypeKey = insTypeKey;
                                tempIType.Load();
                                //If the thety key is no longer valid, based on the inspection type and app type, get the typekey
                                if (tempIType.Code != (string)row.Cells["gcInspectionType"].Value || tempIType.ApplicationType.ApplicationType != (string)row.Cells["gcApplicationType"].Value)
                                {
                                    // A key whose type does not match the row's inspection type
                                    // code and application type is dropped. For example, a popup
                                    // key for code FRM under application type RES, on a row since
                                    // edited to ELE, sends the lookup through application type RES
                                    // and code ELE instead.
                                    insTypeKey = 0;
                                    tempIType.Clear();
                                    tempIType.ApplicationType.ApplicationType = (string)row.Cells["gcApplicationType"].Value;
                                    // The application type is loaded by name first, and the
                                    // inspection type is loaded by code only if that succeeds.
                                    // insTypeKey stays 0 when either load finds nothing.
                                    result = tempIType.ApplicationType.Load();
                                    if (result.IsSuccess && !result.IsNoDataFound)
                                    {
                                        // Assigning the property to itself runs its setter with
                                        // the loaded application type before the code lookup.
                                        tempIType.ApplicationType = tempIType.ApplicationType;
                                        tempIType.Code = (string)row.Cells["gcInspectionType"].Value;
                                        result = tempIType.Load();
                                        tempIType.ValidateInspectionType();
                                        if (result.IsSuccess && !result.IsNoDataFound)
                                        {
                                            insTypeKey = tempIType.InspectionTypeKey;
                                        }
                                    }
                                }
                                //If everything is valid and the link doesn't exists, add the link
                                if (insTypeKey != 0)
                                {
                                    // A link is added only when this group has no link to the type
                                    // yet; GroupInGrid supplies the group code.
                                    int linkKey = doesInspLinkExist(insTypeKey, (string)GetStateValue(m_groupInGrid));
                                    if (linkKey == 0)
                                    {
                                        tempIInspCVG.Clear();
                                        tempIInspCVG.InspectionType.InspectionTypeKey = insTypeKey;
                                        tempIInspCVG.CodeViolationGroup.Code = (string)GetStateValue(m_groupInGrid);
                                        // Effective and expiry dates are set through each column's
                                        // Bind path. Each call overwrites result, and the result
                                        // of Add is the one kept.
                                        string sBindVar = row.Cells["gcEffDate"].Column.Bind;
                                        result = tempIInspCVG.SetProperty(sBindVar, row.Cells["gcEffDate"].Value);
                                        sBindVar = row.Cells["gcExpDate"].Column.Bind;
                                        result = tempIInspCVG.SetProperty(sBindVar, row.Cells["gcExpDate"].Value);
                                        result = tempIInspCVG.Add();
                                    }
                                    else
                                    {
                                        OpenMessageBox("Unable to add Inspection Type. The Inspection Type " + row.Cells["gcInspectionType"].Value + " already exists in this Code Violation Group.");
                                    }
                                }
                                else
                                {
                                    // A row whose type could not be resolved sets NoDataFound,
                                    // which rolls back the batch unless a later row overwrites the
                                    // result.
                                    result = Result.NoDataFound;
                                    OpenMessageBox("Unable to load Inspection type " + row.Cells["gcInspectionType"].Value + " with application type " + row.Cells["gcApplicationType"].Value + ".");

                                }
                            }
                            // The decision reads result as the last processed row left it.
                            if (result.IsSuccess && !result.IsNoDataFound)
                            {
                                result = tempIInspCVG.CommitTransaction();
                            }
                            else
                            {
                                result = tempIInspCVG.RollBackTransaction();
                            }
                            //Get the inspection type
                            tempIInspCVGColl.Clear();
                            // The shared collection is reloaded for the grid's group after either
                            // a commit or a rollback, and the grid is refreshed from it.
                            tempIInspCVGColl.CodeViolationGroup = (string)GetStateValue(m_groupInGrid);
                            tempIInspCVGColl.Load();
                            grid.Refresh(true);
                        }
                        catch (Exception exp)
                        {
                            tempIInspCVG.RollBackTransaction();
                            OpenErrorBox(exp);
                        }

                    }
                    else
                    {
                        OpenMessageBox("Could not find grid or new rows added to grid.");
                    }
                }
                else
                {
                    OpenMessageBox("Unable to create components.");
                }
            }
            catch (Exception exp)
            {
                OpenErrorBox(exp);
            }
            // TypeKey is cleared on every exit, so the next popup selection starts fresh.
            ClearStateValue("TypeKey");
            return result;
        }

        //<summary>
        //Method to Update Inspection Type
        //</summary>
        public Result OnUpdateINSPType()
        {
            Result result = Result.Success;
            try
            {
                IInspectionTypeCodeViolationGroup tempIInspCVG = (IInspectionTypeCodeViolationGroup)NewComponent("Welririx.CDR.Building.InspectionTypeCodeViolationGroup", CurrentUser);
                IInspectionTypeCodeViolationGroupCollection tempIInspCVGColl = (IInspectionTypeCodeViolationGroupCollection)CompList.GetByID(m_inspCVGroupId);
                IInspectionType tempIType = (IInspectionType)NewComponent("Welririx.CDR.Building.InspectionType", CurrentUser);
                if (tempIInspCVG != null && tempIInspCVGColl != null && tempIType != null)
                {

                    GridState grid = (GridState)GetControlValueContaining("grInspTypes");

                    if (grid != null && grid.UpdatedRows.Count > 0)
                    {
                        result = tempIInspCVG.BeginTransaction();
                        try
                        {
                            foreach (GridState.GridRow row in grid.UpdatedRows)
                            {
                                int insTypeKey = 0;
                                tempIInspCVG.Clear();
                                // The existing link is loaded by the row's gcKey, which is cast
                                // directly to int.
                                tempIInspCVG.InspectionTypeCodeViolationGroupKey = (int)row.Cells["gcKey"].Value;
                                tempIInspCVG.Load();
                                //Get the inspection type key from the popup, if it's seleted in the popup
                                if (tempIInspCVG.InspectionType.ApplicationType.ApplicationType != (string)row.Cells["gcApplicationType"].Value || tempIInspCVG.InspectionType.Code != (string)row.Cells["gcInspectionType"].Value)
                                {
                                    // A new type key is resolved only when the row's application
                                    // type or inspection type code differs from the stored link:
                                    // the popup key is tried first, then a lookup by application
                                    // type and code, as in OnCreateInspectionType. Unchanged rows
                                    // keep the link's current key.
                                    tempIType.Clear();
                                    if (GetStateValue("TypeKey") != null)
                                    {
                                        insTypeKey = (int)GetStateValue("TypeKey");
                                    }
                                    tempIType.InspectionTypeKey = insTypeKey;
                                    tempIType.Load();
                                    //If the inspty key is no longer valid, based on the inspection type and app type, get the typekey
                                    if (tempIType.Code != (string)row.Cells["gcInspectionType"].Value || tempIType.ApplicationType.ApplicationType != (string)row.Cells["gcApplicationType"].Value)
                                    {
                                        insTypeKey = 0;
                                        tempIType.Clear();
                                        tempIType.ApplicationType.ApplicationType = (string)row.Cells["gcApplicationType"].Value;
                                        result = tempIType.ApplicationType.Load();
                                        if (result.IsSuccess && !result.IsNoDataFound)
                                        {
                                            tempIType.ApplicationType = tempIType.ApplicationType;
                                            tempIType.Code = (string)row.Cells["gcInspectionType"].Value;
                                            result = tempIType.Load();
                                            tempIType.ValidateInspectionType();
                                            if (result.IsSuccess && !result.IsNoDataFound)
                                            {
                                                insTypeKey = tempIType.InspectionTypeKey;
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    insTypeKey = tempIInspCVG.InspectionType.InspectionTypeKey;
                                }
                                //If everything is valid and the link doesn't exists, add the link
                                if (insTypeKey != 0)
                                {
                                    int linkKey = doesInspLinkExist(insTypeKey, (string)GetStateValue(m_groupInGrid));
                                    // The type may already be linked only through this same link,
                                    // so a type that is unchanged or reassigned does not count as
                                    // a duplicate of itself.
                                    if (linkKey == 0 || linkKey == (int)row.Cells["gcKey"].Value)
                                    {
                                        // The link's inspection type is reloaded by the resolved
                                        // key before the dates are set and Update runs.
                                        tempIInspCVG.InspectionType.Clear();
                                        tempIInspCVG.InspectionType.InspectionTypeKey = insTypeKey;
                                        tempIInspCVG.InspectionType.Load();
                                        string sBindVar = row.Cells["gcEffDate"].Column.Bind;
                                        result = tempIInspCVG.SetProperty(sBindVar, row.Cells["gcEffDate"].Value);
                                        sBindVar = row.Cells["gcExpDate"].Column.Bind;
                                        result = tempIInspCVG.SetProperty(sBindVar, row.Cells["gcExpDate"].Value);

                                        result = tempIInspCVG.Update();
                                    }
                                    else
                                    {
                                        OpenMessageBox("Unable to change Inspection Type. The Inspection Type " + row.Cells["gcInspectionType"].Value + " already exists in this Code Violation Group.");
                                    }
                                }
                                else
                                {
                                    // An unresolved type sets NoDataFound, which rolls back the
                                    // batch unless a later row's result replaces it.
                                    result = Result.NoDataFound;
                                    OpenMessageBox("Unable to find inspection type " + row.Cells["gcInspectionType"].Value + " with application type " + row.Cells["gcApplicationType"].Value + ".");

                                }
                            }
                            // As in the add handler, the choice between commit and rollback
                            // depends on the result the last row left.
                            if (result.IsSuccess && !result.IsNoDataFound)
                            {
                                result = tempIInspCVG.CommitTransaction();
                            }
                            else
                            {
                                result = tempIInspCVG.RollBackTransaction();
                            }
                            tempIInspCVGColl.Clear();
                            tempIInspCVGColl.CodeViolationGroup = (string)GetStateValue(m_groupInGrid);
                            tempIInspCVGColl.Load();
                            grid.Refresh(true);
                        }
                        catch (Exception exp)
                        {
                            tempIInspCVG.RollBackTransaction();
                            OpenErrorBox(exp);
                        }

                    }
                    else
                    {
                        OpenMessageBox("Could not find grid or rows that have been updated.");
                    }
                }
                else
                {
                    OpenMessageBox("Unable to create components.");
                }
            }
            catch (Exception exp)
            {
                OpenErrorBox(exp);
            }
            ClearStateValue("TypeKey");
            return result;
        }

        //<summary>
        //Method to Delete Inspection Type
        //</summary>
        public Result OnDeleteINSPType()
        {
            Result result = Result.Success;
            try
            {
                IInspectionTypeCodeViolationGroup tempIInspCVG = (IInspectionTypeCodeViolationGroup)NewComponent("Welririx.CDR.Building.InspectionTypeCodeViolationGroup", CurrentUser);

                if (tempIInspCVG != null)
                {
                    GridState grid = (GridState)GetControlValueContaining("grInspTypes");
                    if (grid != null && grid.DeletedKeys.Count > 0)
                    {
                        // Only the first deleted key is used; it is cast to int as the link's own
                        // key.
                        tempIInspCVG.InspectionTypeCodeViolationGroupKey = (int)grid.DeletedKeys[0];
                        result = tempIInspCVG.Load();
                        // The delete runs only when the load finds the link, and it runs in its
                        // own transaction.
                        if (!result.IsNoDataFound)
                        {
                            result = tempIInspCVG.BeginTransaction();
                            try
                            {
                                result = tempIInspCVG.Delete();
                                if (result.IsSuccess)
                                {
                                    tempIInspCVG.CommitTransaction();
                                }
                                else
                                {
                                    tempIInspCVG.RollBackTransaction();
                                }
                            }
                            catch (Exception exp)
                            {
                                tempIInspCVG.RollBackTransaction();
                                OpenErrorBox(exp);
                            }
                        }
                        else
                        {
                            OpenMessageBox("Could not load component to delete.");
                        }
                    }
                    else
                    {
                        OpenMessageBox("Could not find grid or row to delete.");
                    }
                }
                else
                {
                    OpenMessageBox("Unable to create InspectionTypeCodeViolationGroup Component");
                }
            }
            catch (Exception exp)
            {
                OpenErrorBox(exp);
            }
            return result;
        }

        //<summary>
        //Chk if the link exists
        //</summary>
        public int doesInspLinkExist(int typeKey, string cvGroup)
        {
            // Sets the group code and the inspection type key on a new link, assigning each child
            // property to itself so its setter runs, then LoadByID looks up that pair. Callers
            // read a returned 0 as no link, and a key equal to the row's own link key as the row
            // itself.
            IInspectionTypeCodeViolationGroup iLink = (IInspectionTypeCodeViolationGroup)NewComponent("Welririx.CDR.Building.InspectionTypeCodeViolationGroup", CurrentUser);
            iLink.CodeViolationGroup.Code = cvGroup;
            iLink.CodeViolationGroup = iLink.CodeViolationGroup;
            iLink.InspectionType.InspectionTypeKey = typeKey;
            iLink.InspectionType = iLink.InspectionType;
            iLink.LoadByID();
            return iLink.InspectionTypeCodeViolationGroupKey;
        }

        //<summary>
        //Review type popup to show all records
        //</summary>
        public Result BldgReviewTypePopup()
        {
            Result result = Result.Success;
            object[] info = new object[4];
            info[0] = true;
            info[2] = false;
            info[3] = true;
            IApplicationType tempApplicationType = (IApplicationType)NewComponent("Welririx.CDR.Building.ApplicationType", CurrentUser);
            if (tempApplicationType != null)
            {

                // Mirrors BldgInspectionTypePopup, but reads the application type from the review
                // grid and opens the review-type popup.
                tempApplicationType.ApplicationType = (string)GetControlValueContaining("grReviewTypes!gcApplicationType");

                tempApplicationType.Load();

                info[1] = tempApplicationType.ApplicationTypeKey;
                VContext.Session[SessionPopupSource] = this.VContext.SourceID;
                result = CallChildApplet("Welririx.CDR.Building.BldgReviewTypePopupApplet", new EventDelegate(PopupClosed), info);

            }
            else
            {
                OpenMessageBox("Unable to create ApplicationType component.");
            }
            return result;
        }

        //<summary>
        //Method to Add ReviewType
        //</summary>
        public Result OnCreateReviewType()
        {
            Result result = Result.Success;
            try
            {
                // Review-type counterpart of OnCreateInspectionType: one link component and one
                // transaction span all added rows, the type key comes from the popup or from a
                // lookup by application type and code, and duplicates within the group are
                // rejected.
                IReviewTypeCodeViolationGroup tempIRevCVG = (IReviewTypeCodeViolationGroup)NewComponent("Welririx.CDR.Building.ReviewTypeCodeViolationGroup", CurrentUser);
                IReviewTypeCodeViolationGroupCollection tempIRevCVGColl = (IReviewTypeCodeViolationGroupCollection)CompList.GetByID(m_revCVGroupId);
                IReviewType tempRType = (IReviewType)NewComponent("Welririx.CDR.Building.ReviewType", CurrentUser);
                if (tempIRevCVG != null && tempIRevCVGColl != null && tempRType != null)
                {
                    //Get the review types
                    GridState grid = (GridState)GetControlValueContaining("grReviewTypes");

                    if (grid != null && grid.AddedRows.Count > 0)
                    {
                        result = tempIRevCVG.BeginTransaction();
                        try
                        {
                            foreach (GridState.GridRow row in grid.AddedRows)
                            {
                                tempRType.Clear();
                                int revTypeKey = 0;
                                //Get the review type key from the popup, if it's seleted in the popup
                                if (GetStateValue("TypeKey") != null)
                                {
                                    revTypeKey = (int)GetStateValue("TypeKey");
                                }
                                tempRType.ReviewTypeKey = revTypeKey;
                                tempRType.Load();
                                //If the type key is no longer valid, based on the review type and app type, get the typekey
                                if (tempRType.Code != (string)row.Cells["gcReviewType"].Value || tempRType.ApplicationType.ApplicationType != (string)row.Cells["gcApplicationType"].Value)
                                {
                                    // For example, a popup key for a review type coded PLN is
                                    // dropped when the row now reads STR, and the key is looked up
                                    // by the row's application type and STR instead.
                                    revTypeKey = 0;
                                    tempRType.Clear();
                                    tempRType.ApplicationType.ApplicationType = (string)row.Cells["gcApplicationType"].Value;
                                    result = tempRType.ApplicationType.Load();
                                    if (result.IsSuccess && !result.IsNoDataFound)
                                    {
                                        tempRType.ApplicationType = tempRType.ApplicationType;
                                        tempRType.Code = (string)row.Cells["gcReviewType"].Value;
                                        result = tempRType.Load();
                                        tempRType.ValidateReviewType();
                                        if (result.IsSuccess && !result.IsNoDataFound)
                                        {
                                            revTypeKey = tempRType.ReviewTypeKey;
                                        }
                                    }
                                }
                                //If everything is valid and the link doesn't exists, add the link
                                if (revTypeKey != 0)
                                {
                                    // A non-zero link key means the group already has this review
                                    // type, so the row is reported and not added.
                                    int linkKey = doesReviewLinkExist(revTypeKey, (string)GetStateValue(m_groupInGrid));
                                    if (linkKey == 0)
                                    {
                                        tempIRevCVG.Clear();
                                        tempIRevCVG.ReviewType.ReviewTypeKey = revTypeKey;
                                        tempIRevCVG.CodeViolationGroup.Code = (string)GetStateValue(m_groupInGrid);
                                        string bindVar = row.Cells["gcEffDate"].Column.Bind;
                                        result = tempIRevCVG.SetProperty(bindVar, row.Cells["gcEffDate"].Value);
                                        bindVar = row.Cells["gcExpDate"].Column.Bind;
                                        result = tempIRevCVG.SetProperty(bindVar, row.Cells["gcExpDate"].Value);
                                        result = tempIRevCVG.Add();
                                    }
                                    else
                                    {
                                        OpenMessageBox("Unable to add Review Type. The Review Type " + row.Cells["gcReviewType"].Value + " already exists in this Code Violation Group.");
                                    }
                                }
                                else
                                {
                                    // For an unresolved review type, NoDataFound leads to a
                                    // rollback unless a later row overwrites the result.
                                    result = Result.NoDataFound;
                                    OpenMessageBox("Unable to load Review type " + row.Cells["gcReviewType"].Value + " with application type " + row.Cells["gcApplicationType"].Value + ".");
                                }
                            }
                            if (result.IsSuccess && !result.IsNoDataFound)
                            {
                                result = tempIRevCVG.CommitTransaction();
                            }
                            else
                            {
                                result = tempIRevCVG.RollBackTransaction();
                            }
                            //Get the review types
                            tempIRevCVGColl.Clear();
                            // The reload and refresh run after either outcome, using the group
                            // code saved in GroupInGrid.
                            tempIRevCVGColl.CodeViolationGroup = (string)GetStateValue(m_groupInGrid);
                            tempIRevCVGColl.Load();
                            grid.Refresh(true);
                        }
                        catch (Exception exp)
                        {
                            tempIRevCVG.RollBackTransaction();
                            OpenErrorBox(exp);
                        }

                    }
                    else
                    {
                        OpenMessageBox("Could not find grid or new rows added to grid.");
                    }
                }
                else
                {
                    OpenMessageBox("Unable to create components.");
                }
            }
            catch (Exception exp)
            {
                OpenErrorBox(exp);
            }
            // TypeKey is cleared here too, so a later add or update does not reuse this popup
            // choice.
            ClearStateValue("TypeKey");
            return result;
        }

        private Result UpdateReviewGrid(GridState grid)
        {
            Result result = Result.Success;
            // Only the first updated row is handled. Its gcKey finds the matching link in the
            // shared review collection, so that collection must hold the grid's current group.
            if (grid.UpdatedRows.Count > 0)
            {
                IReviewTypeCodeViolationGroup tempRevCVG = null;
                IReviewTypeCodeViolationGroupCollection tempRevCVGColl = (IReviewTypeCodeViolationGroupCollection)CompList.GetByID(m_revCVGroupId);
                if (tempRevCVGColl != null)
                {
                    foreach (IReviewTypeCodeViolationGroup temp in tempRevCVGColl)
                    {
                        if (temp.ReviewTypeCodeViolationGroupKey == (int)grid.UpdatedRows[0].Cells["gcKey"].Value)
                        {
                            tempRevCVG = temp;
                            break;
                        }
                    }
                }
                if (tempRevCVG != null)
                {
                    // The initial 1 is replaced on both branches: either by the popup's TypeKey,
                    // which is cleared once taken, or by the link's current review type key.
                    int revTypeKey = 1;
                    if (GetStateValue("TypeKey") != null)
                    {
                        revTypeKey = (int)GetStateValue("TypeKey");
                        ClearStateValue("TypeKey");
                    }
                    else
                    {
                        revTypeKey = tempRevCVG.ReviewType.ReviewTypeKey;
                    }
                    int linkKey = doesReviewLinkExist(revTypeKey, (string)GetStateValue(m_groupInGrid));
                    // A link key of 0 (no link for this type) is accepted, as is the link's own
                    // key. Any other key means the type is already linked elsewhere in the group.
                    if (linkKey == 0 || linkKey == tempRevCVG.ReviewTypeCodeViolationGroupKey)
                    {
                        // The type key is written only when it changed, so the loaded review type
                        // stays untouched otherwise.
                        if (revTypeKey != tempRevCVG.ReviewType.ReviewTypeKey)
                        {
                            tempRevCVG.ReviewType.ReviewTypeKey = revTypeKey;
                        }
                        if (result.IsSuccess)
                        {
                            // The update runs in the link's own transaction. A failed begin or a
                            // failed update rolls back and adds the rollback's result to the
                            // running result.
                            result = tempRevCVG.BeginTransaction();
                            if (result.IsSuccess)
                            {
                                result = tempRevCVG.Update();
                            }
                            if (result.IsSuccess)
                            {
                                result = tempRevCVG.CommitTransaction();
                            }
                            else
                            {
                                result += tempRevCVG.RollBackTransaction();
                            }
                        }
                        if (result.IsSuccess)
                        {
                            // The base row handling runs only after the link has been saved.
                            result = base.UpdateGridRows(grid);
                        }
                    }
                    else
                    {
                        // A type already linked through another link in the group marks the review
                        // type cell instead of being saved.
                        SetValidationMessage(grid.ID + "!" + "gcReviewType", "Invalid Review Type");
                    }
                }//if RevTypeCVG
            }
            return result;
        }

        private Result UpdateInspectionGrid(GridState grid)
        {
            Result result = Result.Success;
            // Inspection counterpart of UpdateReviewGrid: it handles the first updated row only
            // and finds the link in the shared inspection collection by gcKey.
            if (grid.UpdatedRows.Count > 0)
            {
                IInspectionTypeCodeViolationGroup tempInsCVG = null;
                IInspectionTypeCodeViolationGroupCollection tempInsCVGColl = (IInspectionTypeCodeViolationGroupCollection)CompList.GetByID(m_inspCVGroupId);
                if (tempInsCVGColl != null)
                {
                    foreach (IInspectionTypeCodeViolationGroup temp in tempInsCVGColl)
                    {
                        if (temp.InspectionTypeCodeViolationGroupKey == (int)grid.UpdatedRows[0].Cells["gcKey"].Value)
                        {
                            tempInsCVG = temp;
                            break;
                        }
                    }
                }
                if (tempInsCVG != null)
                {
                    // The start value 1 is always replaced, either by the popup key, which is
                    // cleared on use, or by the link's current type key.
                    int insTypeKey=1;
                    if (GetStateValue("TypeKey") != null)
                    {
                        insTypeKey = (int)GetStateValue("TypeKey");
                        ClearStateValue("TypeKey");
                    }
                    else{
                    insTypeKey = tempInsCVG.InspectionType.InspectionTypeKey;
                    }
                    int linkKey = doesInspLinkExist(insTypeKey, (string)GetStateValue(m_groupInGrid));
                    // A link key of 0 (no link for this type) is accepted, as is this row's own
                    // link key. Any other key rejects the change as a duplicate within the group.
                    if (linkKey == 0 || linkKey == tempInsCVG.InspectionTypeCodeViolationGroupKey)
                    {
                        // The key is written only when it changed; the duplicate check above has
                        // already allowed this row's own link.
                        if (insTypeKey != tempInsCVG.InspectionType.InspectionTypeKey)
                        {
                            tempInsCVG.InspectionType.InspectionTypeKey = insTypeKey;
                        }
                        if (result.IsSuccess)
                        {
                            result = tempInsCVG.BeginTransaction();
                            if (result.IsSuccess)
                            {
                                result = tempInsCVG.Update();
                            }
                            if (result.IsSuccess)
                            {
                                result = tempInsCVG.CommitTransaction();
                            }
                            else
                            {
                                result += tempInsCVG.RollBackTransaction();
                            }
                        }
                        if (result.IsSuccess)
                        {
                            result = base.UpdateGridRows(grid);
                        }
                    }
                    else
                    {
                        // A type already linked through another link in the group marks the
                        // inspection type cell, and nothing is saved.
                        SetValidationMessage(grid.ID + "!" + "gcInspectionType", "Invalid Inspection Type");
                    }
                }//if InsCVG
            }
            return result;
        }

        //<summary>
        //Method to update grid
        //</summary>
        protected override Result UpdateGridRows(GridState grid, string name)
        {
            // name selects the handler: the inspection and review link collection keys route to
            // the single-row link updaters, and any other name goes to the base class.
            Result result = Result.Success;
            switch (name)
            {
                case m_inspCVGroupId:
                    result = UpdateInspectionGrid(grid);
                    break;
                case m_revCVGroupId:
                    result = UpdateReviewGrid(grid);
                    break;
                default:
                    result = base.UpdateGridRows(grid, name);
                    break;
            }
            return result;
        }

        //<summary>
        //Method to Delete ReviewType
        //</summary>
        public Result OnDeleteReviewType()
        {
            Result result = Result.Success;
            try
            {
                IReviewTypeCodeViolationGroup tempRevCVG = (IReviewTypeCodeViolationGroup)NewComponent("Welririx.CDR.Building.ReviewTypeCodeViolationGroup", CurrentUser);

                if (tempRevCVG != null)
                {
                    GridState grid = (GridState)GetControlValueContaining("grReviewTypes");
                    if (grid != null && grid.DeletedKeys.Count > 0)
                    {
                        // Only the first deleted key is used, as the link key; the delete runs in
                        // its own transaction once the link loads.
                        tempRevCVG.ReviewTypeCodeViolationGroupKey = (int)grid.DeletedKeys[0];
                        result = tempRevCVG.Load();
                        if (!result.IsNoDataFound)
                        {
                            result = tempRevCVG.BeginTransaction();
                            try
                            {
                                result = tempRevCVG.Delete();
                                if (result.IsSuccess)
                                {
                                    tempRevCVG.CommitTransaction();
                                }
                                else
                                {
                                    tempRevCVG.RollBackTransaction();
                                }
                            }
                            catch (Exception exp)
                            {
                                tempRevCVG.RollBackTransaction();
                                OpenErrorBox(exp);
                            }
                        }
                        else
                        {
                            OpenMessageBox("Could not load component to delete.");
                        }
                    }
                    else
                    {
                        OpenMessageBox("Could not find grid or row to delete.");
                    }
                }
                else
                {
                    OpenMessageBox("Unable to create ReviewTypeCodeViolationGroup Component");
                }
            }
            catch (Exception exp)
            {
                OpenErrorBox(exp);
            }
            return result;
        }

        //<summary>
        //Chk if the link exists
        //</summary>
        public int doesReviewLinkExist(int typeKey, string cvGroup)
        {
            // Review counterpart of doesInspLinkExist: it sets the group code and the review type
            // key, runs each child setter by self-assignment, and returns the found link key,
            // which callers read as no link when it is 0.
            IReviewTypeCodeViolationGroup reviewLink = (IReviewTypeCodeViolationGroup)NewComponent("Welririx.CDR.Building.ReviewTypeCodeViolationGroup", CurrentUser);
            reviewLink.CodeViolationGroup.Code = cvGroup;
            reviewLink.CodeViolationGroup = reviewLink.CodeViolationGroup;
            reviewLink.ReviewType.ReviewTypeKey = typeKey;
            reviewLink.ReviewType = reviewLink.ReviewType;
            reviewLink.LoadByID();
            return reviewLink.ReviewTypeCodeViolationGroupKey;
        }

        //<summary>
        //CodeViolation popup to show all records
        //</summary>
        public Result BldgCVTypePopup()
        {
            Result result = Result.Success;
            // The source id is stored for PopupClosed. For a source that does not end in
            // gcInspectionType or gcReviewType, PopupClosed writes the popup grid's SelectedKey
            // into it.
            VContext.Session[SessionPopupSource] = this.VContext.SourceID;

            // The popup receives a single argument, true, and PopupClosed is registered as its
            // close callback.
            result = CallChildApplet("Welririx.CDR.Building.BldgCodeViolationTypePopupApplet", new EventDelegate(PopupClosed), new object[1] { true });

            return result;
        }

	}//EOF BldgCodeViolationManagerApplet Class
} //EOF Namespace Welririx.CDR.Building
