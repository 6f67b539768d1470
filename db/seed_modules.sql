-- The medical field modules (001_part) that sit in surface forms, and the data they need.
-- A surface field of the module role holds one of these recIds in controlledValue; the control's
-- ID is objectName + surfaceFieldName (and + "View" in the view).
INSERT INTO pal_Module (recId, module, objectName, control, isActive) VALUES
  (101, 'medicalComplaints',  'medicalComplaints',  'module/medicalComplaints.ascx',  1),
  (102, 'medicalListings',    'medicalListings',    'module/medicalListings.ascx',    1),
  (103, 'medicalOverview',    'medicalOverview',    'module/medicalOverview.ascx',    1),
  (104, 'medicalSubjectives', 'medicalSubjectives', 'module/medicalSubjectives.ascx', 1),
  (105, 'procedureBooking',   'procedureBooking',   'module/procedureBooking.ascx',   1);

-- Procedures for procedureBooking: single procedures (listed in its drop-down) and one macro
-- (codeType 3: a package, shown as a button, expanding to "procedureId|quantity" pairs).
-- Codes 0005 and 0011 are among those the booking never duplicates (0005 is forced to quantity 1).
INSERT INTO pal_MedicalProcedure (recId, code, description, codeType, procedureAbbreviation, nonSurgical, macroProcedures) VALUES
  (1,  '0001', 'Initial consultation',   1, '',          0, ''),
  (2,  '0002', 'Follow-up consultation', 1, '',          0, ''),
  (3,  '0005', 'WCB report',             1, '',          0, ''),
  (4,  '0011', 'WCB treatment',          1, '',          0, ''),
  (5,  '0190', 'Spinal manipulation',    1, '',          0, ''),
  (6,  '0210', 'Soft tissue therapy',    1, '',          0, ''),
  (10, 'M001', 'Back care package',      3, 'Back care', 0, '1|1,5|2,3|1');
