<?xml version="1.0"?>
<!-- Code violation group popup: add or update a group -->
<page>
  <editbox id="ebCvGroupCode" bind="CodeViolationGroup.Code" />
  <editbox id="ebCvGroupDescription" bind="CodeViolationGroup.Description" />
  <button id="btnSaveCVGroup" text="Save" rule="OnSaveCVGroup" />
</page>
