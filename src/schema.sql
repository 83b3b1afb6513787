CREATE TABLE IF NOT EXISTS CodeViolationGroup (
    Code TEXT PRIMARY KEY,
    Description TEXT NOT NULL DEFAULT '');
CREATE TABLE IF NOT EXISTS CodeViolation (
    Code TEXT PRIMARY KEY,
    CodeViolationGroup TEXT NOT NULL REFERENCES CodeViolationGroup (Code),
    StandardsGroup TEXT NOT NULL DEFAULT '',
    CodeSection TEXT NOT NULL DEFAULT '',
    Description TEXT NOT NULL DEFAULT '',
    BookYear TEXT NOT NULL DEFAULT '');
-- Application, inspection and review types, inspection code violations and review problems are
-- kept by other parts of the system.
CREATE TABLE IF NOT EXISTS ApplicationType (
    ApplicationTypeKey INTEGER PRIMARY KEY,
    ApplicationType TEXT NOT NULL UNIQUE);
CREATE TABLE IF NOT EXISTS InspectionType (
    InspectionTypeKey INTEGER PRIMARY KEY,
    ApplicationTypeKey INTEGER NOT NULL REFERENCES ApplicationType (ApplicationTypeKey),
    Code TEXT NOT NULL);
CREATE TABLE IF NOT EXISTS ReviewType (
    ReviewTypeKey INTEGER PRIMARY KEY,
    ApplicationTypeKey INTEGER NOT NULL REFERENCES ApplicationType (ApplicationTypeKey),
    Code TEXT NOT NULL);
CREATE TABLE IF NOT EXISTS InspectionTypeCodeViolationGroup (
    InspectionTypeCodeViolationGroupKey INTEGER PRIMARY KEY AUTOINCREMENT,
    CodeViolationGroup TEXT NOT NULL REFERENCES CodeViolationGroup (Code),
    InspectionTypeKey INTEGER NOT NULL REFERENCES InspectionType (InspectionTypeKey),
    EffectiveDate DATETIME,
    ExpirationDate DATETIME);
CREATE TABLE IF NOT EXISTS ReviewTypeCodeViolationGroup (
    ReviewTypeCodeViolationGroupKey INTEGER PRIMARY KEY AUTOINCREMENT,
    CodeViolationGroup TEXT NOT NULL REFERENCES CodeViolationGroup (Code),
    ReviewTypeKey INTEGER NOT NULL REFERENCES ReviewType (ReviewTypeKey),
    EffectiveDate DATETIME,
    ExpirationDate DATETIME);
CREATE TABLE IF NOT EXISTS InspectionCodeViolation (
    InspectionCodeViolationKey INTEGER PRIMARY KEY,
    CodeViolation TEXT NOT NULL);
CREATE TABLE IF NOT EXISTS ReviewProblem (
    ReviewProblemKey INTEGER PRIMARY KEY,
    CodeViolation TEXT NOT NULL);
