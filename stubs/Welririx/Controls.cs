// Stand-in for the web framework's controls and page commands (Welririx.UI.Web.Controls, .Events):
// the tree model that the page keeps, its commands, menus, the edit box and the event delegate.
using System.Collections.Generic;
using System.Web.UI.WebControls;
using Welririx.Core;
using Welririx.UI.Web;

namespace Welririx.UI.Web.Events
{
    public delegate Result EventDelegate(params object[] info);
}

namespace Welririx.UI.Web.Controls
{
    public class EditBox : TextBox
    {
        public string Bind { get; set; }
    }

    public class Button
    {
        public string ID, Text, Rule;
    }

    public class ViewContainer
    {
        public string ID;
        public ViewPage View;
    }

    public class MenuCommand
    {
        public MenuCommand(string text, string rule)
        {
            Text = text;
            Rule = rule;
        }

        public string Text { get; private set; }
        public string Rule { get; private set; }
        /// <summary>The entry is shown only to a user with this access id.</summary>
        public int ViewAccessId { get; set; }
    }

    public class MenuCommandCollection : List<MenuCommand>
    {
    }

    public class TreeNodeWeb
    {
        public TreeNodeWeb(string id, string text)
        {
            ID = id;
            Text = text;
            Children = new List<TreeNodeWeb>();
            Menu = new MenuCommandCollection();
        }

        public string ID { get; private set; }
        public string Text { get; private set; }
        public string IconUrl { get; set; }
        public List<TreeNodeWeb> Children { get; private set; }
        public MenuCommandCollection Menu { get; set; }
        /// <summary>Set by CmdNoMoreTreeNodes: expanding the node loads nothing.</summary>
        public bool NoMoreNodes { get; set; }

        public TreeNodeWeb Find(string id)
        {
            if (ID == id)
                return this;
            foreach (TreeNodeWeb child in Children)
            {
                TreeNodeWeb found = child.Find(id);
                if (found != null)
                    return found;
            }
            return null;
        }
    }

    public class TreeView
    {
        public string ID, ExpandRule, SelectRule;
        public TreeNodeWeb Root;
        public TreeSelectionState Selection = new TreeSelectionState();
    }

    /// <summary>A change to the page that the applet hands to Page.AddCommand.</summary>
    public abstract class PageCommand
    {
        internal abstract Result Execute(ViewPage page);
    }

    public abstract class TreeCommand : PageCommand
    {
        private readonly string m_treeId, m_nodeId;

        protected TreeCommand(string treeId, string nodeId)
        {
            m_treeId = treeId;
            m_nodeId = nodeId;
        }

        internal override Result Execute(ViewPage page)
        {
            TreeView tree = page.Find(m_treeId) as TreeView;
            TreeNodeWeb node = tree == null ? null : tree.Root.Find(m_nodeId);
            if (node == null)
                return Result.NoDataFound;
            Change(node);
            return Result.Success;
        }

        protected abstract void Change(TreeNodeWeb node);
    }

    public class CmdResetNode : TreeCommand
    {
        public CmdResetNode(string treeId, string nodeId) : base(treeId, nodeId) { }

        protected override void Change(TreeNodeWeb node)
        {
            node.Children.Clear();
        }
    }

    public class CmdAddTreeNode : TreeCommand
    {
        private readonly TreeNodeWeb m_node;

        public CmdAddTreeNode(string treeId, string parentId, string nodeId, string text, string icon)
            : this(treeId, parentId, new TreeNodeWeb(nodeId, text) { IconUrl = icon }, false) { }

        public CmdAddTreeNode(string treeId, string parentId, TreeNodeWeb node, bool hasChildren) : base(treeId, parentId)
        {
            m_node = node;
        }

        /// <summary>A node of the same id is replaced.</summary>
        protected override void Change(TreeNodeWeb parent)
        {
            parent.Children.RemoveAll(child => child.ID == m_node.ID);
            parent.Children.Add(m_node);
        }
    }

    public class CmdNoMoreTreeNodes : TreeCommand
    {
        public CmdNoMoreTreeNodes(string treeId, string nodeId) : base(treeId, nodeId) { }

        protected override void Change(TreeNodeWeb node)
        {
            node.NoMoreNodes = true;
        }
    }

    public class CmdAddTreeContextMenuCommands : TreeCommand
    {
        private readonly MenuCommandCollection m_commands;

        public CmdAddTreeContextMenuCommands(string treeId, string nodeId, bool replace, MenuCommandCollection commands) : base(treeId, nodeId)
        {
            m_commands = commands;
        }

        protected override void Change(TreeNodeWeb node)
        {
            node.Menu = m_commands;
        }
    }

    public class CmdSwapView : PageCommand
    {
        private readonly string m_containerId, m_url;

        public CmdSwapView(string containerId, string url)
        {
            m_containerId = containerId;
            m_url = url;
        }

        internal override Result Execute(ViewPage page)
        {
            ViewContainer container = page.Find(m_containerId) as ViewContainer;
            if (container == null)
                return Result.NoDataFound;
            container.View = ViewPage.Load(page.Applet, m_url);
            container.View.Bind();
            return Result.Success;
        }
    }
}
