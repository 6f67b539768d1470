-- The rows the code needs to run, loaded after db/schema.sql. Fixed ids are the values of
-- framework_business.pNums (pNums.cs); the other issues add their own seed files (db/seed*.sql).

SET NAMES utf8mb4;

-- Field types: one row per pNums.FieldType id. The designer lists the active ones. 23-25 exist only
-- because the code needs those names apart from a name of another role in one switch; no other
-- part of the surface shows them, so they are not offered.
INSERT INTO `pal_SurfaceFieldType` (`recId`, `surfaceFieldType`, `isActive`) VALUES
  (1, 'Tab', 1),
  (2, 'Group', 1),
  (3, 'Section', 1),
  (4, 'Text', 1),
  (5, 'Number', 1),
  (6, 'Decimal', 1),
  (7, 'Date', 1),
  (8, 'Checkbox', 1),
  (9, 'Drop Down List', 1),
  (10, 'Radio Button List', 1),
  (11, 'Child Surface Grid', 1),
  (12, 'Multi Select List', 1),
  (13, 'Related Field', 1),
  (14, 'Currency', 1),
  (15, 'Numbered Parts', 1),
  (16, 'Check Box List', 1),
  (17, 'Image Upload', 1),
  (18, 'Button', 1),
  (19, 'Module Control', 1),
  (20, 'Content', 1),
  (21, 'Text Area', 1),
  (22, 'Composite', 1),
  (23, 'Hidden', 0),
  (24, 'Varchar', 0),
  (25, 'Single Check', 0),
  (26, 'Email', 1),
  (27, 'Flash Player', 1),
  (28, 'Attachment', 1),
  (29, 'Notes', 1),
  (30, 'Item Title', 1),
  (31, 'Web Method', 1),
  (32, 'Popup Panel', 1),
  (33, 'Location Link', 1),
  (34, 'Internet Address', 1),
  (35, 'Surface Navigation', 1),
  (36, 'Map', 1),
  (37, 'Placeholder', 1),
  (38, 'Address', 1),
  (39, 'Slug', 1);

-- The practice's setup row (handler.ReturnSetup). Its code is neither of the two codes the code
-- treats specially (SHOU-1, GLOB-1). vatRate is a percentage.
INSERT INTO `pal_Setup` (`recId`, `code`, `vatRegistered`, `vatRate`) VALUES
  (1, 'MAIN-1', 1, 15.0000);

-- One user of each pNums.UserType (recId = userType here), all active, of this practice.
INSERT INTO `pal_User` (`recId`, `name`, `userDisplay`, `email`, `userType`, `customerCode`, `isActive`) VALUES
  (1, 'restricted', 'Restricted User', 'restricted@localhost', 1, 'MAIN-1', 1),
  (2, 'patient', 'Patient User', 'patient@localhost', 2, 'MAIN-1', 1),
  (3, 'registered', 'Registered User', 'registered@localhost', 3, 'MAIN-1', 1),
  (4, 'member', 'Member User', 'member@localhost', 4, 'MAIN-1', 1),
  (5, 'client', 'Client User', 'client@localhost', 5, 'MAIN-1', 1),
  (6, 'branchadmin', 'Branch Administrator', 'branchadmin@localhost', 6, 'MAIN-1', 1),
  (7, 'staff', 'Staff User', 'staff@localhost', 7, 'MAIN-1', 1),
  (8, 'admin', 'Administrator', 'admin@localhost', 8, 'MAIN-1', 1);

-- Note types (pNums.NoteType).
INSERT INTO `pal_NoteType` (`recId`, `customItem`) VALUES
  (1, 'Note'),
  (2, 'Patient Admin Note'),
  (3, 'Patient Item Created'),
  (4, 'Surface Action');

-- Field action types (pNums.ActionType.ToggleViewing = 1) and their actions, matched by name in
-- the code: Visible (show a tab when the source field holds actionValue); VAT, Age, Gender, Copy
-- (fill the field from its source field); Surface Save (oSurface.surfaceActionId: after a save).
INSERT INTO `pal_SurfaceActionType` (`recId`, `actionType`, `isActive`) VALUES
  (1, 'Toggle Viewing', 1),
  (2, 'Field Value', 1),
  (3, 'Surface', 1);

INSERT INTO `pal_SurfaceAction` (`recId`, `actionType`, `action`, `isActive`) VALUES
  (1, 1, 'Visible', 1),
  (2, 2, 'VAT', 1),
  (3, 2, 'Age', 1),
  (4, 2, 'Gender', 1),
  (5, 2, 'Copy', 1),
  (6, 3, 'Surface Save', 1);

-- The e-mail sent when a registered user saves a patient (pNums.TemplateType.Email = 1; the code
-- finds it by name, any case, and fills the {…} fields).
INSERT INTO `pal_Template` (`recId`, `templateTypeId`, `templateName`, `templateContent`) VALUES
  (1, 1, 'Patient Registration Notification',
   '<p>A new patient has registered.</p>\n<p>Name: {FirstName} {Surname}<br />\nPatient number: {PatientNumber}<br />\nE-mail: {Email}<br />\nContact number: {ContactNumber}<br />\nRegistered: {RegistrationDate}</p>\n<p><a href="{WebAddress}">{WebAddress}</a></p>');

-- The Patients module (pNums.Module.Patients = 1): its control is the surface template, under
-- ~/controls/.
INSERT INTO `pal_Module` (`recId`, `module`, `control`, `objectName`, `valueField`, `displayField`, `isActive`, `isPicklist`) VALUES
  (1, 'Patients', 'surface/surface.ascx', '', '', '', 1, 0);
