<?xml version="1.0"?>
<!-- The inspection types linked to a group -->
<page>
  <grid id="grInspTypes" dataSource="InspectionTypeCodeViolationGroup" key="InspectionTypeCodeViolationGroup.InspectionTypeCodeViolationGroupKey"
        addRule="OnCreateInspectionType" updateRule="OnUpdateINSPType" deleteRule="OnDeleteINSPType">
    <column id="gcKey" bind="InspectionTypeCodeViolationGroup.InspectionTypeCodeViolationGroupKey" />
    <column id="gcApplicationType" bind="InspectionTypeCodeViolationGroup.InspectionType.ApplicationType.ApplicationType" />
    <column id="gcInspectionType" bind="InspectionTypeCodeViolationGroup.InspectionType.Code" lookupRule="BldgInspectionTypePopup" />
    <column id="gcEffDate" bind="InspectionTypeCodeViolationGroup.EffectiveDate" />
    <column id="gcExpDate" bind="InspectionTypeCodeViolationGroup.ExpirationDate" />
  </grid>
</page>
