/*
 * Declares the contracts through which the code violation screens use the business classes, which
 * are created by name and cast to these interfaces, as the popup applets do. Each object is read
 * by Load, which returns NoDataFound when no row matches, and the writable ones add, update and
 * delete by their own key. The link interfaces join an inspection or review type to a code
 * violation group, with optional effective and expiration dates. Their collections list the links
 * of one group.
 */
using System;
using System.Collections;
using Welririx.Core;
using Welririx.Core.Business;

namespace Welririx.CDR.Building
{
    //<summary>
    //The business components that the code violation manager and its popups create by name
    //</summary>
    public interface ICodeViolationGroup : IBusinessObject
    {
        /// <summary>
        /// Key of the group row; Add, Update and Delete find the row by it.
        /// </summary>
        string Code { get; set; }
        string Description { get; set; }
        void Clear();
        Result Load();
        Result Add();
        Result Update();
        Result Delete();
    }

    public interface ICodeViolationGroupCollection : IBusinessObject, IEnumerable
    {
        Result Load();
    }

    public interface ICodeViolation : IBusinessObject
    {
        /// <summary>
        /// Key of the violation row, which Update cannot change.
        /// </summary>
        string Code { get; set; }
        ICodeViolationGroup CodeViolationGroup { get; set; }
        void Clear();
        Result Load();
        Result Add();
        Result Update();
        Result Delete();
    }

    public interface ICodeViolationCollection : IBusinessObject, IEnumerable
    {
        //<summary>The group code whose code violations are loaded; none loads all</summary>
        string CodeViolationGroup { get; set; }
        void Clear();
        Result Load();
    }

    public interface IApplicationType : IBusinessObject
    {
        /// <summary>
        /// Code of the application type and the input of Load; ApplicationType implements it
        /// explicitly.
        /// </summary>
        string ApplicationType { get; set; }
        int ApplicationTypeKey { get; set; }
        Result Load();
    }

    public interface IInspectionType : IBusinessObject
    {
        /// <summary>
        /// 0 before a load; while it is 0, Load searches by the application type key and Code
        /// instead.
        /// </summary>
        int InspectionTypeKey { get; set; }
        string Code { get; set; }
        IApplicationType ApplicationType { get; set; }
        void Clear();
        Result Load();
        /// <summary>
        /// Success only when the key is not 0.
        /// </summary>
        Result ValidateInspectionType();
    }

    public interface IReviewType : IBusinessObject
    {
        int ReviewTypeKey { get; set; }
        string Code { get; set; }
        IApplicationType ApplicationType { get; set; }
        void Clear();
        Result Load();
        Result ValidateReviewType();
    }

    //<summary>The inspection or review types of one application type, for the type popups</summary>
    public interface IBuildingTypeCollection : IBusinessObject, IEnumerable
    {
        /// <summary>
        /// Must be set before Load, which lists only the types of this application type.
        /// </summary>
        int ApplicationTypeKey { get; set; }
        Result Load();
    }

    public interface ITypeCodeViolationGroupLink : IBusinessObject
    {
        ICodeViolationGroup CodeViolationGroup { get; set; }
        /// <summary>
        /// Null stands for no date, and the class writes it to the database as given.
        /// </summary>
        DateTime? EffectiveDate { get; set; }
        DateTime? ExpirationDate { get; set; }
        void Clear();
        /// <summary>
        /// Load reads by the link's own key; LoadByID finds that key from the group code and the
        /// type's key, then reads the rest as Load does.
        /// </summary>
        Result Load();
        Result LoadByID();
        Result Add();
        Result Update();
        Result Delete();
    }

    public interface IInspectionTypeCodeViolationGroup : ITypeCodeViolationGroupLink
    {
        /// <summary>
        /// The link's own key, 0 until a load or Add sets it.
        /// </summary>
        int InspectionTypeCodeViolationGroupKey { get; set; }
        IInspectionType InspectionType { get; set; }
    }

    public interface IReviewTypeCodeViolationGroup : ITypeCodeViolationGroupLink
    {
        int ReviewTypeCodeViolationGroupKey { get; set; }
        IReviewType ReviewType { get; set; }
    }

    public interface IInspectionTypeCodeViolationGroupCollection : IBusinessObject, IEnumerable
    {
        /// <summary>
        /// Group code whose links Load lists; unlike ICodeViolationCollection, an empty value is
        /// still used as a filter rather than meaning all groups.
        /// </summary>
        string CodeViolationGroup { get; set; }
        void Clear();
        Result Load();
    }

    public interface IReviewTypeCodeViolationGroupCollection : IBusinessObject, IEnumerable
    {
        string CodeViolationGroup { get; set; }
        void Clear();
        Result Load();
    }

    //<summary>Records that cite a code violation; Load answers NoDataFound when none does</summary>
    public interface IInspectionCodeViolationCollection : IBusinessObject
    {
        /// <summary>
        /// Code looked for in the citing table; Load answers Success when at least one row cites
        /// it.
        /// </summary>
        string CodeViolation { get; set; }
        Result Load();
    }

    public interface IReviewProblemCollection : IBusinessObject
    {
        string CodeViolation { get; set; }
        Result Load();
    }
}
