// Stand-in for the web server (Welririx.UI.Web): opens an applet and performs one user action at a
// time, as a browser's postbacks would; the console host and the tests call this API.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using System.Web.SessionState;
using Welririx.Core;
using Welririx.Core.Data;
using Welririx.UI.Web.Controls;

namespace Welririx.UI.Web
{
    public class AppletHost
    {
        private readonly User m_user;
        private readonly SessionStateItemCollection m_session = new SessionStateItemCollection();

        public AppletHost(string databaseFile, IEnumerable<int> accessIds)
        {
            Database.Open(databaseFile);
            m_user = new User(accessIds);
            Messages = new List<string>();
            Errors = new List<string>();
            Validations = new List<string>();
        }

        public VisualApplet Applet { get; private set; }
        public List<string> Messages { get; private set; }
        public List<string> Errors { get; private set; }
        public List<string> Validations { get; private set; }

        public TreeView Tree
        {
            get { return Applet.MainPage.All().OfType<TreeView>().FirstOrDefault(); }
        }

        /// <summary>The grid on view: the popup's, else the page's.</summary>
        public GridState Grid
        {
            get { return (Applet.Popup ?? Applet).MainPage.All().OfType<GridState>().FirstOrDefault(); }
        }

        public Result Open(string appletTypeName)
        {
            VisualApplet applet = ServerApplication.NewComponent(appletTypeName, null, m_user) as VisualApplet;
            if (applet == null)
                throw new ArgumentException("No applet named " + appletTypeName);
            return Act(() => { Applet = Start(applet); return Result.Success; });
        }

        internal VisualApplet Start(VisualApplet applet)
        {
            applet.Host = this;
            applet.CurrentUser = m_user;
            applet.VContext.Session = m_session;
            applet.InitView();
            LoadPage(applet, applet.MainPage);
            return applet;
        }

        private void LoadPage(VisualApplet applet, ViewPage page)
        {
            applet.InitialLoad();
            page.Bind();
        }

        public Result Expand(string nodeId)
        {
            return TreeAction(nodeId, tree => tree.ExpandRule);
        }

        public Result Select(string nodeId)
        {
            return TreeAction(nodeId, tree => tree.SelectRule);
        }

        /// <summary>Runs the rule of a context menu entry that the user is shown.</summary>
        public Result Menu(string nodeId, string text)
        {
            return TreeAction(nodeId, tree => tree.Root.Find(nodeId).Menu.Where(Shown).First(c => c.Text == text).Rule);
        }

        private Result TreeAction(string nodeId, Func<TreeView, string> rule)
        {
            return Act(() =>
            {
                TreeNodeWeb node = Tree.Root.Find(nodeId);
                if (node == null)
                    throw new ArgumentException("No tree node " + nodeId);
                Tree.Selection.ActionNodeId = nodeId;
                return RunRule(Applet, rule(Tree));
            });
        }

        public Result Click(string rule)
        {
            return Act(() => RunRule(Applet, rule));
        }

        public Result Set(string controlId, string value)
        {
            return Act(() =>
            {
                EditBox box = Applet.FindControl(controlId) as EditBox;
                if (box != null && (box.ReadOnly || !box.Enabled))
                    throw new InvalidOperationException(controlId + " is read-only");
                return Applet.SetControlValue(controlId, value);
            });
        }

        /// <summary>Adds a row; columns not named are left empty ("").</summary>
        public Result Add(string gridId, IDictionary<string, string> values)
        {
            return Act(() =>
            {
                GridState grid = FindGrid(gridId);
                grid.CurrentRow = grid.NewRow();
                grid.Rows.Add(grid.CurrentRow);
                grid.AddedRows.Add(grid.CurrentRow);
                return SetCells(grid, values);
            });
        }

        public Result Edit(string gridId, string key, IDictionary<string, string> values)
        {
            return Act(() =>
            {
                GridState grid = FindGrid(gridId);
                grid.CurrentRow = FindRow(grid, key);
                return SetCells(grid, values);
            });
        }

        /// <summary>Removes the row and runs the grid's delete rule with its key in DeletedKeys.</summary>
        public Result Delete(string gridId, string key)
        {
            return Act(() =>
            {
                GridState grid = FindGrid(gridId);
                GridState.GridRow row = FindRow(grid, key);
                grid.Rows.Remove(row);
                grid.DeletedKeys.Add(row.Key);
                Result result = RunRule(Applet, grid.DeleteRule);
                grid.DeletedKeys.Clear();
                return result;
            });
        }

        /// <summary>Saves each grid's added rows (its add rule, else AddGridRows) and updated rows
        /// (its update rule, else UpdateGridRows), then shows what is stored.</summary>
        public Result Save()
        {
            return Act(() =>
            {
                Result result = Result.Success;
                foreach (GridState grid in Applet.MainPage.All().OfType<GridState>().ToList())
                {
                    if (grid.AddedRows.Count > 0)
                        result += grid.AddRule != null ? RunRule(Applet, grid.AddRule) : Applet.AddGridRows(grid);
                    if (grid.UpdatedRows.Count > 0)
                        result += grid.UpdateRule != null ? RunRule(Applet, grid.UpdateRule) : Applet.UpdateGridRows(grid, grid.DataSource);
                    grid.Refresh(true);
                }
                return result;
            });
        }

        /// <summary>Runs the lookup rule of a column for the grid's current row.</summary>
        public Result Lookup(string gridId, string columnId)
        {
            return Act(() =>
            {
                GridState grid = FindGrid(gridId);
                if (grid.CurrentRow == null)
                    throw new InvalidOperationException("Add or edit a row of " + gridId + " first");
                Applet.VContext.SourceID = gridId + "!" + columnId;
                return RunRule(Applet, grid.Columns.First(c => c.ID == columnId).LookupRule);
            });
        }

        /// <summary>Chooses rows in the popup's grid, closes the popup and calls its caller back.</summary>
        public Result Pick(params string[] keys)
        {
            return Act(() =>
            {
                VisualApplet popup = Applet.Popup;
                if (popup == null)
                    throw new InvalidOperationException("No popup is open");
                GridState grid = Grid;
                grid.SelectedRows = grid.Rows.Where(row => keys.Contains(Converter.CastToString(row.Key))).ToList();
                grid.SelectedKey = grid.SelectedRows.Select(row => row.Key).FirstOrDefault();
                popup.CleanUpStateSettings();
                Applet.Popup = null;
                return Applet.PopupCallback(grid);
            });
        }

        /// <summary>Closes the applet.</summary>
        public void Close()
        {
            Applet.CleanUpStateSettings();
        }

        private GridState FindGrid(string gridId)
        {
            GridState grid = Applet.FindControl(gridId) as GridState;
            if (grid == null)
                throw new ArgumentException("No grid " + gridId + " on view");
            return grid;
        }

        private static GridState.GridRow FindRow(GridState grid, string key)
        {
            GridState.GridRow row = grid.Rows.FirstOrDefault(r => Converter.CastToString(r.Key) == key);
            if (row == null)
                throw new ArgumentException("No row " + key + " in " + grid.ID);
            return row;
        }

        private Result SetCells(GridState grid, IDictionary<string, string> values)
        {
            Result result = Result.Success;
            foreach (KeyValuePair<string, string> value in values)
                result += Applet.SetControlValue(grid.ID + "!" + value.Key, value.Value);
            return result;
        }

        private bool Shown(MenuCommand command)
        {
            return command.ViewAccessId == 0 || m_user.HasAccess(command.ViewAccessId);
        }

        internal Result RunRule(VisualApplet applet, string rule)
        {
            MethodInfo method = rule == null ? null : applet.GetType().GetMethod(rule, Type.EmptyTypes);
            if (method == null)
                throw new ArgumentException("No rule " + rule);
            return method.Invoke(applet, null) as Result ?? Result.Success;
        }

        /// <summary>One postback: the messages are the action's own, and a modal page that the
        /// action opened is loaded.</summary>
        private Result Act(Func<Result> action)
        {
            Messages.Clear();
            Errors.Clear();
            Validations.Clear();
            ViewPage modal = Applet == null ? null : Applet.ModalPage;
            try
            {
                Result result = action();
                if (Applet.ModalPage != null && Applet.ModalPage != modal)
                    LoadPage(Applet, Applet.ModalPage);
                return result;
            }
            catch (Exception exp)
            {
                Errors.Add((exp is TargetInvocationException ? exp.InnerException : exp).Message);
                return Result.Failure;
            }
        }

        /// <summary>Performs one console line; answers what the screen then shows.</summary>
        public string Do(string line)
        {
            string[] words = line.Trim().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            string verb = words.Length > 0 ? words[0] : "show";
            Func<int, string> rest = from => string.Join(" ", words.Skip(from));
            Dictionary<string, string> cells = new Dictionary<string, string>();
            foreach (Match m in Regex.Matches(line, "(\\w+)=(\"([^\"]*)\"|\\S*)"))
                cells[m.Groups[1].Value] = m.Groups[3].Success ? m.Groups[3].Value : m.Groups[2].Value;
            try
            {
                switch (verb)
                {
                    case "expand": Expand(rest(1)); break;
                    case "select": Select(rest(1)); break;
                    case "menu": Menu(words[1], rest(2)); break;
                    case "click": Click(rest(1)); break;
                    case "set": Set(words[1], Regex.Replace(line.Trim(), "^set\\s+\\S+\\s?", "")); break;
                    case "add": Add(words[1], cells); break;
                    case "edit": Edit(words[1], words[2], cells); break;
                    case "delete": Delete(words[1], words[2]); break;
                    case "save": Save(); break;
                    case "lookup": Lookup(words[1], words[2]); break;
                    case "pick": Pick(words.Skip(1).ToArray()); break;
                    case "quit": Close(); return "Closed.";
                    case "show": Act(() => Result.Success); break;
                    default: Act(() => { throw new ArgumentException("Unknown action: " + verb); }); break;
                }
            }
            catch (IndexOutOfRangeException)
            {
                Act(() => { throw new ArgumentException("Missing words in: " + line); });
            }
            return Screen();
        }

        /// <summary>What the screen shows: messages, the tree, the modal page or popup, the grid.</summary>
        public string Screen()
        {
            StringBuilder text = new StringBuilder();
            Messages.ForEach(m => text.AppendLine("Message: " + m));
            Errors.ForEach(m => text.AppendLine("Error: " + m));
            Validations.ForEach(m => text.AppendLine("Invalid " + m));
            if (Tree != null)
                WriteNode(text, Tree.Root, "");
            if (Applet.ModalPage != null)
            {
                text.AppendLine("Modal page: " + Applet.ModalTitle);
                foreach (object control in Applet.ModalPage.All())
                {
                    EditBox box = control as EditBox;
                    if (box != null)
                        text.AppendLine("  " + box.ID + " = \"" + box.Text + "\"" + (box.ReadOnly ? " (read-only)" : ""));
                    if (control is Button)
                        text.AppendLine("  [" + ((Button)control).Text + "] click " + ((Button)control).Rule);
                }
            }
            if (Applet.Popup != null)
                text.AppendLine("Popup: " + Applet.Popup.GetType().Name + " (pick KEY ...)");
            GridState grid = Grid;
            if (grid != null)
            {
                text.AppendLine("Grid " + grid.ID + ": " + string.Join(" | ", grid.Columns.Select(c => c.ID)));
                foreach (GridState.GridRow row in grid.Rows)
                    text.AppendLine((grid.AddedRows.Contains(row) ? "  + " : grid.UpdatedRows.Contains(row) ? "  * " : "    ") + string.Join(" | ", row.Cells.Select(c => Show(c.Value))));
            }
            return text.ToString();
        }

        private void WriteNode(StringBuilder text, TreeNodeWeb node, string indent)
        {
            string menu = string.Join(", ", node.Menu.Where(Shown).Select(c => c.Text));
            text.AppendLine(indent + node.ID + "  " + node.Text + (menu.Length > 0 ? "  (menu: " + menu + ")" : ""));
            foreach (TreeNodeWeb child in node.Children)
                WriteNode(text, child, indent + "  ");
        }

        private static string Show(object value)
        {
            return value is DateTime ? ((DateTime)value).ToString("yyyy-MM-dd") : Converter.CastToString(value);
        }
    }
}
