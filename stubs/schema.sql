-- Tables of the stand-ins in stubs/ (platform events and handlers, Billing, CDR), in the program's database.
CREATE TABLE WELRIRIXEVENT (EVENTKEY INTEGER PRIMARY KEY AUTOINCREMENT, PRODUCTFAMILYNAME TEXT NOT NULL,
  BUSINESSOBJECTNAME TEXT NOT NULL, NAME TEXT NOT NULL);
CREATE TABLE EVENTHANDLER (HANDLERKEY INTEGER PRIMARY KEY AUTOINCREMENT, EVENTKEY INTEGER NOT NULL,
  HANDLERDISPLAYNAME TEXT NOT NULL, HANDLERTEXT TEXT);
CREATE INDEX EVENTHANDLER_EVENT ON EVENTHANDLER (EVENTKEY);
CREATE TABLE LINEITEMSETUP (LINEITEMSETUPKEY INTEGER PRIMARY KEY AUTOINCREMENT, CODE TEXT NOT NULL,
  RATECODE INTEGER NOT NULL DEFAULT 0, BILLINGFAMILY INTEGER NOT NULL, TYPEINDICATOR INTEGER NOT NULL);
CREATE TABLE METERSIZE (METERSIZEKEY INTEGER PRIMARY KEY AUTOINCREMENT, METERSIZE DOUBLE NOT NULL,
  ASSETTYPE INTEGER NOT NULL, EFFECTIVEDATE TEXT, EXPIREDATE TEXT);
CREATE TABLE FEETYPEVERSION (FEETYPEVERSIONKEY INTEGER PRIMARY KEY AUTOINCREMENT, VALUERATECODE INTEGER NOT NULL DEFAULT 0);
-- Handler keys start at 2: a formula key of 1 or less means no formula.
INSERT INTO sqlite_sequence (name, seq) VALUES ('EVENTHANDLER', 1);
-- The formula events of the rate table components: a rate table detail's per code type, a rate
-- table setup's final formulas.
INSERT INTO WELRIRIXEVENT (PRODUCTFAMILYNAME, BUSINESSOBJECTNAME, NAME) VALUES
  ('Welririx.Resources.RateTable', 'RateTableDetail', 'RateTableAccountServiceFormula'),
  ('Welririx.Resources.RateTable', 'RateTableDetail', 'RateTableAccountFormula'),
  ('Welririx.Resources.RateTable', 'RateTableDetail', 'RateTableBuildingFormula'),
  ('Welririx.Resources.RateTable', 'RateTableDetail', 'RateTableCaseFormula'),
  ('Welririx.Resources.RateTable', 'RateTableDetail', 'RateTableLicenseFormula'),
  ('Welririx.Resources.RateTable', 'RateTableDetail', 'RateTablePlanningFormula'),
  ('Welririx.Resources.RateTable', 'RateTableDetail', 'RateTableProjectFormula'),
  ('Welririx.Resources.RateTable', 'RateTableDetail', 'RateTableTradeLicenseFormula'),
  ('Welririx.Resources.RateTable', 'RateTableDetail', 'RateTableUseFormula'),
  ('Welririx.Resources.RateTable', 'RateTableSetup', 'RateTableFinalServiceFormula'),
  ('Welririx.Resources.RateTable', 'RateTableSetup', 'RateTableFinalAccountFormula');
