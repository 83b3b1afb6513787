using System;
using Welririx.Core;
using Welririx.UI.Web;

namespace Welririx.CDR.Building
{
    //<summary>
    //Popup that lists every code violation, opened from the code violation grid's code column
    //</summary>
    public class BldgCodeViolationTypePopupApplet : VisualApplet
    {
        private const string m_cvCollId = "CodeViolationCollection";

        protected override string PageUrl
        {
            get { return PagePath + "/BldgCodeViolationTypePopup.ascx"; }
        }

        protected override Result SetDefaultValues()
        {
            Result result = base.SetDefaultValues();
            try
            {
                ICodeViolationCollection CVColl = (ICodeViolationCollection)NewComponent("Welririx.CDR.Building.CodeViolationCollection", CurrentUser);
                if (CVColl != null)
                {
                    //No group set, so every code violation is loaded
                    CVColl.Load();
                    CompList.Add(CVColl, m_cvCollId);
                }
                else
                {
                    OpenMessageBox("Unable to create CodeViolationCollection component.");
                }
            }
            catch (Exception exp)
            {
                OpenErrorBox(exp);
            }
            return result;
        }
    }

    //<summary>
    //Popup that lists the inspection types of the application type whose key the caller passes in info[1]
    //</summary>
    public class BldgInspectionTypePopupApplet : VisualApplet
    {
        private const string m_typeCollId = "InspectionTypeCollection";

        protected override string PageUrl
        {
            get { return PagePath + "/BldgInspectionTypePopup.ascx"; }
        }

        protected override Result SetDefaultValues()
        {
            Result result = base.SetDefaultValues();
            try
            {
                IInspectionTypeCollection typeColl = (IInspectionTypeCollection)NewComponent("Welririx.CDR.Building.InspectionTypeCollection", CurrentUser);
                if (typeColl != null)
                {
                    typeColl.ApplicationTypeKey = (int)CallerInfo[1];
                    typeColl.Load();
                    CompList.Add(typeColl, m_typeCollId);
                }
                else
                {
                    OpenMessageBox("Unable to create InspectionTypeCollection component.");
                }
            }
            catch (Exception exp)
            {
                OpenErrorBox(exp);
            }
            return result;
        }
    }

    //<summary>
    //Popup that lists the review types of the application type whose key the caller passes in info[1]
    //</summary>
    public class BldgReviewTypePopupApplet : VisualApplet
    {
        private const string m_typeCollId = "ReviewTypeCollection";

        protected override string PageUrl
        {
            get { return PagePath + "/BldgReviewTypePopup.ascx"; }
        }

        protected override Result SetDefaultValues()
        {
            Result result = base.SetDefaultValues();
            try
            {
                IReviewTypeCollection typeColl = (IReviewTypeCollection)NewComponent("Welririx.CDR.Building.ReviewTypeCollection", CurrentUser);
                if (typeColl != null)
                {
                    typeColl.ApplicationTypeKey = (int)CallerInfo[1];
                    typeColl.Load();
                    CompList.Add(typeColl, m_typeCollId);
                }
                else
                {
                    OpenMessageBox("Unable to create ReviewTypeCollection component.");
                }
            }
            catch (Exception exp)
            {
                OpenErrorBox(exp);
            }
            return result;
        }
    }
}
