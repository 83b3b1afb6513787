using System;
using System.IO;
using System.Linq;
using Welririx.CDR.Building;
using Welririx.Core.Data;
using Welririx.UI.Web;
using Xunit;

// The applet and its components share one database connection.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace BldgCodeViolationManager.Tests
{
    /// <summary>Opens the manager in the host on a new database file, as a user with every access id.</summary>
    public abstract class ManagerTest : IDisposable
    {
        protected readonly string m_file = Path.GetTempFileName();
        protected AppletHost Host;

        protected void Start(params int[] access)
        {
            Host = new AppletHost(m_file, access.Length > 0 ? access : new[] { 2193, 2194, 2201, 2206, 2207 });
            Host.Open(typeof(StateApplet).FullName);
            Sql("INSERT INTO ApplicationType VALUES (1, 'BLD'), (2, 'ELE')");
            Sql("INSERT INTO InspectionType VALUES (10, 1, 'FRAME'), (11, 1, 'FINAL'), (12, 2, 'ROUGH')");
            Sql("INSERT INTO ReviewType VALUES (20, 1, 'PLAN'), (21, 1, 'FIRE'), (22, 2, 'LOAD')");
            Sql("INSERT INTO CodeViolationGroup VALUES ('R1', 'Residential')");
        }

        /// <summary>Performs console lines; answers the screen after the last.</summary>
        protected string Do(params string[] lines)
        {
            string screen = null;
            foreach (string line in lines)
                screen = Host.Do(line);
            return screen;
        }

        protected static void Sql(string sql)
        {
            Database.Execute(sql);
        }

        protected static long Count(string table, string where = "1 = 1")
        {
            return (long)Database.Query("SELECT COUNT(*) FROM " + table + " WHERE " + where)[0][0];
        }

        protected string[] GridRows()
        {
            return Host.Grid.Rows.Select(row => string.Join("|", row.Cells.Select(cell => cell.Value is DateTime ? ((DateTime)cell.Value).ToString("yyyy-MM-dd") : cell.Value))).ToArray();
        }

        public void Dispose()
        {
            File.Delete(m_file);
        }
    }

    /// <summary>The manager, with its state readable by the tests.</summary>
    public class StateApplet : BldgCodeViolationManagerApplet
    {
        public object State(string name)
        {
            return GetStateValue(name);
        }
    }
}
