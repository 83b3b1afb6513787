/*
 * Checks the validations, refusals and rollbacks behind the manager's jobs. Each test calls Start
 * itself, so it can choose the access ids. Grid cell problems come back in Host.Validations,
 * prefixed by "grid!column:", and refusals come back in Host.Messages. Every failing save is
 * checked against the database to confirm that nothing was stored or changed.
 */
using Xunit;

namespace BldgCodeViolationManager.Tests
{
    /// <summary>The rules and error paths that the jobs rest on.</summary>
    public class RuleTests : ManagerTest
    {
        /// <summary>
        /// An empty access list makes Start fall back to its five default ids.
        /// </summary>
        private void ShowCategory(string category, params int[] access)
        {
            Start(access);
            Do("expand Root", "expand GROUP_R1", "select " + category);
        }

        [Theory]
        [InlineData("gcCode", 30)]
        [InlineData("gcStandardsGroup", 300)]
        [InlineData("gcCodeSection", 300)]
        [InlineData("gcDescription", 300)]
        [InlineData("gcBookYear", 15)]
        public void CodeViolationValuesAreLimitedInLength(string column, int limit)
        {
            ShowCategory("CCAT_R1");
            // For gcBookYear, atLimit is 15 x's and overLimit is 16, so the first save is refused
            // with "max 15" and the second is stored.
            string atLimit = new string('x', limit), overLimit = atLimit + "x";
            // For gcCode, the second add names gcCode twice, and the row key is the later value,
            // so the edit must address the row by the 30 x's rather than "A".
            string code = column == "gcCode" ? atLimit : "A";
            string message = "grCVTypes!" + column + ": Length is greater than max " + limit + " allowed.";
            Do("add grCVTypes gcCode=A " + column + "=" + overLimit, "save");
            Assert.Equal(new[] { message }, Host.Validations);
            Assert.Equal(0, Count("CodeViolation"));
            Do("add grCVTypes gcCode=A " + column + "=" + atLimit, "save");
            Assert.Empty(Host.Validations);
            // The over-long edit is refused, and the stored value keeps its length of exactly the
            // limit.
            Do("edit grCVTypes " + code + " " + column + "=" + overLimit, "save");
            Assert.Equal(new[] { message }, Host.Validations);
            // Substring(2) drops the "gc" prefix to give the table column, so gcBookYear becomes
            // BookYear.
            Assert.Equal(1, Count("CodeViolation", "Code = '" + code + "' AND length(" + column.Substring(2) + ") = " + limit));
        }

        [Fact]
        public void ExistingCodesAreRefused()
        {
            ShowCategory("CCAT_R1");
            // Creating a group whose code exists is refused with a message, and the group form
            // stays open.
            Do("click OnCreateCVGroup", "set ebCvGroupCode R1", "click OnSaveCVGroup");
            Assert.Equal(new[] { "Code Violation Group R1 already exists." }, Host.Messages);
            Assert.NotNull(Host.Applet.FindControl("ebCvGroupCode"));
            Sql("INSERT INTO CodeViolation VALUES ('R1-01', 'R1', '', '', 'Handrail', '')");
            // A duplicate code in the grid gives a cell validation, and the existing row's
            // description is left as "Handrail".
            Do("add grCVTypes gcCode=R1-01 gcDescription=Other", "save");
            Assert.Equal(new[] { "grCVTypes!gcCode: Could not add code violation R1-01 because it already exists." }, Host.Validations);
            Assert.Equal(1, Count("CodeViolation", "Description = 'Handrail'"));
        }

        [Fact]
        public void OneBadRowRollsTheAddedCodeViolationsBack()
        {
            ShowCategory("CCAT_R1");
            Sql("INSERT INTO CodeViolation VALUES ('R1-01', 'R1', '', '', '', '')");
            // R1-02 is valid, but it is saved together with the duplicate R1-01, so the failure
            // rolls it back too.
            Do("add grCVTypes gcCode=R1-02", "add grCVTypes gcCode=R1-01", "save");
            Assert.Equal(0, Count("CodeViolation", "Code = 'R1-02'"));
        }

        [Fact]
        public void ATypeNotFoundByApplicationTypeAndCodeRollsTheAddedLinksBack()
        {
            ShowCategory("ICAT_R1");
            // ELE has no FINAL, only ROUGH, so the second row fails and the valid BLD row saved
            // with it is not kept. NONE fails the same way for review types.
            Do("add grInspTypes gcApplicationType=BLD gcInspectionType=FINAL", "add grInspTypes gcApplicationType=ELE gcInspectionType=FINAL", "save");
            Assert.Equal(new[] { "Unable to load Inspection type FINAL with application type ELE." }, Host.Messages);
            Do("select PCAT_R1", "add grReviewTypes gcApplicationType=BLD gcReviewType=PLAN", "add grReviewTypes gcApplicationType=BLD gcReviewType=NONE", "save");
            Assert.Equal(new[] { "Unable to load Review type NONE with application type BLD." }, Host.Messages);
            Assert.Equal(0, Count("InspectionTypeCodeViolationGroup") + Count("ReviewTypeCodeViolationGroup"));
        }

        [Theory]
        [InlineData("CodeViolation VALUES ('R1-01', 'R1', '', '', '', '')")]
        [InlineData("InspectionTypeCodeViolationGroup VALUES (1, 'R1', 10, NULL, NULL)")]
        [InlineData("ReviewTypeCodeViolationGroup VALUES (1, 'R1', 20, NULL, NULL)")]
        public void AGroupWithCodeViolationsOrLinksIsNotDeleted(string row)
        {
            Start();
            // A violation, an inspection link or a review link under R1 is enough to block the
            // group's deletion.
            Sql("INSERT INTO " + row);
            Do("expand Root", "menu GROUP_R1 Delete Code Violation Group");
            // Assert.Single requires exactly one message, and the text is matched only on its
            // start.
            Assert.StartsWith("You cannot delete a Code Violation Group", Assert.Single(Host.Messages));
            Assert.Equal(1, Count("CodeViolationGroup"));
        }

        [Theory]
        [InlineData("InspectionCodeViolation")]
        [InlineData("ReviewProblem")]
        public void ACodeViolationInUseIsNotDeleted(string citingTable)
        {
            ShowCategory("CCAT_R1");
            Sql("INSERT INTO CodeViolation VALUES ('R1-01', 'R1', '', '', '', '')");
            Sql("INSERT INTO " + citingTable + " VALUES (1, 'R1-01')");
            // The grid was shown before the rows were inserted, so selecting the category again
            // reloads it with R1-01 before the delete.
            Do("select CCAT_R1", "delete grCVTypes R1-01");
            Assert.Equal(new[] { "Could not delete Code Violation R1-01. Code Violation is in use by other records." }, Host.Messages);
            // After the refusal, the row stays in the grid as well as in the table.
            Assert.Equal(new[] { "R1-01||||" }, GridRows());
            Assert.Equal(1, Count("CodeViolation"));
        }

        [Fact]
        public void AccessIdsHideCategoriesAndMenuEntries()
        {
            // With 2201 alone, the tree shows no menu entries and only the inspection category of
            // the group.
            Start(2201);
            Do("expand Root", "expand GROUP_R1");
            Assert.DoesNotContain("(menu:", Do("show"));
            Assert.Equal("ICAT_R1", Assert.Single(Host.Tree.Root.Children[0].Children).ID);
        }

        [Fact]
        public void ATypeAlreadyLinkedIsNotAddedAgain()
        {
            ShowCategory("ICAT_R1");
            // The review link is inserted before PCAT_R1 is selected, so that grid loads it when
            // the test reaches it.
            Sql("INSERT INTO InspectionTypeCodeViolationGroup VALUES (1, 'R1', 10, NULL, NULL)");
            Sql("INSERT INTO ReviewTypeCodeViolationGroup VALUES (1, 'R1', 20, NULL, NULL)");
            Do("add grInspTypes gcApplicationType=BLD gcInspectionType=FRAME", "save");
            Assert.Equal(new[] { "Unable to add Inspection Type. The Inspection Type FRAME already exists in this Code Violation Group." }, Host.Messages);
            Do("select PCAT_R1", "add grReviewTypes gcApplicationType=BLD gcReviewType=PLAN", "save");
            Assert.Equal(new[] { "Unable to add Review Type. The Review Type PLAN already exists in this Code Violation Group." }, Host.Messages);
            Assert.Equal(2, Count("InspectionTypeCodeViolationGroup") + Count("ReviewTypeCodeViolationGroup"));
        }

        [Fact]
        public void ALinkIsNotChangedToATypeLinkedUnderAnotherKeyIncludingKey1()
        {
            ShowCategory("ICAT_R1");
            Sql("INSERT INTO InspectionTypeCodeViolationGroup VALUES (1, 'R1', 10, NULL, NULL), (2, 'R1', 11, NULL, NULL)");
            Sql("INSERT INTO ReviewTypeCodeViolationGroup VALUES (1, 'R1', 20, NULL, NULL), (2, 'R1', 21, NULL, NULL)");
            // Link 2 is repointed to FRAME, which link 1 already holds. The inspection grid
            // refuses this with a message, while the review grid below refuses the same case with
            // a cell validation.
            Do("select ICAT_R1", "edit grInspTypes 2", "lookup grInspTypes gcInspectionType", "pick 10", "save");
            Assert.Equal(new[] { "Unable to change Inspection Type. The Inspection Type FRAME already exists in this Code Violation Group." }, Host.Messages);
            Do("select PCAT_R1", "edit grReviewTypes 2", "lookup grReviewTypes gcReviewType", "pick 20", "save");
            Assert.Equal(new[] { "grReviewTypes!gcReviewType: Invalid Review Type" }, Host.Validations);
            // Each count is 1 when link 2 kept its original type, so 2 means neither change was
            // stored.
            Assert.Equal(2, Count("InspectionTypeCodeViolationGroup", "InspectionTypeKey = 11 AND InspectionTypeCodeViolationGroupKey = 2")
                + Count("ReviewTypeCodeViolationGroup", "ReviewTypeKey = 21 AND ReviewTypeCodeViolationGroupKey = 2"));
        }
    }
}
