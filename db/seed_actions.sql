-- Surface actions and patient helpers, loaded after db/seed.sql: two surfaces of their own,
-- so that no other surface's fields change. recIds from 401. Field names follow the designer
-- (Tab_Group_Field); the patient helpers find their controls by these fixed names.
--   surface 401 SurfaceActions (/pages/SurfaceActions): the after-save action "Surface Save" (seed.sql
--     action 6) and the field actions: VAT, Age (from a date, from an ID number) and Gender filled from
--     their source fields; Copy (a button on the copy); a drop-down whose lookup "Other" wants a reason;
--     show / hide ("Visible", action type 1) of a field by a radio list (value Yes) and by a check-box
--     group (value Interpreter); the injury-on-duty check box that shows the employer group; a
--     composite column (grid link) to canvas 401, the page of this surface; the navigation buttons
--     (by the end of their names): MediSwitch and Close in the form, Debtors and Sales in the grid rows.
--   surface 402 PatientActions (/pages/PatientActions): the patient type (Adult / Child) with the
--     adult and child field sets, the patient details and the payer section with its copy-from-patient
--     button, the visit status button PatientProfile_PatientStatus, and the EmailSent check box that
--     tracks the registration e-mail.

SET NAMES utf8mb4;

INSERT INTO `pal_Surface` (`recId`, `name`, `surface`, `isActive`, `columnCount`, `isWizzard`, `isModal`, `linkUser`, `isDefaultToForm`, `isComparable`, `surfaceActionId`) VALUES
  (401, 'SurfaceActions', 'Surface Actions', 1, 0, 0, 0, 0, 0, 0, 6),
  (402, 'PatientActions', 'Patient Actions', 1, 0, 0, 0, 0, 0, 0, 0);

INSERT INTO `pal_SurfaceGridOptions` (`recId`, `surfaceId`, `pagingCount`, `surfaceGridEditTypeId`, `isTabbed`) VALUES
  (401, 401, 10, 1, 0),
  (402, 402, 10, 1, 0);

-- The page a composite field opens (oSurfaceField.contentId = pal_Canvas.recId; /pages/{name}).
INSERT INTO `pal_Canvas` (`recId`, `name`) VALUES
  (401, 'SurfaceActions');

-- Picklists: visit type ("Other" wants a reason), referred (Yes / No), needs (a check-box group),
-- patient type (the form shows the adult or the child field set).
INSERT INTO `pal_SurfaceLookupCategory` (`recId`, `lookupCategory`, `isActive`) VALUES
  (401, 'Visit Type', 1),
  (402, 'Referred', 1),
  (403, 'Needs', 1),
  (404, 'Patient Type', 1);

INSERT INTO `pal_SurfaceLookup` (`recId`, `categoryId`, `display`, `customCode`, `wantsReason`) VALUES
  (401, 401, 'Routine', 'ROUTINE', 0),
  (402, 401, 'Other', 'OTHER', 1),
  (403, 402, 'Yes', 'Y', 0),
  (404, 402, 'No', 'N', 0),
  (405, 403, 'Transport', 'TRANSPORT', 0),
  (406, 403, 'Interpreter', 'INTERPRETER', 0),
  (407, 404, 'Adult', 'ADULT', 0),
  (408, 404, 'Child', 'CHILD', 0);

-- Surface 401. actionType 2 = Field Value (action 2 VAT, 3 Age, 4 Gender, 5 Copy), 1 = Toggle
-- Viewing (action 1 Visible, shown while the source holds actionValue); actionSource = the field
-- whose change fills (or shows) this one.
INSERT INTO `pal_SurfaceField` (`recId`, `surfaceId`, `parentId`, `sequence`, `surfaceFieldTypeId`, `surfaceFieldName`, `surfaceFieldDisplay`, `placeholder`, `length`, `isActive`, `isGrid`, `isFilter`, `required`, `isAutoPostback`, `isHidden`, `isHiddenFromWizzard`, `isHiddenFromForm`, `isHiddenFromView`, `isReadOnly`, `isUnique`, `isControlled`, `controlledValue`, `controlText`, `isComparable`, `alternateView`, `defaultToCurrent`, `lookupCategory`, `relationalObject`, `relationalSurface`, `relationalFields`, `relationalValues`, `contentId`, `accessLevel`, `actionType`, `action`, `actionSource`, `actionValue`, `surfaceDateTypeId`) VALUES
  (401, 401, 0, 401, 1, 'Actions', 'Actions', '', 0, 1, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, '', '', 0, 0, 0, 0, '', '', '', '', 0, 0, 0, 0, 0, '', 0),
  (402, 401, 401, 402, 2, 'Actions_Values', 'Values', '', 0, 1, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, '', '', 0, 0, 0, 0, '', '', '', '', 0, 0, 0, 0, 0, '', 0),
  (403, 401, 402, 403, 5, 'Actions_Values_Amount', 'Amount', '', 0, 1, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, '', '', 0, 0, 0, 0, '', '', '', '', 0, 0, 0, 0, 0, '', 0),
  (404, 401, 402, 404, 4, 'Actions_Values_AmountVAT', 'VAT', '', 0, 1, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, '', '', 0, 0, 0, 0, '', '', '', '', 0, 0, 2, 2, 403, '', 0),
  (405, 401, 402, 405, 7, 'Actions_Values_BirthDate', 'Birth Date', '', 0, 1, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, '', '', 0, 0, 0, 0, '', '', '', '', 0, 0, 0, 0, 0, '', 0),
  (406, 401, 402, 406, 4, 'Actions_Values_AgeFromDate', 'Age', '', 0, 1, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, '', '', 0, 0, 0, 0, '', '', '', '', 0, 0, 2, 3, 405, '', 0),
  (407, 401, 402, 407, 4, 'Actions_Values_IDNumber', 'ID Number', '', 0, 1, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, '', '', 0, 0, 0, 0, '', '', '', '', 0, 0, 0, 0, 0, '', 0),
  (408, 401, 402, 408, 4, 'Actions_Values_AgeFromID', 'Age from ID', '', 0, 1, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, '', '', 0, 0, 0, 0, '', '', '', '', 0, 0, 2, 3, 407, '', 0),
  (409, 401, 402, 409, 4, 'Actions_Values_GenderFromID', 'Gender', '', 0, 1, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, '', '', 0, 0, 0, 0, '', '', '', '', 0, 0, 2, 4, 407, '', 0),
  (410, 401, 402, 410, 4, 'Actions_Values_Reference', 'Reference', '', 0, 1, 1, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, '', '', 0, 0, 0, 0, '', '', '', '', 0, 0, 0, 0, 0, '', 0),
  (411, 401, 402, 411, 4, 'Actions_Values_CopyOfReference', 'Copy of Reference', '', 0, 1, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, '', '', 0, 0, 0, 0, '', '', '', '', 0, 0, 2, 5, 410, '', 0),
  (412, 401, 402, 412, 9, 'Actions_Values_VisitType', 'Visit Type', '', 0, 1, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, '', '', 0, 0, 0, 401, '', '', '', '', 0, 0, 0, 0, 0, '', 0),
  (413, 401, 402, 413, 10, 'Actions_Values_Referred', 'Referred', '', 0, 1, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, '', '', 0, 0, 0, 402, '', '', '', '', 0, 0, 0, 0, 0, '', 0),
  (414, 401, 402, 414, 4, 'Actions_Values_ReferredBy', 'Referred By', '', 0, 1, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, '', '', 0, 0, 0, 0, '', '', '', '', 0, 0, 1, 1, 413, 'Yes', 0),
  (415, 401, 402, 415, 16, 'Actions_Values_Needs', 'Needs', '', 0, 1, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, '', '', 0, 0, 0, 403, '', '', '', '', 0, 0, 0, 0, 0, '', 0),
  (416, 401, 402, 416, 4, 'Actions_Values_Language', 'Language', '', 0, 1, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, '', '', 0, 0, 0, 0, '', '', '', '', 0, 0, 1, 1, 415, 'Interpreter', 0),
  (417, 401, 402, 417, 8, 'PatientInformation_PersonResponsibleforAccountPaymentMainMemberofMedicalAid_InjuryonDuty', 'Injury on Duty', '', 0, 1, 0, 0, 0, 1, 0, 0, 0, 0, 0, 0, 0, '', '', 0, 0, 0, 0, '', '', '', '', 0, 0, 0, 0, 0, '', 0),
  (418, 401, 401, 418, 2, 'PatientInformation_EmployerDetailsInjuryonDuty', 'Employer Details (Injury on Duty)', '', 0, 1, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, '', '', 0, 0, 0, 0, '', '', '', '', 0, 0, 0, 0, 0, '', 0),
  (419, 401, 418, 419, 4, 'PatientInformation_EmployerDetailsInjuryonDuty_Employer', 'Employer', '', 0, 1, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, '', '', 0, 0, 0, 0, '', '', '', '', 0, 0, 0, 0, 0, '', 0),
  (420, 401, 402, 420, 22, 'Actions_Values_Open', 'Open', '', 0, 1, 1, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, '', '', 0, 0, 0, 0, '', '', '', '', 401, 0, 0, 0, 0, '', 0),
  (421, 401, 402, 421, 18, 'Actions_Values_Mediswitch', 'MediSwitch', '', 0, 1, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, '', 'MediSwitch', 0, 0, 0, 0, '', '', '', '', 0, 0, 0, 0, 0, '', 0),
  (422, 401, 402, 422, 18, 'Actions_Values_Close', 'Close', '', 0, 1, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, '', 'Close', 0, 0, 0, 0, '', '', '', '', 0, 0, 0, 0, 0, '', 0),
  (423, 401, 402, 423, 18, 'Actions_Values_Debtors', 'Account', '', 0, 1, 1, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, '', 'Account', 0, 0, 0, 0, '', '', '', '', 0, 0, 0, 0, 0, '', 0),
  (424, 401, 402, 424, 18, 'Actions_Values_Sales', 'Sales', '', 0, 1, 1, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, '', 'Sales', 0, 0, 0, 0, '', '', '', '', 0, 0, 0, 0, 0, '', 0);

-- Surface 402. The child set (Age, BirthWeightkg, the mother's group) and the adult set
-- (IDPassportNumber, MobileNumber, TelephoneH / W, EmailAddress, EmployerName, Occupation) follow the
-- patient type. PostalAddress and PhysicalAddress are numbered parts (boxes 1 to 6).
INSERT INTO `pal_SurfaceField` (`recId`, `surfaceId`, `parentId`, `sequence`, `surfaceFieldTypeId`, `surfaceFieldName`, `surfaceFieldDisplay`, `placeholder`, `length`, `isActive`, `isGrid`, `isFilter`, `required`, `isAutoPostback`, `isHidden`, `isHiddenFromWizzard`, `isHiddenFromForm`, `isHiddenFromView`, `isReadOnly`, `isUnique`, `isControlled`, `controlledValue`, `controlText`, `isComparable`, `alternateView`, `defaultToCurrent`, `lookupCategory`, `relationalObject`, `relationalSurface`, `relationalFields`, `relationalValues`, `contentId`, `accessLevel`, `actionType`, `action`, `actionSource`, `actionValue`, `surfaceDateTypeId`) VALUES
  (431, 402, 0, 431, 1, 'PatientType', 'Patient Type', '', 0, 1, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, '', '', 0, 0, 0, 0, '', '', '', '', 0, 0, 0, 0, 0, '', 0),
  (432, 402, 431, 432, 2, 'PatientType_PatientType', 'Patient Type', '', 0, 1, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, '', '', 0, 0, 0, 0, '', '', '', '', 0, 0, 0, 0, 0, '', 0),
  (433, 402, 432, 433, 9, 'PatientType_PatientType_PatientType', 'Patient Type', '', 0, 1, 0, 0, 0, 1, 0, 0, 0, 0, 0, 0, 0, '', '', 0, 0, 0, 404, '', '', '', '', 0, 0, 0, 0, 0, '', 0),
  (434, 402, 0, 434, 1, 'PatientInformation', 'Patient Information', '', 0, 1, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, '', '', 0, 0, 0, 0, '', '', '', '', 0, 0, 0, 0, 0, '', 0),
  (435, 402, 434, 435, 2, 'PatientInformation_PatientDetails', 'Patient Details', '', 0, 1, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, '', '', 0, 0, 0, 0, '', '', '', '', 0, 0, 0, 0, 0, '', 0),
  (436, 402, 435, 436, 9, 'PatientInformation_PatientDetails_Title', 'Title', '', 0, 1, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, '', '', 0, 0, 0, 1, '', '', '', '', 0, 0, 0, 0, 0, '', 0),
  (437, 402, 435, 437, 4, 'PatientInformation_PatientDetails_FirstNames', 'First Names', '', 0, 1, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, '', '', 0, 0, 0, 0, '', '', '', '', 0, 0, 0, 0, 0, '', 0),
  (438, 402, 435, 438, 4, 'PatientInformation_PatientDetails_Surname', 'Surname', '', 0, 1, 1, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, '', '', 0, 0, 0, 0, '', '', '', '', 0, 0, 0, 0, 0, '', 0),
  (439, 402, 435, 439, 4, 'PatientInformation_PatientDetails_IDPassportNumber', 'ID / Passport Number', '', 0, 1, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, '', '', 0, 0, 0, 0, '', '', '', '', 0, 0, 0, 0, 0, '', 0),
  (440, 402, 435, 440, 7, 'PatientInformation_PatientDetails_DateofBirth', 'Date of Birth', '', 0, 1, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, '', '', 0, 0, 0, 0, '', '', '', '', 0, 0, 0, 0, 0, '', 0),
  (441, 402, 435, 441, 5, 'PatientInformation_PatientDetails_Age', 'Age', '', 0, 1, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, '', '', 0, 0, 0, 0, '', '', '', '', 0, 0, 0, 0, 0, '', 0),
  (442, 402, 435, 442, 4, 'PatientInformation_PatientDetails_MobileNumber', 'Mobile Number', '', 0, 1, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, '', '', 0, 0, 0, 0, '', '', '', '', 0, 0, 0, 0, 0, '', 0),
  (443, 402, 435, 443, 4, 'PatientInformation_PatientDetails_TelephoneH', 'Telephone (H)', '', 0, 1, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, '', '', 0, 0, 0, 0, '', '', '', '', 0, 0, 0, 0, 0, '', 0),
  (444, 402, 435, 444, 4, 'PatientInformation_PatientDetails_TelephoneW', 'Telephone (W)', '', 0, 1, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, '', '', 0, 0, 0, 0, '', '', '', '', 0, 0, 0, 0, 0, '', 0),
  (445, 402, 435, 445, 4, 'PatientInformation_PatientDetails_EmailAddress', 'Email Address', '', 0, 1, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, '', '', 0, 0, 0, 0, '', '', '', '', 0, 0, 0, 0, 0, '', 0),
  (446, 402, 435, 446, 15, 'PatientInformation_PatientDetails_PostalAddress', 'Postal Address', '', 0, 1, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, '', '', 0, 0, 0, 0, '', '', '', '', 0, 0, 0, 0, 0, '', 0),
  (447, 402, 435, 447, 15, 'PatientInformation_PatientDetails_PhysicalAddress', 'Physical Address', '', 0, 1, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, '', '', 0, 0, 0, 0, '', '', '', '', 0, 0, 0, 0, 0, '', 0),
  (448, 402, 435, 448, 4, 'PatientInformation_PatientDetails_EmployerName', 'Employer Name', '', 0, 1, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, '', '', 0, 0, 0, 0, '', '', '', '', 0, 0, 0, 0, 0, '', 0),
  (449, 402, 435, 449, 4, 'PatientInformation_PatientDetails_Occupation', 'Occupation', '', 0, 1, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, '', '', 0, 0, 0, 0, '', '', '', '', 0, 0, 0, 0, 0, '', 0),
  (450, 402, 435, 450, 6, 'PatientInformation_PatientDetails_BirthWeightkg', 'Birth Weight (kg)', '', 0, 1, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, '', '', 0, 0, 0, 0, '', '', '', '', 0, 0, 0, 0, 0, '', 0),
  (451, 402, 435, 451, 8, 'PatientInformation_PatientDetails_EmailSent', 'Email Sent', '', 0, 1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 0, 0, '', '', 0, 0, 0, 0, '', '', '', '', 0, 0, 0, 0, 0, '', 0),
  (452, 402, 435, 452, 18, 'PatientProfile_PatientStatus', 'Patient Status', '', 0, 1, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, '', 'Status: Pending', 0, 0, 0, 0, '', '', '', '', 0, 0, 0, 0, 0, '', 0),
  (453, 402, 434, 453, 2, 'PatientInformation_PersonResponsibleforAccountPayment', 'Person Responsible for Account Payment', '', 0, 1, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, '', '', 0, 0, 0, 0, '', '', '', '', 0, 0, 0, 0, 0, '', 0),
  (454, 402, 453, 454, 18, 'PatientInformation_PersonResponsibleforAccountPayment_CopyFromPatient', 'Copy from patient', '', 0, 1, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, '', 'Copy from patient', 0, 0, 0, 0, '', '', '', '', 0, 0, 0, 0, 0, '', 0),
  (455, 402, 453, 455, 9, 'PatientInformation_PersonResponsibleforAccountPayment_Title', 'Title', '', 0, 1, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, '', '', 0, 0, 0, 1, '', '', '', '', 0, 0, 0, 0, 0, '', 0),
  (456, 402, 453, 456, 4, 'PatientInformation_PersonResponsibleforAccountPayment_FirstNames', 'First Names', '', 0, 1, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, '', '', 0, 0, 0, 0, '', '', '', '', 0, 0, 0, 0, 0, '', 0),
  (457, 402, 453, 457, 4, 'PatientInformation_PersonResponsibleforAccountPayment_Surname', 'Surname', '', 0, 1, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, '', '', 0, 0, 0, 0, '', '', '', '', 0, 0, 0, 0, 0, '', 0),
  (458, 402, 453, 458, 4, 'PatientInformation_PersonResponsibleforAccountPayment_IDPassportNumber', 'ID / Passport Number', '', 0, 1, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, '', '', 0, 0, 0, 0, '', '', '', '', 0, 0, 0, 0, 0, '', 0),
  (459, 402, 453, 459, 7, 'PatientInformation_PersonResponsibleforAccountPayment_DateofBirth', 'Date of Birth', '', 0, 1, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, '', '', 0, 0, 0, 0, '', '', '', '', 0, 0, 0, 0, 0, '', 0),
  (460, 402, 453, 460, 4, 'PatientInformation_PersonResponsibleforAccountPayment_MobileNumber', 'Mobile Number', '', 0, 1, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, '', '', 0, 0, 0, 0, '', '', '', '', 0, 0, 0, 0, 0, '', 0),
  (461, 402, 453, 461, 4, 'PatientInformation_PersonResponsibleforAccountPayment_TelephoneH', 'Telephone (H)', '', 0, 1, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, '', '', 0, 0, 0, 0, '', '', '', '', 0, 0, 0, 0, 0, '', 0),
  (462, 402, 453, 462, 4, 'PatientInformation_PersonResponsibleforAccountPayment_TelephoneW', 'Telephone (W)', '', 0, 1, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, '', '', 0, 0, 0, 0, '', '', '', '', 0, 0, 0, 0, 0, '', 0),
  (463, 402, 453, 463, 4, 'PatientInformation_PersonResponsibleforAccountPayment_EmailAddress', 'Email Address', '', 0, 1, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, '', '', 0, 0, 0, 0, '', '', '', '', 0, 0, 0, 0, 0, '', 0),
  (464, 402, 453, 464, 15, 'PatientInformation_PersonResponsibleforAccountPayment_PostalAddress', 'Postal Address', '', 0, 1, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, '', '', 0, 0, 0, 0, '', '', '', '', 0, 0, 0, 0, 0, '', 0),
  (465, 402, 453, 465, 15, 'PatientInformation_PersonResponsibleforAccountPayment_PhysicalAddress', 'Physical Address', '', 0, 1, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, '', '', 0, 0, 0, 0, '', '', '', '', 0, 0, 0, 0, 0, '', 0),
  (466, 402, 453, 466, 4, 'PatientInformation_PersonResponsibleforAccountPayment_EmployerName', 'Employer Name', '', 0, 1, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, '', '', 0, 0, 0, 0, '', '', '', '', 0, 0, 0, 0, 0, '', 0),
  (467, 402, 453, 467, 4, 'PatientInformation_PersonResponsibleforAccountPayment_Occupation', 'Occupation', '', 0, 1, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, '', '', 0, 0, 0, 0, '', '', '', '', 0, 0, 0, 0, 0, '', 0),
  (468, 402, 434, 468, 2, 'PatientInformation_MotherDetails', 'Mother Details', '', 0, 1, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, '', '', 0, 0, 0, 0, '', '', '', '', 0, 0, 0, 0, 0, '', 0),
  (469, 402, 468, 469, 4, 'PatientInformation_MotherDetails_FirstNames', 'First Names', '', 0, 1, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, '', '', 0, 0, 0, 0, '', '', '', '', 0, 0, 0, 0, 0, '', 0),
  -- the patient's contacts (child surface PatientContacts of db/seed_children.sql): a contact saved
  -- in a new form saves the form through the bubbled SaveParentSurfaceItem
  (470, 402, 435, 470, 11, 'PatientInformation_PatientDetails_Contacts', 'Contacts', '', 0, 1, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, '', '', 0, 0, 0, 0, '', 'PatientContacts', '', '', 0, 0, 0, 0, 0, '', 0);
