<?xml version="1.0"?>
<!-- Code violation popup: every code violation, picked by its code -->
<page>
  <grid id="grCVTypePopup" dataSource="CodeViolationCollection" key="CodeViolation.Code">
    <column id="gcCode" bind="CodeViolation.Code" />
    <column id="gcDescription" bind="CodeViolation.Description" />
  </grid>
</page>
