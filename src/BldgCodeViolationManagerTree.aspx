<?xml version="1.0"?>
<!-- Code violation manager: the group tree, and the container for the grid of the chosen node -->
<page>
  <button id="btnNewCVGroup" text="New Code Violation Group" rule="OnCreateCVGroup" />
  <tree id="trCodeViolationTree" rootText="Code Violation Groups" expandRule="MakeTree" selectRule="LoadGrid" />
  <container id="uccCodeViolation" />
</page>
