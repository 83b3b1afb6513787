/*
 * Holds the list base class shared by the collections, and reads and writes code violation groups.
 * BuildingCollection keeps its items as plain objects, so readers enumerate them untyped and cast
 * each one to the item class that the collection's Load put in. CodeViolationGroup is one row
 * keyed by its code, and CodeViolationGroupCollection lists every group.
 */
using System.Collections;
using System.Collections.Generic;
using Welririx.Core;
using Welririx.Core.Business;
using Welririx.Core.Data;

namespace Welririx.CDR.Building
{
    //<summary>
    //The items of a collection that the grids and the tree read
    //</summary>
    public abstract class BuildingCollection : BusinessObject, IEnumerable
    {
        /// <summary>
        /// Filled only by the subclasses' Load methods, each of which clears it first.
        /// </summary>
        protected readonly List<object> m_items = new List<object>();

        public IEnumerator GetEnumerator()
        {
            return m_items.GetEnumerator();
        }

        //<summary>NoDataFound when the load found nothing</summary>
        protected Result Found()
        {
            // Called at the end of a Load: an empty list gives NoDataFound even though the query
            // itself succeeded.
            return m_items.Count > 0 ? Result.Success : Result.NoDataFound;
        }
    }

    //<summary>
    //A code violation group, the parent of the tree's group nodes, loaded by its code
    //</summary>
    public class CodeViolationGroup : BusinessObject, ICodeViolationGroup
    {
        public CodeViolationGroup()
        {
            Clear();
        }

        public string Code { get; set; }
        public string Description { get; set; }

        public void Clear()
        {
            Code = "";
            Description = "";
        }

        /// <summary>
        /// Fills only Description from the row for Code; when there is no row it returns
        /// NoDataFound and Description keeps its value.
        /// </summary>
        public Result Load()
        {
            List<object[]> rows = Database.Query("SELECT Description FROM CodeViolationGroup WHERE Code = ?", Code);
            if (rows.Count == 0)
                return Result.NoDataFound;
            Description = (string)rows[0][0] ?? "";
            return Result.Success;
        }

        public Result Add()
        {
            Database.Execute("INSERT INTO CodeViolationGroup (Code, Description) VALUES (?, ?)", Code, Description ?? "");
            return Result.Success;
        }

        /// <summary>
        /// Code is the WHERE key, so only the description can change here.
        /// </summary>
        public override Result Update()
        {
            Database.Execute("UPDATE CodeViolationGroup SET Description = ? WHERE Code = ?", Description ?? "", Code);
            return Result.Success;
        }

        public Result Delete()
        {
            Database.Execute("DELETE FROM CodeViolationGroup WHERE Code = ?", Code);
            return Result.Success;
        }
    }

    //<summary>
    //Every code violation group, by code
    //</summary>
    public class CodeViolationGroupCollection : BuildingCollection, ICodeViolationGroupCollection
    {
        public Result Load()
        {
            m_items.Clear();
            foreach (object[] row in Database.Query("SELECT Code, Description FROM CodeViolationGroup ORDER BY Code"))
            {
                // The constructor's Clear runs before the initializer sets Code and Description; a
                // null description becomes an empty string.
                m_items.Add(new CodeViolationGroup { Code = (string)row[0], Description = (string)row[1] ?? "" });
            }
            return Found();
        }
    }
}
