<?xml version="1.0"?>
<!-- Inspection type popup: the types of one application type -->
<page>
  <grid id="grInspTypePopup" dataSource="InspectionTypeCollection" key="InspectionType.InspectionTypeKey">
    <column id="gcInspectionTypeKey" bind="InspectionType.InspectionTypeKey" />
    <column id="gcInspectionType" bind="InspectionType.Code" />
  </grid>
</page>
