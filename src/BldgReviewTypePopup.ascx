<?xml version="1.0"?>
<!-- Review type popup: the types of one application type -->
<page>
  <grid id="grReviewTypePopup" dataSource="ReviewTypeCollection" key="ReviewType.ReviewTypeKey">
    <column id="gcReviewTypeKey" bind="ReviewType.ReviewTypeKey" />
    <column id="gcReviewType" bind="ReviewType.Code" />
  </grid>
</page>
