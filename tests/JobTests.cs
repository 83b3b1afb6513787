/*
 * Drives the code violation manager through console lines and checks the tree, the grid and the
 * database after each job. The constructor calls Start, which opens the host on a fresh temporary
 * database. That database is seeded with application types BLD and ELE, three inspection types,
 * three review types and group R1. Tree nodes must be expanded before their children can be
 * selected, and a lookup must come before a pick. Grid edits reach the database only on "save",
 * while grid deletes take effect at once.
 */
using System.Linq;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;
using Xunit;

namespace BldgCodeViolationManager.Tests
{
    /// <summary>One test for each job of the manager, run as the console host runs it.</summary>
    public class JobTests : ManagerTest
    {
        /// <summary>
        /// xUnit builds a new instance for every test, so each test gets its own database file and
        /// host, opened with the default five access ids.
        /// </summary>
        public JobTests()
        {
            Start();
        }

        [Fact]
        public void OpensTheTreePageWithItsRoot()
        {
            // This replaces the host opened by the constructor, and passing the array directly
            // skips Start's defaults, so this host has no access ids at all. The test then checks
            // that the tree page still opens without errors.
            Host = new AppletHost(m_file, new int[0]);
            Host.Open("Welririx.CDR.Building.BldgCodeViolationManagerApplet");
            Assert.Equal("trCodeViolationTree", Host.Tree.ID);
            Assert.Equal("Root", Host.Tree.Root.ID);
            Assert.Empty(Host.Errors);
        }

        [Fact]
        public void ExpandingTheRootListsEveryGroupWithItsMenu()
        {
            // A group with an empty description shows as its bare code, while R1 shows as "code -
            // description". The assertion expects C2 ahead of R1.
            Sql("INSERT INTO CodeViolationGroup VALUES ('C2', '')");
            Do("expand Root");
            Assert.Equal(new[] { "C2", "R1 - Residential" }, Host.Tree.Root.Children.Select(n => n.Text));
            Assert.Equal(new[] { "OnUpdateCVGroup", "OnDeleteCVGroup" }, Host.Tree.Root.Children[1].Menu.Select(c => c.Rule));
        }

        [Fact]
        public void ExpandingAGroupListsItsCategories()
        {
            Do("expand Root", "expand GROUP_R1");
            // Group nodes take the ID "GROUP_" plus the group code, and the three category nodes
            // prefix the same code with CCAT, ICAT and PCAT.
            Assert.Equal(new[] { "CCAT_R1", "ICAT_R1", "PCAT_R1" }, Host.Tree.Root.Children[0].Children.Select(n => n.ID));
        }

        [Fact]
        public void SelectingANodeShowsItsGrid()
        {
            // The values go in the order code, group, standards group, code section, description
            // and book year, which is the order the grid cells read back in.
            Sql("INSERT INTO CodeViolation VALUES ('R1-01', 'R1', 'IRC', 'R311', 'Handrail', '2021')");
            Do("expand Root", "expand GROUP_R1", "select CCAT_R1");
            Assert.Equal(new[] { "R1-01|IRC|R311|Handrail|2021" }, GridRows());
            Do("select ICAT_R1");
            Assert.Equal("grInspTypes", Host.Grid.ID);
            Do("select PCAT_R1");
            Assert.Equal("grReviewTypes", Host.Grid.ID);
            // Selecting the group node itself leaves no grid shown.
            Do("select GROUP_R1");
            Assert.Null(Host.Grid);
        }

        [Fact]
        public void AddsAGroup()
        {
            Do("click OnCreateCVGroup", "set ebCvGroupCode C2", "set ebCvGroupDescription Commercial", "click OnSaveCVGroup");
            Assert.Equal(1, Count("CodeViolationGroup", "Code = 'C2' AND Description = 'Commercial'"));
            // The "show" line returns the screen text, where the new node appears as its ID
            // followed by its display text.
            Assert.Contains("GROUP_C2  C2 - Commercial", Do("show"));
        }

        [Fact]
        public void OpensAGroupWithItsCodeReadOnlyAndSavesIt()
        {
            // A menu line names the node by ID and the entry by its caption.
            Do("expand Root", "menu GROUP_R1 Open Code Violation Group");
            EditBox code = (EditBox)Host.Applet.FindControl("ebCvGroupCode");
            Assert.True(code.ReadOnly);
            Assert.Equal("R1", code.Text);
            Do("set ebCvGroupDescription Dwellings", "click OnSaveCVGroup");
            Assert.Equal(1, Count("CodeViolationGroup", "Code = 'R1' AND Description = 'Dwellings'"));
            // After saving, the tree node's text is rebuilt from the new description.
            Assert.Equal("R1 - Dwellings", Host.Tree.Root.Children[0].Text);
        }

        [Fact]
        public void DeletesAGroupAndClosesItsGrid()
        {
            // The group's violations grid is open when the group is deleted, and deleting the
            // group closes it along with the node.
            Do("expand Root", "expand GROUP_R1", "select CCAT_R1", "menu GROUP_R1 Delete Code Violation Group");
            Assert.Equal(0, Count("CodeViolationGroup"));
            Assert.Empty(Host.Tree.Root.Children);
            Assert.Null(Host.Grid);
        }

        [Fact]
        public void AddsCodeViolationsInTheGrid()
        {
            // Quotes keep a value with spaces as one cell value. The columns left unset show as
            // empty cells in the grid row.
            Do("expand Root", "expand GROUP_R1", "select CCAT_R1", "add grCVTypes gcCode=R1-01 gcDescription=\"Handrail missing\"", "save");
            Assert.Equal(1, Count("CodeViolation", "Code = 'R1-01' AND CodeViolationGroup = 'R1' AND Description = 'Handrail missing'"));
            Assert.Equal(new[] { "R1-01|||Handrail missing|" }, GridRows());
        }

        [Fact]
        public void ChangesCodeViolationsInTheGrid()
        {
            Sql("INSERT INTO CodeViolation VALUES ('R1-01', 'R1', 'IRC', 'R311', 'Handrail', '2021')");
            // Rows are addressed by their first cell, here the code, and only the named column
            // changes, so the description stays "Handrail".
            Do("expand Root", "expand GROUP_R1", "select CCAT_R1", "edit grCVTypes R1-01 gcBookYear=2024", "save");
            Assert.Equal(1, Count("CodeViolation", "Code = 'R1-01' AND BookYear = '2024' AND Description = 'Handrail'"));
        }

        [Fact]
        public void DeletesACodeViolation()
        {
            Sql("INSERT INTO CodeViolation VALUES ('R1-01', 'R1', '', '', '', '')");
            // No "save" follows, because a grid delete removes the row from the database
            // immediately.
            Do("expand Root", "expand GROUP_R1", "select CCAT_R1", "delete grCVTypes R1-01");
            Assert.Equal(0, Count("CodeViolation"));
            Assert.Empty(GridRows());
        }

        [Fact]
        public void CodeViolationPopupListsAllAndFillsThePickedCode()
        {
            Sql("INSERT INTO CodeViolationGroup VALUES ('C2', '')");
            Sql("INSERT INTO CodeViolation VALUES ('R1-01', 'R1', '', '', '', ''), ('C2-01', 'C2', '', '', '', '')");
            // Inside the popup, Host.Grid is the popup's list. It spans codes of every group, not
            // only R1, and each row is code then description.
            Do("expand Root", "expand GROUP_R1", "select CCAT_R1", "add grCVTypes", "lookup grCVTypes gcCode");
            Assert.Equal(new[] { "C2-01|", "R1-01|" }, GridRows());
            // A pick names a popup row by its first cell and copies it into the cell the lookup
            // was opened from, read back through "grid!column".
            Do("pick C2-01");
            Assert.Equal("C2-01", Host.Applet.GetControlValue("grCVTypes!gcCode"));
        }

        private void ShowTypes(string category)
        {
            Do("expand Root", "expand GROUP_R1", "select " + category);
        }

        [Fact]
        public void InspectionTypePopupListsTheRowsApplicationTypeAndFillsThePick()
        {
            ShowTypes("ICAT_R1");
            // Only types of the row's application type are listed. For BLD that is keys 11 and 10,
            // and ELE's key 12 is left out.
            Do("add grInspTypes gcApplicationType=BLD", "lookup grInspTypes gcInspectionType");
            Assert.Equal(new[] { "11|FINAL", "10|FRAME" }, GridRows());
            // The pick is by key, but the cell receives the type's code. The saved link still
            // stores the key, 10.
            Do("pick 10");
            Assert.Equal("FRAME", Host.Applet.GetControlValue("grInspTypes!gcInspectionType"));
            Do("save");
            Assert.Equal(1, Count("InspectionTypeCodeViolationGroup", "CodeViolationGroup = 'R1' AND InspectionTypeKey = 10"));
        }

        [Fact]
        public void LinksAnInspectionTypeByApplicationTypeAndCode()
        {
            ShowTypes("ICAT_R1");
            // Typing the code without the popup works too: save resolves FINAL under BLD to key
            // 11. The LIKE allows the stored date to carry a time part.
            Do("add grInspTypes gcApplicationType=BLD gcInspectionType=FINAL gcEffDate=2026-01-01", "save");
            Assert.Equal(1, Count("InspectionTypeCodeViolationGroup", "InspectionTypeKey = 11 AND EffectiveDate LIKE '2026-01-01%'"));
            // The first cell is the new link's key, and GridRows prints dates as yyyy-MM-dd.
            Assert.Equal(new[] { "1|BLD|FINAL|2026-01-01|" }, GridRows());
        }

        [Fact]
        public void ChangesAnInspectionTypeLink()
        {
            // The columns are link key, group, type key, effective date and expiration date.
            Sql("INSERT INTO InspectionTypeCodeViolationGroup VALUES (1, 'R1', 10, NULL, NULL)");
            ShowTypes("ICAT_R1");
            Do("edit grInspTypes 1 gcExpDate=2027-12-31", "lookup grInspTypes gcInspectionType", "pick 11", "save");
            Assert.Equal(1, Count("InspectionTypeCodeViolationGroup", "InspectionTypeKey = 11 AND ExpirationDate LIKE '2027-12-31%'"));
        }

        [Fact]
        public void RemovesAnInspectionTypeLink()
        {
            Sql("INSERT INTO InspectionTypeCodeViolationGroup VALUES (1, 'R1', 10, NULL, NULL)");
            ShowTypes("ICAT_R1");
            Do("delete grInspTypes 1");
            Assert.Equal(0, Count("InspectionTypeCodeViolationGroup"));
        }

        [Fact]
        public void ReviewTypePopupListsTheRowsApplicationTypeAndFillsThePick()
        {
            ShowTypes("PCAT_R1");
            Do("add grReviewTypes gcApplicationType=BLD", "lookup grReviewTypes gcReviewType");
            // FIRE and PLAN belong to BLD, and LOAD, key 22, belongs to ELE and is left out.
            Assert.Equal(new[] { "21|FIRE", "20|PLAN" }, GridRows());
            Do("pick 21", "save");
            Assert.Equal(1, Count("ReviewTypeCodeViolationGroup", "CodeViolationGroup = 'R1' AND ReviewTypeKey = 21"));
        }

        [Fact]
        public void LinksAReviewTypeByApplicationTypeAndCode()
        {
            ShowTypes("PCAT_R1");
            Do("add grReviewTypes gcApplicationType=BLD gcReviewType=PLAN", "save");
            Assert.Equal(new[] { "1|BLD|PLAN||" }, GridRows());
            Assert.Equal(1, Count("ReviewTypeCodeViolationGroup", "ReviewTypeKey = 20"));
        }

        [Fact]
        public void ChangesAReviewTypeLink()
        {
            Sql("INSERT INTO ReviewTypeCodeViolationGroup VALUES (1, 'R1', 20, NULL, NULL)");
            ShowTypes("PCAT_R1");
            Do("edit grReviewTypes 1 gcEffDate=2026-05-05", "lookup grReviewTypes gcReviewType", "pick 21", "save");
            Assert.Equal(1, Count("ReviewTypeCodeViolationGroup", "ReviewTypeKey = 21 AND EffectiveDate LIKE '2026-05-05%'"));
            // After the pick, the row shows the picked type's code, and the edited effective date
            // is kept alongside it.
            Assert.Equal(new[] { "1|BLD|FIRE|2026-05-05|" }, GridRows());
        }

        [Fact]
        public void RemovesAReviewTypeLink()
        {
            Sql("INSERT INTO ReviewTypeCodeViolationGroup VALUES (1, 'R1', 20, NULL, NULL)");
            ShowTypes("PCAT_R1");
            Do("delete grReviewTypes 1");
            Assert.Equal(0, Count("ReviewTypeCodeViolationGroup"));
        }

        [Fact]
        public void ClosingDropsTheState()
        {
            ShowTypes("CCAT_R1");
            StateApplet applet = (StateApplet)Host.Applet;
            // GroupInGrid holds the code of the group whose category grid is shown. Quitting
            // clears it together with CurrentPage.
            Assert.Equal("R1", applet.State("GroupInGrid"));
            Do("quit");
            Assert.Null(applet.State("GroupInGrid"));
            Assert.Null(applet.State("CurrentPage"));
        }
    }
}
