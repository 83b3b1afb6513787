// Stand-in for the web framework's applet base (Welririx.UI.Web): state, components, views,
// controls and binds, modal pages, child applets and messages, with the hooks the host calls.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.SessionState;
using System.Xml.Linq;
using Welririx.Core;
using Welririx.Core.Business;
using Welririx.UI.Web.Controls;
using Welririx.UI.Web.Events;

namespace Welririx.UI.Web
{
    public class ComponentList
    {
        private readonly Dictionary<string, object> m_components = new Dictionary<string, object>();

        public object GetByID(string id)
        {
            object component;
            return id != null && m_components.TryGetValue(id, out component) ? component : null;
        }

        public void Add(object component, string id)
        {
            m_components[id] = component;
        }
    }

    public class AppletContext
    {
        private static int m_lastInstance;

        public string InstanceId = "APPLET" + ++m_lastInstance;
        /// <summary>The id of the control that raised the event ("grid!column" for a lookup).</summary>
        public string SourceID;
        /// <summary>Shared by all the host's applets.</summary>
        public SessionStateItemCollection Session;
    }

    /// <summary>A loaded view (.aspx or .ascx): its controls in order, read from plain markup.</summary>
    public class ViewPage
    {
        public readonly VisualApplet Applet;
        public readonly string Url;
        public readonly List<object> Controls = new List<object>();

        private ViewPage(VisualApplet applet, string url)
        {
            Applet = applet;
            Url = url;
        }

        public static ViewPage Load(VisualApplet applet, string url)
        {
            ViewPage page = new ViewPage(applet, url);
            foreach (XElement e in XDocument.Load(url).Root.Elements())
            {
                Func<string, string> at = name => (string)e.Attribute(name);
                switch (e.Name.LocalName)
                {
                    case "tree":
                        page.Controls.Add(new TreeView { ID = at("id"), ExpandRule = at("expandRule"), SelectRule = at("selectRule"), Root = new TreeNodeWeb("Root", at("rootText")) });
                        break;
                    case "button":
                        page.Controls.Add(new Button { ID = at("id"), Text = at("text"), Rule = at("rule") });
                        break;
                    case "container":
                        page.Controls.Add(new ViewContainer { ID = at("id") });
                        break;
                    case "editbox":
                        page.Controls.Add(new EditBox { ID = at("id"), Bind = at("bind") });
                        break;
                    case "grid":
                        page.Controls.Add(new GridState
                        {
                            ID = at("id"), DataSource = at("dataSource"), KeyBind = at("key"), Applet = applet,
                            AddRule = at("addRule"), UpdateRule = at("updateRule"), DeleteRule = at("deleteRule"),
                            Columns = e.Elements("column").Select(c => new GridState.GridColumn { ID = (string)c.Attribute("id"), Bind = (string)c.Attribute("bind"), LookupRule = (string)c.Attribute("lookupRule") }).ToList()
                        });
                        break;
                }
            }
            return page;
        }

        /// <summary>Shows the bound components' values in the edit boxes and grids.</summary>
        public void Bind()
        {
            foreach (object control in All())
            {
                EditBox box = control as EditBox;
                if (box != null && box.Bind != null)
                    box.Text = Converter.CastToString(BusinessObject.GetValue(Applet.CompList.GetByID(box.Bind.Split('.')[0]), box.Bind));
                if (control is GridState)
                    ((GridState)control).Refresh(true);
            }
        }

        /// <summary>The controls of this view and of the views loaded in its containers.</summary>
        public IEnumerable<object> All()
        {
            foreach (object control in Controls)
            {
                yield return control;
                ViewContainer container = control as ViewContainer;
                if (container != null && container.View != null)
                    foreach (object inner in container.View.All())
                        yield return inner;
            }
        }

        public object Find(string id)
        {
            return All().FirstOrDefault(control => IdOf(control) == id);
        }

        internal static string IdOf(object control)
        {
            EditBox box = control as EditBox;
            return box != null ? box.ID : (string)control.GetType().GetField("ID").GetValue(control);
        }

        public Result AddCommand(PageCommand command)
        {
            return command.Execute(this);
        }
    }

    public abstract class VisualApplet
    {
        private readonly Dictionary<string, object> m_state = new Dictionary<string, object>();

        protected VisualApplet()
        {
            CompList = new ComponentList();
            VContext = new AppletContext();
        }

        public ComponentList CompList { get; private set; }
        public AppletContext VContext { get; private set; }
        public User CurrentUser { get; internal set; }
        public bool IsClean { get; set; }
        internal AppletHost Host;
        internal ViewPage MainPage, ModalPage;
        internal string ModalTitle;
        internal VisualApplet Popup;
        internal EventDelegate PopupCallback;

        /// <summary>What the caller handed to CallChildApplet.</summary>
        protected internal object[] CallerInfo { get; internal set; }

        /// <summary>The folder of the applet's views.</summary>
        protected string PagePath
        {
            get { return AppDomain.CurrentDomain.BaseDirectory.TrimEnd('/'); }
        }

        protected internal virtual string PageUrl
        {
            get { return null; }
        }

        protected ViewPage Page
        {
            get { return MainPage; }
        }

        public virtual Result InitView()
        {
            return SetViewPage(PageUrl);
        }

        protected Result SetViewPage(string url)
        {
            MainPage = ViewPage.Load(this, url);
            return Result.Success;
        }

        protected internal virtual Result InitialLoad()
        {
            return SetDefaultValues();
        }

        protected internal virtual Result SetDefaultValues()
        {
            return Result.Success;
        }

        protected internal virtual void CleanUpStateSettings()
        {
        }

        protected internal virtual Result AddGridRows(GridState grid)
        {
            return Result.Success;
        }

        protected internal virtual Result UpdateGridRows(GridState grid, string name)
        {
            return UpdateGridRows(grid);
        }

        /// <summary>Writes each updated row's cells into the bound collection's item of that key
        /// and saves the item.</summary>
        protected internal virtual Result UpdateGridRows(GridState grid)
        {
            Result result = Result.Success;
            IEnumerable<object> items = ((System.Collections.IEnumerable)CompList.GetByID(grid.DataSource)).Cast<object>();
            foreach (GridState.GridRow row in grid.UpdatedRows)
            {
                BusinessObject item = (BusinessObject)items.FirstOrDefault(i => Equals(BusinessObject.GetValue(i, grid.KeyBind), row.Key));
                if (item == null)
                    continue;
                foreach (GridState.GridCell cell in row.Cells)
                    result += item.SetProperty(cell.Column.Bind, cell.Value);
                result += item.Update();
            }
            return result;
        }

        protected void SaveStateValue(string name, object value)
        {
            m_state[name] = value;
        }

        protected object GetStateValue(string name)
        {
            object value;
            return m_state.TryGetValue(name, out value) ? value : null;
        }

        protected void ClearStateValue(string name)
        {
            m_state.Remove(name);
        }

        protected object NewComponent(string typeName, User user)
        {
            return ServerApplication.NewComponent(typeName, this, user);
        }

        protected object NewComponent(string typeName)
        {
            return ServerApplication.NewComponent(typeName, this, CurrentUser);
        }

        /// <summary>Looks in the open modal page, then in the page and its containers.</summary>
        public object FindControl(string id)
        {
            return (ModalPage == null ? null : ModalPage.Find(id)) ?? MainPage.Find(id);
        }

        private IEnumerable<object> AllControls()
        {
            return (ModalPage == null ? new object[0] : ModalPage.All()).Concat(MainPage.All());
        }

        /// <summary>An edit box's text, a tree's selection, a grid's state, or for "grid!column"
        /// that column's cell in the grid's current row.</summary>
        public object GetControlValue(string id)
        {
            string[] parts = id.Split('!');
            object control = FindControl(parts[0]);
            GridState grid = control as GridState;
            if (parts.Length > 1)
                return grid == null || grid.CurrentRow == null ? null : grid.CurrentRow.Cells[parts[1]].Value;
            if (control is EditBox)
                return ((EditBox)control).Text;
            if (control is TreeView)
                return ((TreeView)control).Selection;
            return control;
        }

        /// <summary>GetControlValue of the first control whose id contains the text.</summary>
        public object GetControlValueContaining(string text)
        {
            string[] parts = text.Split('!');
            object control = AllControls().FirstOrDefault(c => c.GetType() != typeof(Button) && ViewPage.IdOf(c).Contains(parts[0]));
            return control == null ? null : GetControlValue(ViewPage.IdOf(control) + (parts.Length > 1 ? "!" + parts[1] : ""));
        }

        /// <summary>Sets an edit box (and its bound component) or a "grid!column" cell.</summary>
        public Result SetControlValue(string id, string value)
        {
            string[] parts = id.Split('!');
            object control = FindControl(parts[0]);
            EditBox box = control as EditBox;
            if (box != null)
            {
                box.Text = value;
                IBusinessObject component = box.Bind == null ? null : CompList.GetByID(box.Bind.Split('.')[0]) as IBusinessObject;
                return component == null ? Result.Success : component.SetProperty(box.Bind, value);
            }
            GridState grid = control as GridState;
            if (grid == null || parts.Length < 2 || grid.CurrentRow == null)
                return Result.NoDataFound;
            grid.SetCell(parts[1], value);
            return Result.Success;
        }

        protected Result SwapView(string containerId, string url, out CmdSwapView swap)
        {
            swap = new CmdSwapView(containerId, url);
            return MainPage.AddCommand(swap);
        }

        protected Result OpenModalWindow(string url, int width, int height, string title)
        {
            ModalPage = ViewPage.Load(this, url);
            ModalTitle = title;
            return Result.Success;
        }

        /// <summary>Closes the modal page, then runs the rule.</summary>
        protected Result CloseModalView(string rule)
        {
            ModalPage = null;
            return Host.RunRule(this, rule);
        }

        /// <summary>Opens the applet of that name as a popup; a pick in its grid closes it and
        /// calls the delegate with that grid's state.</summary>
        protected Result CallChildApplet(string typeName, EventDelegate callback, object[] info)
        {
            VisualApplet child = ServerApplication.NewComponent(typeName, this, CurrentUser) as VisualApplet;
            if (child == null)
                return Result.Failure;
            child.CallerInfo = info;
            Popup = Host.Start(child);
            PopupCallback = callback;
            return Result.Success;
        }

        protected void OpenMessageBox(string text)
        {
            Host.Messages.Add(text);
        }

        protected void OpenErrorBox(Exception exp)
        {
            Host.Errors.Add(exp.Message);
        }

        protected void SetValidationMessage(string id, string text)
        {
            Host.Validations.Add(id + ": " + text);
        }
    }
}
