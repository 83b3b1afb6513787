/*
 * Reads application types, and the inspection and review types that belong to them, from the
 * database, either one at a time or as a list per application type. InspectionType and ReviewType
 * share all their logic in BuildingType. That class is given its table name and derives its key
 * column from it, so one set of query, fill and load code serves both tables. The lists work the
 * same way through BuildingTypeCollection, whose subclasses only choose which item class NewType
 * makes for each row. The key field m_key is internal so that the code violation group link
 * classes can set it and then call Load.
 */
using System;
using System.Collections.Generic;
using Welririx.Core;
using Welririx.Core.Business;
using Welririx.Core.Data;

namespace Welririx.CDR.Building
{
    //<summary>
    //An application type, loaded by its code
    //</summary>
    public class ApplicationType : BusinessObject, IApplicationType
    {
        /// <summary>
        /// Reachable only through an IApplicationType reference, because the property below is
        /// implemented explicitly; BuildingType.Fill writes it that way.
        /// </summary>
        private string m_applicationType = "";

        //The class cannot hold a member of its own name, so the code is the interface's
        string IApplicationType.ApplicationType
        {
            get { return m_applicationType; }
            set { m_applicationType = value; }
        }

        public int ApplicationTypeKey { get; set; }

        /// <summary>
        /// Looks up the key for the code in m_applicationType and uses only the first matching row;
        /// when no row matches it returns NoDataFound and ApplicationTypeKey keeps its old value.
        /// </summary>
        public Result Load()
        {
            List<object[]> rows = Database.Query("SELECT ApplicationTypeKey FROM ApplicationType WHERE ApplicationType = ?", m_applicationType);
            if (rows.Count == 0)
                return Result.NoDataFound;
            // Convert.ToInt32 accepts whatever numeric type the query returns, whereas an unboxing
            // cast to int would throw for a boxed long.
            ApplicationTypeKey = Convert.ToInt32(rows[0][0]);
            return Result.Success;
        }
    }

    //<summary>
    //An inspection or review type of an application type: loaded by its key when it is not 0,
    //else by its application type key and code
    //</summary>
    public abstract class BuildingType : BusinessObject
    {
        /// <summary>
        /// Table of the subclass, InspectionType or ReviewType; the key column name is this plus
        /// Key, for example InspectionTypeKey.
        /// </summary>
        private readonly string m_table;
        /// <summary>
        /// Shared by InspectionTypeKey and ReviewTypeKey; 0 means not loaded and makes Load search
        /// by code instead.
        /// </summary>
        internal int m_key;

        protected BuildingType(string table)
        {
            m_table = table;
            Clear();
        }

        public string Code { get; set; }
        public IApplicationType ApplicationType { get; set; }

        /// <summary>
        /// Resets to the unloaded state and replaces ApplicationType with a new object, so an
        /// ApplicationType a caller set earlier is no longer held here.
        /// </summary>
        public void Clear()
        {
            m_key = 0;
            Code = "";
            ApplicationType = new ApplicationType();
        }

        /// <summary>
        /// Every type read goes through here, so the column order always matches Fill: key, code,
        /// application type key, application type code. The inner join leaves out types whose
        /// application type row is missing, rows come sorted by code, and where must use the alias
        /// t for the type table.
        /// </summary>
        internal static List<object[]> Query(string table, string where, params object[] values)
        {
            return Database.Query("SELECT t." + table + "Key, t.Code, a.ApplicationTypeKey, a.ApplicationType FROM " + table
                + " t JOIN ApplicationType a ON a.ApplicationTypeKey = t.ApplicationTypeKey WHERE " + where + " ORDER BY t.Code", values);
        }

        /// <summary>
        /// Copies one row from Query into this object; ApplicationType is written through its
        /// interface, which is how its explicitly implemented code gets set.
        /// </summary>
        internal void Fill(object[] row)
        {
            m_key = Convert.ToInt32(row[0]);
            Code = (string)row[1];
            ApplicationType.ApplicationTypeKey = Convert.ToInt32(row[2]);
            ApplicationType.ApplicationType = (string)row[3];
        }

        public Result Load()
        {
            // Example: with key 0, application type key 3 and Code FRM, the second query runs; the
            // row it finds also sets m_key, so later loads go by key.
            List<object[]> rows = m_key != 0
                ? Query(m_table, "t." + m_table + "Key = ?", m_key)
                : Query(m_table, "t.ApplicationTypeKey = ? AND t.Code = ?", ApplicationType.ApplicationTypeKey, Code);
            // When no row is found nothing changes, m_key included.
            if (rows.Count == 0)
                return Result.NoDataFound;
            Fill(rows[0]);
            return Result.Success;
        }

        //<summary>NoDataFound unless a type is loaded</summary>
        protected Result Validate()
        {
            // Only the key is checked, so a key set by hand without calling Load also passes.
            return m_key != 0 ? Result.Success : Result.NoDataFound;
        }
    }

    public class InspectionType : BuildingType, IInspectionType
    {
        public InspectionType() : base("InspectionType") { }

        /// <summary>
        /// Another name for m_key; setting it makes the next Load read that row by key.
        /// </summary>
        public int InspectionTypeKey
        {
            get { return m_key; }
            set { m_key = value; }
        }

        public Result ValidateInspectionType()
        {
            return Validate();
        }
    }

    public class ReviewType : BuildingType, IReviewType
    {
        public ReviewType() : base("ReviewType") { }

        public int ReviewTypeKey
        {
            get { return m_key; }
            set { m_key = value; }
        }

        public Result ValidateReviewType()
        {
            return Validate();
        }
    }

    //<summary>
    //The types of one application type, for the type popups
    //</summary>
    public abstract class BuildingTypeCollection : BuildingCollection, IBuildingTypeCollection
    {
        /// <summary>
        /// Table whose types are listed; Query also builds the key column name from it.
        /// </summary>
        private readonly string m_table;

        protected BuildingTypeCollection(string table)
        {
            m_table = table;
        }

        /// <summary>
        /// Filter for Load; the type popup applets set it from the key their caller passes in.
        /// </summary>
        public int ApplicationTypeKey { get; set; }

        /// <summary>
        /// Lets Load build items of the subclass's own kind, so readers can cast each item to
        /// IInspectionType or IReviewType.
        /// </summary>
        protected abstract BuildingType NewType();

        public Result Load()
        {
            // Cleared first so that a repeated Load replaces the list instead of appending to it.
            m_items.Clear();
            foreach (object[] row in BuildingType.Query(m_table, "t.ApplicationTypeKey = ?", ApplicationTypeKey))
            {
                BuildingType type = NewType();
                type.Fill(row);
                m_items.Add(type);
            }
            // NoDataFound when no type has this application type key, in which case the list is
            // empty.
            return Found();
        }
    }

    public class InspectionTypeCollection : BuildingTypeCollection
    {
        /// <summary>
        /// The popup applets create this class by the name Welririx.CDR.Building plus
        /// InspectionTypeCollection, so renaming it stops them from creating it.
        /// </summary>
        public InspectionTypeCollection() : base("InspectionType") { }

        protected override BuildingType NewType()
        {
            return new InspectionType();
        }
    }

    public class ReviewTypeCollection : BuildingTypeCollection
    {
        public ReviewTypeCollection() : base("ReviewType") { }

        protected override BuildingType NewType()
        {
            return new ReviewType();
        }
    }
}
