-- Child surfaces (on surface 1 of db/seed_surface.sql, loaded after this file). A child
-- surface lists the items of another surface that belong to the current item: the child's field named exactly
-- ParentSurfaceItemId (a number, pNums.FieldType 5) holds the parent item's recId
-- (sp_GetChildSurfaceData); 0 marks a template row, copied to a new parent whose grid field asks
-- for it (defaultToCurrent). A parent shows a child surface through a field of the child-grid role
-- (pNums.FieldType.Children, 11): relationalSurface = the child surface's name, relationalValues = the
-- row limit ('1' also shows the single child as a view), isComparable = a side-by-side compare of
-- the children in place of the list (List / Compare toggle).
-- Field names must not contain "Form" or "Compare": btnNewChild_Click reads them out of the New
-- button's ID. Type ids are pNums.FieldType: 1 tab, 2 group, 4 text, 5 number, 11 child grid.

SET NAMES utf8mb4;

-- 301 PatientContacts: edited in the child modal (grid options: form), comparable two side by side
-- by name (the first field with isFilter and isComparable).
-- 302 PatientMedications: edited in a row of the parent's grid (grid options: row).
-- 303 EmergencyCard: a parent whose new items get the contact template rows (defaultToCurrent).
INSERT INTO `pal_Surface` (`recId`, `name`, `surface`, `isActive`, `columnCount`, `isWizzard`, `isModal`, `linkUser`, `isDefaultToForm`, `isComparable`, `surfaceActionId`) VALUES
  (301, 'PatientContacts', 'Patient Contacts', 1, 2, 0, 0, 0, 0, 1, 0),
  (302, 'PatientMedications', 'Patient Medications', 1, 0, 0, 0, 0, 0, 0, 0),
  (303, 'EmergencyCard', 'Emergency Card', 1, 0, 0, 0, 0, 0, 0, 0);

INSERT INTO `pal_SurfaceField` (`recId`, `surfaceId`, `parentId`, `sequence`, `surfaceFieldTypeId`, `surfaceFieldName`, `surfaceFieldDisplay`,
    `placeholder`, `length`, `isActive`, `isGrid`, `isFilter`, `required`, `isAutoPostback`, `isHidden`, `isHiddenFromWizzard`, `isHiddenFromForm`,
    `isHiddenFromView`, `isReadOnly`, `isUnique`, `isControlled`, `controlledValue`, `controlText`, `isComparable`, `alternateView`, `defaultToCurrent`,
    `lookupCategory`, `relationalObject`, `relationalSurface`, `relationalFields`, `relationalValues`, `contentId`, `accessLevel`, `actionType`, `action`,
    `actionSource`, `actionValue`, `surfaceDateTypeId`) VALUES
  -- PatientContacts: tab "Contact" > group "Contact Details" > the parent link (hidden) and three texts
  (301, 301, 0, 1, 1, 'Contact', 'Contact',                                          '', 0, 1, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, '', '', 0, 0, 0, 0, '', '', '', '', 0, 0, 0, 0, 0, '', 0),
  (302, 301, 301, 2, 2, 'Contact_ContactDetails', 'Contact Details',                 '', 0, 1, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, '', '', 0, 0, 0, 0, '', '', '', '', 0, 0, 0, 0, 0, '', 0),
  (303, 301, 302, 3, 5, 'ParentSurfaceItemId', 'Parent',                             '', 0, 1, 0, 0, 0, 0, 1, 0, 0, 1, 0, 0, 0, '', '', 0, 0, 0, 0, '', '', '', '', 0, 0, 0, 0, 0, '', 0),
  (304, 301, 302, 4, 4, 'Contact_ContactDetails_Name', 'Name',                       '', 100, 1, 1, 1, 0, 0, 0, 0, 0, 0, 0, 0, 0, '', '', 1, 0, 0, 0, '', '', '', '', 0, 0, 0, 0, 0, '', 0),
  (305, 301, 302, 5, 4, 'Contact_ContactDetails_Relationship', 'Relationship',       '', 50, 1, 1, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, '', '', 0, 0, 0, 0, '', '', '', '', 0, 0, 0, 0, 0, '', 0),
  (306, 301, 302, 6, 4, 'Contact_ContactDetails_Phone', 'Phone',                     '', 20, 1, 1, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, '', '', 0, 0, 0, 0, '', '', '', '', 0, 0, 0, 0, 0, '', 0),
  -- PatientMedications: tab "Medication" > group "Medication Details" > the parent link, the name, the dose
  (307, 302, 0, 1, 1, 'Medication', 'Medication',                                    '', 0, 1, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, '', '', 0, 0, 0, 0, '', '', '', '', 0, 0, 0, 0, 0, '', 0),
  (308, 302, 307, 2, 2, 'Medication_MedicationDetails', 'Medication Details',        '', 0, 1, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, '', '', 0, 0, 0, 0, '', '', '', '', 0, 0, 0, 0, 0, '', 0),
  (309, 302, 308, 3, 5, 'ParentSurfaceItemId', 'Parent',                             '', 0, 1, 0, 0, 0, 0, 1, 0, 0, 1, 0, 0, 0, '', '', 0, 0, 0, 0, '', '', '', '', 0, 0, 0, 0, 0, '', 0),
  (310, 302, 308, 4, 4, 'Medication_MedicationDetails_Medicine', 'Medicine',         '', 100, 1, 1, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, '', '', 0, 0, 0, 0, '', '', '', '', 0, 0, 0, 0, 0, '', 0),
  (311, 302, 308, 5, 5, 'Medication_MedicationDetails_DoseMg', 'Dose (mg)',          '', 0, 1, 1, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, '', '', 0, 0, 0, 0, '', '', '', '', 0, 0, 0, 0, 0, '', 0),
  -- PatientProfile (surface 1): tab "Records" (not part of the wizard) > group "Contacts" > the
  -- contacts list, the latest contact (row limit 1) and the contacts side by side; group
  -- "Medication" > the medication list
  (312, 1, 0, 301, 1, 'Records', 'Records',                                          '', 0, 1, 0, 0, 0, 0, 0, 1, 0, 0, 0, 0, 0, '', '', 0, 0, 0, 0, '', '', '', '', 0, 0, 0, 0, 0, '', 0),
  (313, 1, 312, 302, 2, 'Records_Contacts', 'Contacts',                              '', 0, 1, 0, 0, 0, 0, 0, 1, 0, 0, 0, 0, 0, '', '', 0, 0, 0, 0, '', '', '', '', 0, 0, 0, 0, 0, '', 0),
  (314, 1, 313, 303, 11, 'Records_Contacts_Contacts', 'Contacts',                    '', 0, 1, 0, 0, 0, 0, 0, 1, 0, 0, 0, 0, 0, '', '', 0, 0, 0, 0, '', 'PatientContacts', '', '', 0, 0, 0, 0, 0, '', 0),
  (315, 1, 313, 304, 11, 'Records_Contacts_LatestContact', 'Latest Contact',         '', 0, 1, 0, 0, 0, 0, 0, 1, 0, 0, 0, 0, 0, '', '', 0, 0, 0, 0, '', 'PatientContacts', '', '1', 0, 0, 0, 0, 0, '', 0),
  (316, 1, 313, 305, 11, 'Records_Contacts_SideBySide', 'Contacts Side by Side',     '', 0, 1, 0, 0, 0, 0, 0, 1, 0, 0, 0, 0, 0, '', '', 1, 0, 0, 0, '', 'PatientContacts', '', '', 0, 0, 0, 0, 0, '', 0),
  (317, 1, 312, 306, 2, 'Records_Medication', 'Medication',                          '', 0, 1, 0, 0, 0, 0, 0, 1, 0, 0, 0, 0, 0, '', '', 0, 0, 0, 0, '', '', '', '', 0, 0, 0, 0, 0, '', 0),
  (318, 1, 317, 307, 11, 'Records_Medication_Medications', 'Medications',            '', 0, 1, 0, 0, 0, 0, 0, 1, 0, 0, 0, 0, 0, '', '', 0, 0, 0, 0, '', 'PatientMedications', '', '', 0, 0, 0, 0, 0, '', 0),
  -- EmergencyCard: tab "Card" > group "Card Details" > a title and the contacts, seeded from the templates
  (319, 303, 0, 1, 1, 'Card', 'Card',                                                '', 0, 1, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, '', '', 0, 0, 0, 0, '', '', '', '', 0, 0, 0, 0, 0, '', 0),
  (320, 303, 319, 2, 2, 'Card_CardDetails', 'Card Details',                          '', 0, 1, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, '', '', 0, 0, 0, 0, '', '', '', '', 0, 0, 0, 0, 0, '', 0),
  (321, 303, 320, 3, 4, 'Card_CardDetails_Title', 'Title',                           '', 100, 1, 1, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, '', '', 0, 0, 0, 0, '', '', '', '', 0, 0, 0, 0, 0, '', 0),
  (322, 303, 320, 4, 11, 'Card_CardDetails_Contacts', 'Contacts',                    '', 0, 1, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, '', '', 0, 0, 1, 0, '', 'PatientContacts', '', '', 0, 0, 0, 0, 0, '', 0);

-- Grid options: contacts edit in the child modal (1), medications in a row (2), cards in the form (1).
INSERT INTO `pal_SurfaceGridOptions` (`recId`, `surfaceId`, `pagingCount`, `surfaceGridEditTypeId`, `isTabbed`) VALUES
  (301, 301, 10, 1, 0),
  (302, 302, 10, 2, 0),
  (303, 303, 10, 1, 0);

-- The contact templates (ParentSurfaceItemId 0), and the seeded patient's (item 201 of
-- db/seed_screens.sql) contact and medication.
INSERT INTO `pal_SurfaceItem` (`recId`, `surfaceId`, `createdBy`, `dateCreated`, `isActive`, `isDeleted`, `isWizardCompleted`) VALUES
  (301, 301, 8, '2024-01-01 09:00:00', 1, 0, 0),
  (302, 301, 8, '2024-01-01 09:00:00', 1, 0, 0),
  (303, 301, 7, '2024-01-10 10:05:00', 1, 0, 0),
  (304, 302, 7, '2024-01-10 10:10:00', 1, 0, 0);
INSERT INTO `pal_SurfaceFieldData` (`recId`, `surfaceId`, `surfaceItemId`, `surfaceFieldID`, `surfaceFieldValueChar`, `surfaceFieldValueNum`, `surfaceFieldValueDate`, `isActive`) VALUES
  (301, 301, 301, 303, '', 0, NULL, 1),
  (302, 301, 301, 304, 'Next of kin', 0, NULL, 1),
  (303, 301, 301, 305, 'Family', 0, NULL, 1),
  (304, 301, 301, 306, '', 0, NULL, 1),
  (305, 301, 302, 303, '', 0, NULL, 1),
  (306, 301, 302, 304, 'Practice after-hours line', 0, NULL, 1),
  (307, 301, 302, 305, 'Practice', 0, NULL, 1),
  (308, 301, 302, 306, '0800 555 123', 0, NULL, 1),
  (309, 301, 303, 303, '', 201, NULL, 1),
  (310, 301, 303, 304, 'Jane Doe', 0, NULL, 1),
  (311, 301, 303, 305, 'Spouse', 0, NULL, 1),
  (312, 301, 303, 306, '0829876543', 0, NULL, 1),
  (313, 302, 304, 309, '', 201, NULL, 1),
  (314, 302, 304, 310, 'Ibuprofen', 0, NULL, 1),
  (315, 302, 304, 311, '', 400, NULL, 1);
