/*
 * Reads and writes the links between an inspection or review type and a code violation group, with
 * optional effective and expiration dates. TypeCodeViolationGroupLink builds every table and
 * column name from the type table its subclass passes in, and gets a fresh type object of the
 * right kind from NewType. Loading a link also loads its group and its type, through their own
 * Load methods and the internal m_key of BuildingType. The collection first lists the link keys of
 * one group and then loads each link by its key, so a collection Load runs several queries for
 * every link.
 */
using System;
using System.Collections.Generic;
using Welririx.Core;
using Welririx.Core.Business;
using Welririx.Core.Data;

namespace Welririx.CDR.Building
{
    //<summary>
    //A link of an inspection or review type to a code violation group, with its key numbered
    //from 1 by the database, and its effective and expiration dates
    //</summary>
    public abstract class TypeCodeViolationGroupLink : BusinessObject
    {
        /// <summary>
        /// Example: typeTable InspectionType gives the table InspectionTypeCodeViolationGroup,
        /// whose own key column is InspectionTypeCodeViolationGroupKey, and the type key column
        /// InspectionTypeKey.
        /// </summary>
        private readonly string m_table, m_typeKey;
        /// <summary>
        /// Internal so that the collection can set it before calling Load; 0 until Load, LoadByID
        /// or Add sets it.
        /// </summary>
        internal int m_key;
        /// <summary>
        /// Created by NewType to match the table; the subclass properties cast it to their
        /// interface.
        /// </summary>
        protected BuildingType m_type;

        protected TypeCodeViolationGroupLink(string typeTable)
        {
            m_table = typeTable + "CodeViolationGroup";
            m_typeKey = typeTable + "Key";
            // Clear calls the abstract NewType from this constructor, before the subclass
            // constructor body runs, so NewType must not use the subclass's own fields.
            Clear();
        }

        protected abstract BuildingType NewType();

        public ICodeViolationGroup CodeViolationGroup { get; set; }
        public DateTime? EffectiveDate { get; set; }
        public DateTime? ExpirationDate { get; set; }

        /// <summary>
        /// Replaces the type and the group with new, empty objects, so references a caller took
        /// earlier no longer belong to this link.
        /// </summary>
        public void Clear()
        {
            m_key = 0;
            m_type = NewType();
            CodeViolationGroup = new CodeViolationGroup();
            EffectiveDate = null;
            ExpirationDate = null;
        }

        //<summary>Reads the link by its key, with its type and group</summary>
        public Result Load()
        {
            // Reads the link row for m_key: group code, type key and the two dates, in that order.
            List<object[]> rows = Database.Query("SELECT CodeViolationGroup, " + m_typeKey + ", EffectiveDate, ExpirationDate FROM " + m_table + " WHERE " + m_table + "Key = ?", m_key);
            if (rows.Count == 0)
                return Result.NoDataFound;
            CodeViolationGroup.Code = (string)rows[0][0];
            // When the group row is missing, the group's Load returns NoDataFound and the link
            // still loads, with an empty group description.
            CodeViolationGroup.Load();
            m_type.m_key = Convert.ToInt32(rows[0][1]);
            // With a nonzero key the type loads by key, which also fills its code and its
            // application type.
            m_type.Load();
            // Unboxing to DateTime? accepts null or a DateTime; any other stored value throws
            // InvalidCastException.
            EffectiveDate = (DateTime?)rows[0][2];
            ExpirationDate = (DateTime?)rows[0][3];
            return Result.Success;
        }

        //<summary>Reads the group's link to the type; the key stays as it is when there is none</summary>
        public Result LoadByID()
        {
            // CodeViolationGroup.Code and the type's key must be set first; if several links
            // match, the first row wins.
            List<object[]> rows = Database.Query("SELECT " + m_table + "Key FROM " + m_table + " WHERE CodeViolationGroup = ? AND " + m_typeKey + " = ?", CodeViolationGroup.Code, m_type.m_key);
            if (rows.Count == 0)
                return Result.NoDataFound;
            m_key = Convert.ToInt32(rows[0][0]);
            // Load then re-reads the whole row, replacing the group and type fields with what is
            // stored.
            return Load();
        }

        public Result Add()
        {
            // The dates go in as given, null included, and the type key is taken from m_type, so
            // the type must be set or loaded first.
            Database.Execute("INSERT INTO " + m_table + " (CodeViolationGroup, " + m_typeKey + ", EffectiveDate, ExpirationDate) VALUES (?, ?, ?, ?)",
                CodeViolationGroup.Code, m_type.m_key, EffectiveDate, ExpirationDate);
            // last_insert_rowid is the SQLite function that returns the key given by the
            // connection's last insert; storing it here lets Update and Delete work right after
            // Add.
            m_key = Convert.ToInt32(Database.Query("SELECT last_insert_rowid()")[0][0]);
            return Result.Success;
        }

        public override Result Update()
        {
            // Can move the link to another group or type; the row is found by m_key.
            Database.Execute("UPDATE " + m_table + " SET CodeViolationGroup = ?, " + m_typeKey + " = ?, EffectiveDate = ?, ExpirationDate = ? WHERE " + m_table + "Key = ?",
                CodeViolationGroup.Code, m_type.m_key, EffectiveDate, ExpirationDate, m_key);
            return Result.Success;
        }

        public Result Delete()
        {
            // Removes only this link; the group and the type stay.
            Database.Execute("DELETE FROM " + m_table + " WHERE " + m_table + "Key = ?", m_key);
            return Result.Success;
        }
    }

    public class InspectionTypeCodeViolationGroup : TypeCodeViolationGroupLink, IInspectionTypeCodeViolationGroup
    {
        public InspectionTypeCodeViolationGroup() : base("InspectionType") { }

        protected override BuildingType NewType()
        {
            return new InspectionType();
        }

        public int InspectionTypeCodeViolationGroupKey
        {
            // Another name for the link key m_key.
            get { return m_key; }
            set { m_key = value; }
        }

        public IInspectionType InspectionType
        {
            // The getter's cast needs m_type to hold an InspectionType; the setter accepts only
            // objects that are a BuildingType and throws InvalidCastException otherwise.
            get { return (IInspectionType)m_type; }
            set { m_type = (BuildingType)value; }
        }
    }

    public class ReviewTypeCodeViolationGroup : TypeCodeViolationGroupLink, IReviewTypeCodeViolationGroup
    {
        public ReviewTypeCodeViolationGroup() : base("ReviewType") { }

        protected override BuildingType NewType()
        {
            return new ReviewType();
        }

        public int ReviewTypeCodeViolationGroupKey
        {
            get { return m_key; }
            set { m_key = value; }
        }

        public IReviewType ReviewType
        {
            get { return (IReviewType)m_type; }
            set { m_type = (BuildingType)value; }
        }
    }

    //<summary>
    //The links of one code violation group
    //</summary>
    public abstract class TypeCodeViolationGroupLinkCollection : BuildingCollection
    {
        /// <summary>
        /// Link table, for example InspectionTypeCodeViolationGroup; its key column is this name
        /// plus Key.
        /// </summary>
        private readonly string m_table;

        protected TypeCodeViolationGroupLinkCollection(string table)
        {
            m_table = table;
        }

        protected abstract TypeCodeViolationGroupLink NewLink();

        /// <summary>
        /// Group code whose links Load lists.
        /// </summary>
        public string CodeViolationGroup { get; set; }

        public void Clear()
        {
            CodeViolationGroup = null;
            m_items.Clear();
        }

        public Result Load()
        {
            m_items.Clear();
            // ORDER BY 1 sorts by the first selected column, the link key.
            foreach (object[] row in Database.Query("SELECT " + m_table + "Key FROM " + m_table + " WHERE CodeViolationGroup = ? ORDER BY 1", CodeViolationGroup))
            {
                TypeCodeViolationGroupLink link = NewLink();
                // The key is set before Load, which reads the row by it; each link then loads its
                // own group and type, so the number of queries grows with the number of links.
                link.m_key = Convert.ToInt32(row[0]);
                link.Load();
                m_items.Add(link);
            }
            return Found();
        }
    }

    public class InspectionTypeCodeViolationGroupCollection : TypeCodeViolationGroupLinkCollection, IInspectionTypeCodeViolationGroupCollection
    {
        /// <summary>
        /// Passes the link table name itself, whereas the link classes pass the type table and
        /// append CodeViolationGroup.
        /// </summary>
        public InspectionTypeCodeViolationGroupCollection() : base("InspectionTypeCodeViolationGroup") { }

        protected override TypeCodeViolationGroupLink NewLink()
        {
            return new InspectionTypeCodeViolationGroup();
        }
    }

    public class ReviewTypeCodeViolationGroupCollection : TypeCodeViolationGroupLinkCollection, IReviewTypeCodeViolationGroupCollection
    {
        public ReviewTypeCodeViolationGroupCollection() : base("ReviewTypeCodeViolationGroup") { }

        protected override TypeCodeViolationGroupLink NewLink()
        {
            return new ReviewTypeCodeViolationGroup();
        }
    }
}
