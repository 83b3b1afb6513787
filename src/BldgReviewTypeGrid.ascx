<?xml version="1.0"?>
<!-- The review types linked to a group; updates go through UpdateGridRows -->
<page>
  <grid id="grReviewTypes" dataSource="ReviewTypeCodeViolationGroup" key="ReviewTypeCodeViolationGroup.ReviewTypeCodeViolationGroupKey"
        addRule="OnCreateReviewType" deleteRule="OnDeleteReviewType">
    <column id="gcKey" bind="ReviewTypeCodeViolationGroup.ReviewTypeCodeViolationGroupKey" />
    <column id="gcApplicationType" bind="ReviewTypeCodeViolationGroup.ReviewType.ApplicationType.ApplicationType" />
    <column id="gcReviewType" bind="ReviewTypeCodeViolationGroup.ReviewType.Code" lookupRule="BldgReviewTypePopup" />
    <column id="gcEffDate" bind="ReviewTypeCodeViolationGroup.EffectiveDate" />
    <column id="gcExpDate" bind="ReviewTypeCodeViolationGroup.ExpirationDate" />
  </grid>
</page>
