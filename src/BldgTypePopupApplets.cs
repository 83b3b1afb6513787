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
    //Popup that lists the inspection or review types of the application type whose key the caller
    //passes in info[1]
    //</summary>
    public abstract class BldgTypePopupApplet : VisualApplet
    {
        //InspectionType or ReviewType: names the view, the collection and its CompList id
        private readonly string m_typeName;

        protected BldgTypePopupApplet(string typeName)
        {
            m_typeName = typeName;
        }

        protected override string PageUrl
        {
            get { return PagePath + "/Bldg" + m_typeName + "Popup.ascx"; }
        }

        protected override Result SetDefaultValues()
        {
            Result result = base.SetDefaultValues();
            try
            {
                IBuildingTypeCollection typeColl = (IBuildingTypeCollection)NewComponent("Welririx.CDR.Building." + m_typeName + "Collection", CurrentUser);
                if (typeColl != null)
                {
                    typeColl.ApplicationTypeKey = (int)CallerInfo[1];
                    typeColl.Load();
                    CompList.Add(typeColl, m_typeName + "Collection");
                }
                else
                {
                    OpenMessageBox("Unable to create " + m_typeName + "Collection component.");
                }
            }
            catch (Exception exp)
            {
                OpenErrorBox(exp);
            }
            return result;
        }
    }

    public class BldgInspectionTypePopupApplet : BldgTypePopupApplet
    {
        public BldgInspectionTypePopupApplet() : base("InspectionType") { }
    }

    public class BldgReviewTypePopupApplet : BldgTypePopupApplet
    {
        public BldgReviewTypePopupApplet() : base("ReviewType") { }
    }
}
