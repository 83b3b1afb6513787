<?xml version="1.0"?>
<!-- The code violations of a group; adds and updates go through AddGridRows and UpdateGridRows -->
<page>
  <grid id="grCVTypes" dataSource="CodeViolationTypeCollection" key="CodeViolation.Code" deleteRule="OnDeleteCVType">
    <column id="gcCode" bind="CodeViolation.Code" lookupRule="BldgCVTypePopup" />
    <column id="gcStandardsGroup" bind="CodeViolation.StandardsGroup" />
    <column id="gcCodeSection" bind="CodeViolation.CodeSection" />
    <column id="gcDescription" bind="CodeViolation.Description" />
    <column id="gcBookYear" bind="CodeViolation.BookYear" />
  </grid>
</page>
