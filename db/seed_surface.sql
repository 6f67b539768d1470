-- The demonstration surface, "PatientProfile" (/pages/PatientProfile), loaded after
-- db/seed.sql. Its fields are named as the code reads them (surfaceFieldName = Tab_Group_Field with
-- the spaces and other characters taken out, as the designer builds it). Type ids are
-- pNums.FieldType: 1 tab, 2 group, 4 text, 5 number, 7 date, 8 check box, 9 drop-down list.
-- The page's own control (~/controls/surface/PatientProfile.ascx) is generated from these rows on
-- first use (surfaceHandler.BuildSurfaceAppTemplate).

SET NAMES utf8mb4;

-- A wizard: with two tabs that are not hidden from it, an unfinished item gets Next / Previous /
-- Finish (shown for the restricted user; other users get the form's save buttons from the form).
INSERT INTO `pal_Surface` (`recId`, `name`, `surface`, `isActive`, `columnCount`, `isWizzard`, `isModal`, `linkUser`, `isDefaultToForm`, `isComparable`, `surfaceActionId`) VALUES
  (1, 'PatientProfile', 'Patient Profile', 1, 0, 1, 0, 0, 0, 0, 0);

-- The picklist of the Title drop-down; "Other" wants a reason (the reason box next to it).
INSERT INTO `pal_SurfaceLookupCategory` (`recId`, `lookupCategory`, `isActive`) VALUES
  (1, 'Title', 1);

INSERT INTO `pal_SurfaceLookup` (`recId`, `categoryId`, `display`, `customCode`, `wantsReason`) VALUES
  (1, 1, 'Mr', 'MR', 0),
  (2, 1, 'Mrs', 'MRS', 0),
  (3, 1, 'Ms', 'MS', 0),
  (4, 1, 'Dr', 'DR', 0),
  (5, 1, 'Other', 'OTHER', 1);

-- Tab "Patient Information" > group "Patient Details" > the patient's fields; tab "Medical Aid" >
-- group "Medical Aid Details" > two fields. Sequences are unique, so every list ordered by sequence
-- (grid columns, tabs) has one order. PatientNumber is the counted number: isControlled with the
-- counter in controlledValue (a new item shows 1001, saving takes it and stores the counter).
-- IDPassportNumber is unique (a second item with the same number is refused). FirstNames and
-- Surname are required (checked by Next / Finish, in the tab's validation group).
INSERT INTO `pal_SurfaceField` (`recId`, `surfaceId`, `parentId`, `sequence`, `surfaceFieldTypeId`, `surfaceFieldName`, `surfaceFieldDisplay`,
    `placeholder`, `length`, `isActive`, `isGrid`, `isFilter`, `required`, `isAutoPostback`, `isHidden`, `isHiddenFromWizzard`, `isHiddenFromForm`,
    `isHiddenFromView`, `isReadOnly`, `isUnique`, `isControlled`, `controlledValue`, `controlText`, `isComparable`, `alternateView`, `defaultToCurrent`,
    `lookupCategory`, `relationalObject`, `relationalSurface`, `relationalFields`, `relationalValues`, `contentId`, `accessLevel`, `actionType`, `action`,
    `actionSource`, `actionValue`, `surfaceDateTypeId`) VALUES
  (1, 1, 0, 1, 1, 'PatientInformation', 'Patient Information',                                '', 0, 1, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, '', '', 0, 0, 0, 0, '', '', '', '', 0, 0, 0, 0, 0, '', 0),
  (2, 1, 1, 2, 2, 'PatientInformation_PatientDetails', 'Patient Details',                     '', 0, 1, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, '', '', 0, 0, 0, 0, '', '', '', '', 0, 0, 0, 0, 0, '', 0),
  (3, 1, 2, 3, 9, 'PatientInformation_PatientDetails_Title', 'Title',                         '', 0, 1, 1, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, '', '', 0, 0, 0, 1, '', '', '', '', 0, 0, 0, 0, 0, '', 0),
  (4, 1, 2, 4, 4, 'PatientInformation_PatientDetails_FirstNames', 'First Names',              '', 100, 1, 1, 0, 1, 0, 0, 0, 0, 0, 0, 0, 0, '', '', 0, 0, 0, 0, '', '', '', '', 0, 0, 0, 0, 0, '', 0),
  (5, 1, 2, 5, 4, 'PatientInformation_PatientDetails_Surname', 'Surname',                     '', 100, 1, 1, 0, 1, 0, 0, 0, 0, 0, 0, 0, 0, '', '', 0, 0, 0, 0, '', '', '', '', 0, 0, 0, 0, 0, '', 0),
  (6, 1, 2, 6, 5, 'PatientInformation_PatientDetails_PatientNumber', 'Patient Number',        '', 0, 1, 1, 0, 0, 0, 0, 0, 0, 0, 0, 0, 1, '1000', '', 0, 0, 0, 0, '', '', '', '', 0, 0, 0, 0, 0, '', 0),
  (7, 1, 2, 7, 7, 'PatientInformation_PatientDetails_DateofBirth', 'Date of Birth',           '', 0, 1, 1, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, '', '', 0, 0, 0, 0, '', '', '', '', 0, 0, 0, 0, 0, '', 0),
  (8, 1, 2, 8, 5, 'PatientInformation_PatientDetails_Age', 'Age',                             '', 0, 1, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, '', '', 0, 0, 0, 0, '', '', '', '', 0, 0, 0, 0, 0, '', 0),
  (9, 1, 2, 9, 4, 'PatientInformation_PatientDetails_IDPassportNumber', 'ID / Passport Number', '', 50, 1, 1, 0, 0, 0, 0, 0, 0, 0, 0, 1, 0, '', '', 0, 0, 0, 0, '', '', '', '', 0, 0, 0, 0, 0, '', 0),
  (10, 1, 2, 10, 4, 'PatientInformation_PatientDetails_MobileNumber', 'Mobile Number',        '', 20, 1, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, '', '', 0, 0, 0, 0, '', '', '', '', 0, 0, 0, 0, 0, '', 0),
  (11, 1, 2, 11, 4, 'PatientInformation_PatientDetails_EmailAddress', 'Email Address',        '', 100, 1, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, '', '', 0, 0, 0, 0, '', '', '', '', 0, 0, 0, 0, 0, '', 0),
  (12, 1, 2, 12, 8, 'PatientInformation_PatientDetails_SMSReminders', 'SMS Reminders',        '', 0, 1, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, '', '', 0, 0, 0, 0, '', '', '', '', 0, 0, 0, 0, 0, '', 0),
  (13, 1, 0, 13, 1, 'MedicalAid', 'Medical Aid',                                              '', 0, 1, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, '', '', 0, 0, 0, 0, '', '', '', '', 0, 0, 0, 0, 0, '', 0),
  (14, 1, 13, 14, 2, 'MedicalAid_MedicalAidDetails', 'Medical Aid Details',                   '', 0, 1, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, '', '', 0, 0, 0, 0, '', '', '', '', 0, 0, 0, 0, 0, '', 0),
  (15, 1, 14, 15, 4, 'MedicalAid_MedicalAidDetails_MedicalAidName', 'Medical Aid Name',       '', 100, 1, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, '', '', 0, 0, 0, 0, '', '', '', '', 0, 0, 0, 0, 0, '', 0),
  (16, 1, 14, 16, 4, 'MedicalAid_MedicalAidDetails_MembershipNumber', 'Membership Number',    '', 50, 1, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, '', '', 0, 0, 0, 0, '', '', '', '', 0, 0, 0, 0, 0, '', 0);

-- The grid options: 10 rows a page, edited in the form (pNums.SurfaceGridEditType.Form), not tabbed.
INSERT INTO `pal_SurfaceGridOptions` (`recId`, `surfaceId`, `pagingCount`, `surfaceGridEditTypeId`, `isTabbed`) VALUES
  (1, 1, 10, 1, 0);
