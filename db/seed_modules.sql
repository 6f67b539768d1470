-- The medical field modules (controls/module) that sit in surface forms, and the data they need.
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

-- A body map (pal_Module "BodyMap": no control; the site script draws it and saves the field's value).
INSERT INTO pal_Module (recId, module, objectName, control, isActive) VALUES
  (106, 'BodyMap', '', '', 1);

-- The module fields on the demonstration surface (PatientProfile, recId 1): tab "Medical" (not part
-- of the wizard) > group "Medical History" > one field per module (type 19, pNums.FieldType.ControlledLink,
-- the module role), controlledValue = the module's recId.
INSERT INTO `pal_SurfaceField` (`recId`, `surfaceId`, `parentId`, `sequence`, `surfaceFieldTypeId`, `surfaceFieldName`, `surfaceFieldDisplay`,
    `placeholder`, `length`, `isActive`, `isGrid`, `isFilter`, `required`, `isAutoPostback`, `isHidden`, `isHiddenFromWizzard`, `isHiddenFromForm`,
    `isHiddenFromView`, `isReadOnly`, `isUnique`, `isControlled`, `controlledValue`, `controlText`, `isComparable`, `alternateView`, `defaultToCurrent`,
    `lookupCategory`, `relationalObject`, `relationalSurface`, `relationalFields`, `relationalValues`, `contentId`, `accessLevel`, `actionType`, `action`,
    `actionSource`, `actionValue`, `surfaceDateTypeId`) VALUES
  (101, 1, 0, 101, 1, 'Medical', 'Medical',                                         '', 0, 1, 0, 0, 0, 0, 0, 1, 0, 0, 0, 0, 0, '', '', 0, 0, 0, 0, '', '', '', '', 0, 0, 0, 0, 0, '', 0),
  (102, 1, 101, 102, 2, 'Medical_MedicalHistory', 'Medical History',                '', 0, 1, 0, 0, 0, 0, 0, 1, 0, 0, 0, 0, 0, '', '', 0, 0, 0, 0, '', '', '', '', 0, 0, 0, 0, 0, '', 0),
  (103, 1, 102, 103, 19, 'Medical_MedicalHistory_Complaints', 'Complaints',         '', 0, 1, 0, 0, 0, 0, 0, 1, 0, 0, 0, 0, 0, '101', '', 0, 0, 0, 0, '', '', '', '', 0, 0, 0, 0, 0, '', 0),
  (104, 1, 102, 104, 19, 'Medical_MedicalHistory_Listings', 'Listings',             '', 0, 1, 0, 0, 0, 0, 0, 1, 0, 0, 0, 0, 0, '102', '', 0, 0, 0, 0, '', '', '', '', 0, 0, 0, 0, 0, '', 0),
  (105, 1, 102, 105, 19, 'Medical_MedicalHistory_Limitations', 'Limitations',       '', 0, 1, 0, 0, 0, 0, 0, 1, 0, 0, 0, 0, 0, '103', '', 0, 0, 0, 0, '', '', '', '', 0, 0, 0, 0, 0, '', 0),
  (106, 1, 102, 106, 19, 'Medical_MedicalHistory_Subjectives', 'Subjectives',       '', 0, 1, 0, 0, 0, 0, 0, 1, 0, 0, 0, 0, 0, '104', '', 0, 0, 0, 0, '', '', '', '', 0, 0, 0, 0, 0, '', 0),
  (107, 1, 102, 107, 19, 'Medical_MedicalHistory_Bookings', 'Bookings',             '', 0, 1, 0, 0, 0, 0, 0, 1, 0, 0, 0, 0, 0, '105', '', 0, 0, 0, 0, '', '', '', '', 0, 0, 0, 0, 0, '', 0),
  (108, 1, 102, 108, 19, 'Medical_MedicalHistory_BodyMap', 'Body Map',              '', 0, 1, 0, 0, 0, 0, 0, 1, 0, 0, 0, 0, 0, '106', '', 0, 0, 0, 0, '', '', '', '', 0, 0, 0, 0, 0, '', 0);
