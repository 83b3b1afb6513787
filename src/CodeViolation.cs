/*
 * Reads and writes code violations, each stored as one row keyed by its code, and lists them for
 * one group or for all groups. CodeViolation.Fill turns a row of the shared m_select query into an
 * object. CodeViolationCollection uses the same query and the same Fill, so both keep one column
 * order. CodeViolationCitations answers only whether another table cites a given code, through a
 * query that stops at the first match; its two subclasses differ only in that table's name.
 */
using System.Collections.Generic;
using Welririx.Core;
using Welririx.Core.Business;
using Welririx.Core.Data;

namespace Welririx.CDR.Building
{
    //<summary>
    //A code violation of a group, loaded by its code
    //</summary>
    public class CodeViolation : BusinessObject, ICodeViolation
    {
        /// <summary>
        /// Fill reads the columns by index in this order, so adding or moving a column means
        /// changing Fill as well.
        /// </summary>
        internal const string m_select = "SELECT Code, CodeViolationGroup, StandardsGroup, CodeSection, Description, BookYear FROM CodeViolation";

        public CodeViolation()
        {
            Clear();
        }

        public string Code { get; set; }
        public ICodeViolationGroup CodeViolationGroup { get; set; }
        public string StandardsGroup { get; set; }
        public string CodeSection { get; set; }
        public string Description { get; set; }
        public string BookYear { get; set; }

        /// <summary>
        /// Gives the group a new CodeViolationGroup so that Fill, Add and Update can reach its Code
        /// without a null check.
        /// </summary>
        public void Clear()
        {
            Code = "";
            CodeViolationGroup = new CodeViolationGroup();
            StandardsGroup = "";
            CodeSection = "";
            Description = "";
            BookYear = "";
        }

        internal void Fill(object[] row)
        {
            // Code and the group code are taken as they are; the four other columns turn a null
            // into an empty string.
            Code = (string)row[0];
            // Only the group's code is set; its description stays empty until the group itself is
            // loaded.
            CodeViolationGroup.Code = (string)row[1];
            StandardsGroup = (string)row[2] ?? "";
            CodeSection = (string)row[3] ?? "";
            Description = (string)row[4] ?? "";
            BookYear = (string)row[5] ?? "";
        }

        /// <summary>
        /// Reads the violation whose code is in Code, using the first row; when there is none it
        /// returns NoDataFound and leaves the fields unchanged.
        /// </summary>
        public Result Load()
        {
            List<object[]> rows = Database.Query(m_select + " WHERE Code = ?", Code);
            if (rows.Count == 0)
                return Result.NoDataFound;
            Fill(rows[0]);
            return Result.Success;
        }

        /// <summary>
        /// Writes null text fields as empty strings, the same form Fill gives them on reading;
        /// returns Success whenever Execute returns, without checking how many rows changed.
        /// </summary>
        public Result Add()
        {
            Database.Execute("INSERT INTO CodeViolation (Code, CodeViolationGroup, StandardsGroup, CodeSection, Description, BookYear) VALUES (?, ?, ?, ?, ?, ?)",
                Code, CodeViolationGroup.Code, StandardsGroup ?? "", CodeSection ?? "", Description ?? "", BookYear ?? "");
            return Result.Success;
        }

        /// <summary>
        /// Code is the WHERE key, so this cannot change a violation's code; changing it takes
        /// Delete followed by Add.
        /// </summary>
        public override Result Update()
        {
            Database.Execute("UPDATE CodeViolation SET CodeViolationGroup = ?, StandardsGroup = ?, CodeSection = ?, Description = ?, BookYear = ? WHERE Code = ?",
                CodeViolationGroup.Code, StandardsGroup ?? "", CodeSection ?? "", Description ?? "", BookYear ?? "", Code);
            return Result.Success;
        }

        /// <summary>
        /// Removes by code only; the citation classes below report whether any table still cites
        /// that code.
        /// </summary>
        public Result Delete()
        {
            Database.Execute("DELETE FROM CodeViolation WHERE Code = ?", Code);
            return Result.Success;
        }
    }

    //<summary>
    //The code violations of one group, or all of them when no group is set
    //</summary>
    public class CodeViolationCollection : BuildingCollection, ICodeViolationCollection
    {
        /// <summary>
        /// Group code to filter by; null or empty loads every violation, which is how the code
        /// violation popup uses it.
        /// </summary>
        public string CodeViolationGroup { get; set; }

        public void Clear()
        {
            // Set back to null, so the next Load lists every violation.
            CodeViolationGroup = null;
            m_items.Clear();
        }

        public Result Load()
        {
            m_items.Clear();
            // Example: with CodeViolationGroup set to ELEC, only rows of that group come back,
            // sorted by code; with it empty, the WHERE clause is left out.
            List<object[]> rows = string.IsNullOrEmpty(CodeViolationGroup)
                ? Database.Query(CodeViolation.m_select + " ORDER BY Code")
                : Database.Query(CodeViolation.m_select + " WHERE CodeViolationGroup = ? ORDER BY Code", CodeViolationGroup);
            foreach (object[] row in rows)
            {
                CodeViolation violation = new CodeViolation();
                violation.Fill(row);
                m_items.Add(violation);
            }
            return Found();
        }
    }

    //<summary>
    //Records of another part of the system that cite a code violation
    //</summary>
    public abstract class CodeViolationCitations : BusinessObject
    {
        /// <summary>
        /// Name of the table that may cite a code, given by the subclass.
        /// </summary>
        private readonly string m_table;

        protected CodeViolationCitations(string table)
        {
            m_table = table;
        }

        public string CodeViolation { get; set; }

        /// <summary>
        /// Success when at least one row of the table cites the code and NoDataFound when none
        /// does; LIMIT 1 ends the search at the first match, and no row data is kept.
        /// </summary>
        public Result Load()
        {
            return Database.Query("SELECT 1 FROM " + m_table + " WHERE CodeViolation = ? LIMIT 1", CodeViolation).Count > 0 ? Result.Success : Result.NoDataFound;
        }
    }

    public class InspectionCodeViolationCollection : CodeViolationCitations, IInspectionCodeViolationCollection
    {
        public InspectionCodeViolationCollection() : base("InspectionCodeViolation") { }
    }

    public class ReviewProblemCollection : CodeViolationCitations, IReviewProblemCollection
    {
        public ReviewProblemCollection() : base("ReviewProblem") { }
    }
}
