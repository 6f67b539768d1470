-- Schema of the practice database (MariaDB). Loads into a fresh database:
--   mariadb <db> < db/schema.sql && mariadb <db> < db/seed.sql
-- One table per entity class o* of framework_business (Entities.cs): table = "pal_" + the class
-- name without its leading "o"; one column per property, named exactly as the property.
-- recId is the identity key. int -> INT NOT NULL DEFAULT 0, bool -> TINYINT(1) NOT NULL,
-- decimal -> DECIMAL(18,4) NOT NULL DEFAULT 0, string -> VARCHAR/TEXT NULL (NULL reads as ""),
-- DateTime -> DATETIME NULL (NULL = DateTime.MinValue). No foreign keys: the code writes 0 for "none".

SET NAMES utf8mb4;

DROP PROCEDURE IF EXISTS `sp_GetChildSurfaceData`;
DROP TABLE IF EXISTS `pal_Surface`;
DROP TABLE IF EXISTS `pal_SurfaceField`;
DROP TABLE IF EXISTS `pal_SurfaceItem`;
DROP TABLE IF EXISTS `pal_SurfaceFieldData`;
DROP TABLE IF EXISTS `pal_SurfaceFieldType`;
DROP TABLE IF EXISTS `pal_SurfaceGridOptions`;
DROP TABLE IF EXISTS `pal_SurfaceLookupCategory`;
DROP TABLE IF EXISTS `pal_SurfaceLookup`;
DROP TABLE IF EXISTS `pal_SurfaceActionType`;
DROP TABLE IF EXISTS `pal_SurfaceAction`;
DROP TABLE IF EXISTS `pal_Module`;
DROP TABLE IF EXISTS `pal_Content`;
DROP TABLE IF EXISTS `pal_Composite`;
DROP TABLE IF EXISTS `pal_Canvas`;
DROP TABLE IF EXISTS `pal_User`;
DROP TABLE IF EXISTS `pal_Setup`;
DROP TABLE IF EXISTS `pal_Template`;
DROP TABLE IF EXISTS `pal_Media`;
DROP TABLE IF EXISTS `pal_Note`;
DROP TABLE IF EXISTS `pal_NoteType`;
DROP TABLE IF EXISTS `pal_Attachment`;
DROP TABLE IF EXISTS `pal_ImageMap`;
DROP TABLE IF EXISTS `pal_CalendarEvent`;
DROP TABLE IF EXISTS `pal_CalendarEventType`;
DROP TABLE IF EXISTS `pal_CalendarStatus`;
DROP TABLE IF EXISTS `pal_CalendarRoom`;
DROP TABLE IF EXISTS `pal_MedicalPatientComplaints`;
DROP TABLE IF EXISTS `pal_MedicalPatientOverview`;
DROP TABLE IF EXISTS `pal_MedicalPatientVisitLog`;
DROP TABLE IF EXISTS `pal_MedicalPatientSubjectivesLog`;
DROP TABLE IF EXISTS `pal_MedicalPatientProcedureBooking`;
DROP TABLE IF EXISTS `pal_MedicalPatientDiagnosis`;
DROP TABLE IF EXISTS `pal_MedicalProcedure`;

CREATE TABLE `pal_Surface` (
  `recId` INT NOT NULL AUTO_INCREMENT,
  `name` VARCHAR(255) NULL,
  `surface` VARCHAR(255) NULL,
  `isActive` TINYINT(1) NOT NULL DEFAULT 0,
  `columnCount` INT NOT NULL DEFAULT 0,
  `isWizzard` TINYINT(1) NOT NULL DEFAULT 0,
  `isModal` TINYINT(1) NOT NULL DEFAULT 0,
  `linkUser` TINYINT(1) NOT NULL DEFAULT 0,
  `isDefaultToForm` TINYINT(1) NOT NULL DEFAULT 0,
  `isComparable` TINYINT(1) NOT NULL DEFAULT 0,
  `surfaceActionId` INT NOT NULL DEFAULT 0,
  PRIMARY KEY (`recId`),
  KEY ix_name (name)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE `pal_SurfaceField` (
  `recId` INT NOT NULL AUTO_INCREMENT,
  `surfaceId` INT NOT NULL DEFAULT 0,
  `parentId` INT NOT NULL DEFAULT 0,
  `sequence` INT NOT NULL DEFAULT 0,
  `surfaceFieldTypeId` INT NOT NULL DEFAULT 0,
  `surfaceFieldName` VARCHAR(500) NULL,
  `surfaceFieldDisplay` VARCHAR(500) NULL,
  `placeholder` VARCHAR(255) NULL,
  `length` INT NOT NULL DEFAULT 0,
  `isActive` TINYINT(1) NOT NULL DEFAULT 0,
  `isGrid` TINYINT(1) NOT NULL DEFAULT 0,
  `isFilter` TINYINT(1) NOT NULL DEFAULT 0,
  `required` TINYINT(1) NOT NULL DEFAULT 0,
  `isAutoPostback` TINYINT(1) NOT NULL DEFAULT 0,
  `isHidden` TINYINT(1) NOT NULL DEFAULT 0,
  `isHiddenFromWizzard` TINYINT(1) NOT NULL DEFAULT 0,
  `isHiddenFromForm` TINYINT(1) NOT NULL DEFAULT 0,
  `isHiddenFromView` TINYINT(1) NOT NULL DEFAULT 0,
  `isReadOnly` TINYINT(1) NOT NULL DEFAULT 0,
  `isUnique` TINYINT(1) NOT NULL DEFAULT 0,
  `isControlled` TINYINT(1) NOT NULL DEFAULT 0,
  `controlledValue` VARCHAR(255) NULL,
  `controlText` TEXT NULL,
  `isComparable` TINYINT(1) NOT NULL DEFAULT 0,
  `alternateView` TINYINT(1) NOT NULL DEFAULT 0,
  `defaultToCurrent` TINYINT(1) NOT NULL DEFAULT 0,
  `lookupCategory` INT NOT NULL DEFAULT 0,
  `relationalObject` VARCHAR(255) NULL,
  `relationalSurface` VARCHAR(255) NULL,
  `relationalFields` VARCHAR(255) NULL,
  `relationalValues` TEXT NULL,
  `contentId` INT NOT NULL DEFAULT 0,
  `accessLevel` INT NOT NULL DEFAULT 0,
  `actionType` INT NOT NULL DEFAULT 0,
  `action` INT NOT NULL DEFAULT 0,
  `actionSource` INT NOT NULL DEFAULT 0,
  `actionValue` VARCHAR(255) NULL,
  `surfaceDateTypeId` INT NOT NULL DEFAULT 0,
  PRIMARY KEY (`recId`),
  KEY ix_surface (surfaceId, sequence),
  KEY ix_name (surfaceFieldName),
  KEY ix_parent (parentId)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE `pal_SurfaceItem` (
  `recId` INT NOT NULL AUTO_INCREMENT,
  `surfaceId` INT NOT NULL DEFAULT 0,
  `createdBy` INT NOT NULL DEFAULT 0,
  `dateCreated` DATETIME NULL,
  `updatedBy` INT NOT NULL DEFAULT 0,
  `dateUpdated` DATETIME NULL,
  `isActive` TINYINT(1) NOT NULL DEFAULT 0,
  `isDeleted` TINYINT(1) NOT NULL DEFAULT 0,
  `isWizardCompleted` TINYINT(1) NOT NULL DEFAULT 0,
  `lastTabCompleted` INT NOT NULL DEFAULT 0,
  `userLink` INT NOT NULL DEFAULT 0,
  PRIMARY KEY (`recId`),
  KEY ix_surface (surfaceId)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE `pal_SurfaceFieldData` (
  `recId` INT NOT NULL AUTO_INCREMENT,
  `surfaceId` INT NOT NULL DEFAULT 0,
  `surfaceItemId` INT NOT NULL DEFAULT 0,
  `surfaceFieldID` INT NOT NULL DEFAULT 0,
  `surfaceFieldValueChar` TEXT NULL,
  `surfaceFieldValueNum` INT NOT NULL DEFAULT 0,
  `surfaceFieldValueDecimal` DECIMAL(18,4) NOT NULL DEFAULT 0,
  `surfaceFieldValueDate` DATETIME NULL,
  `surfaceFieldValueBool` TINYINT(1) NOT NULL DEFAULT 0,
  `surfaceFieldLookupID` INT NOT NULL DEFAULT 0,
  `isActive` TINYINT(1) NOT NULL DEFAULT 1,
  PRIMARY KEY (`recId`),
  KEY ix_item (surfaceItemId, surfaceFieldID),
  KEY ix_field (surfaceFieldID, surfaceFieldValueNum)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE `pal_SurfaceFieldType` (
  `recId` INT NOT NULL AUTO_INCREMENT,
  `surfaceFieldType` VARCHAR(255) NULL,
  `isActive` TINYINT(1) NOT NULL DEFAULT 0,
  PRIMARY KEY (`recId`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE `pal_SurfaceGridOptions` (
  `recId` INT NOT NULL AUTO_INCREMENT,
  `surfaceId` INT NOT NULL DEFAULT 0,
  `pagingCount` INT NOT NULL DEFAULT 0,
  `surfaceGridEditTypeId` INT NOT NULL DEFAULT 0,
  `isTabbed` TINYINT(1) NOT NULL DEFAULT 0,
  PRIMARY KEY (`recId`),
  KEY ix_surface (surfaceId)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE `pal_SurfaceLookupCategory` (
  `recId` INT NOT NULL AUTO_INCREMENT,
  `lookupCategory` VARCHAR(255) NULL,
  `isActive` TINYINT(1) NOT NULL DEFAULT 0,
  PRIMARY KEY (`recId`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE `pal_SurfaceLookup` (
  `recId` INT NOT NULL AUTO_INCREMENT,
  `categoryId` INT NOT NULL DEFAULT 0,
  `display` VARCHAR(500) NULL,
  `customCode` VARCHAR(255) NULL,
  `wantsReason` TINYINT(1) NOT NULL DEFAULT 0,
  PRIMARY KEY (`recId`),
  KEY ix_category (categoryId)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE `pal_SurfaceActionType` (
  `recId` INT NOT NULL AUTO_INCREMENT,
  `actionType` VARCHAR(255) NULL,
  `isActive` TINYINT(1) NOT NULL DEFAULT 0,
  PRIMARY KEY (`recId`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE `pal_SurfaceAction` (
  `recId` INT NOT NULL AUTO_INCREMENT,
  `actionType` INT NOT NULL DEFAULT 0,
  `action` VARCHAR(255) NULL,
  `isActive` TINYINT(1) NOT NULL DEFAULT 0,
  PRIMARY KEY (`recId`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE `pal_Module` (
  `recId` INT NOT NULL AUTO_INCREMENT,
  `module` VARCHAR(255) NULL,
  `control` VARCHAR(255) NULL,
  `objectName` VARCHAR(255) NULL,
  `valueField` VARCHAR(255) NULL,
  `displayField` VARCHAR(255) NULL,
  `isActive` TINYINT(1) NOT NULL DEFAULT 0,
  `isPicklist` TINYINT(1) NOT NULL DEFAULT 0,
  PRIMARY KEY (`recId`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE `pal_Content` (
  `recId` INT NOT NULL AUTO_INCREMENT,
  `title` VARCHAR(255) NULL,
  `contentHTML` TEXT NULL,
  `isActive` TINYINT(1) NOT NULL DEFAULT 0,
  PRIMARY KEY (`recId`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE `pal_Composite` (
  `recId` INT NOT NULL AUTO_INCREMENT,
  `composite` VARCHAR(255) NULL,
  `canvasId` INT NOT NULL DEFAULT 0,
  PRIMARY KEY (`recId`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE `pal_Canvas` (
  `recId` INT NOT NULL AUTO_INCREMENT,
  `name` VARCHAR(255) NULL,
  PRIMARY KEY (`recId`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE `pal_User` (
  `recId` INT NOT NULL AUTO_INCREMENT,
  `name` VARCHAR(255) NULL,
  `userDisplay` VARCHAR(255) NULL,
  `email` VARCHAR(255) NULL,
  `userType` INT NOT NULL DEFAULT 0,
  `customerCode` VARCHAR(255) NULL,
  `isActive` TINYINT(1) NOT NULL DEFAULT 0,
  PRIMARY KEY (`recId`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE `pal_Setup` (
  `recId` INT NOT NULL AUTO_INCREMENT,
  `code` VARCHAR(255) NULL,
  `vatRegistered` TINYINT(1) NOT NULL DEFAULT 0,
  `vatRate` DECIMAL(18,4) NOT NULL DEFAULT 0,
  PRIMARY KEY (`recId`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE `pal_Template` (
  `recId` INT NOT NULL AUTO_INCREMENT,
  `templateTypeId` INT NOT NULL DEFAULT 0,
  `templateName` VARCHAR(255) NULL,
  `templateContent` TEXT NULL,
  PRIMARY KEY (`recId`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE `pal_Media` (
  `recId` INT NOT NULL AUTO_INCREMENT,
  `isActive` TINYINT(1) NOT NULL DEFAULT 0,
  `isFeatured` TINYINT(1) NOT NULL DEFAULT 0,
  `dateAdded` DATETIME NULL,
  `title` VARCHAR(255) NULL,
  PRIMARY KEY (`recId`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE `pal_Note` (
  `recId` INT NOT NULL AUTO_INCREMENT,
  `moduleId` INT NOT NULL DEFAULT 0,
  `entityId` INT NOT NULL DEFAULT 0,
  `typeId` INT NOT NULL DEFAULT 0,
  `title` VARCHAR(255) NULL,
  `caption` TEXT NULL,
  `customValue` TEXT NULL,
  `fieldName` VARCHAR(255) NULL,
  `isActive` TINYINT(1) NOT NULL DEFAULT 0,
  `dateSaved` DATETIME NULL,
  `userIdSaved` INT NOT NULL DEFAULT 0,
  PRIMARY KEY (`recId`),
  KEY ix_entity (moduleId, entityId)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE `pal_NoteType` (
  `recId` INT NOT NULL AUTO_INCREMENT,
  `customItem` VARCHAR(255) NULL,
  PRIMARY KEY (`recId`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE `pal_Attachment` (
  `recId` INT NOT NULL AUTO_INCREMENT,
  `moduleId` INT NOT NULL DEFAULT 0,
  `entityId` INT NOT NULL DEFAULT 0,
  `fieldName` VARCHAR(255) NULL,
  `typeId` INT NOT NULL DEFAULT 0,
  `folderName` VARCHAR(500) NULL,
  `fileName` VARCHAR(500) NULL,
  `display` VARCHAR(500) NULL,
  `sourcePath` VARCHAR(500) NULL,
  `isActive` TINYINT(1) NOT NULL DEFAULT 0,
  `dateSaved` DATETIME NULL,
  `userIdSaved` INT NOT NULL DEFAULT 0,
  `dateUpdated` DATETIME NULL,
  `userIdUpdated` INT NOT NULL DEFAULT 0,
  PRIMARY KEY (`recId`),
  KEY ix_entity (moduleId, entityId)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE `pal_ImageMap` (
  `recId` INT NOT NULL AUTO_INCREMENT,
  `surfaceItemId` INT NOT NULL DEFAULT 0,
  `isActive` TINYINT(1) NOT NULL DEFAULT 0,
  PRIMARY KEY (`recId`),
  KEY ix_item (surfaceItemId)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE `pal_CalendarEvent` (
  `recId` INT NOT NULL AUTO_INCREMENT,
  `calendarId` INT NOT NULL DEFAULT 0,
  `customerId` INT NOT NULL DEFAULT 0,
  `calendarEventTypeId` INT NOT NULL DEFAULT 0,
  `calendarRoomId` INT NOT NULL DEFAULT 0,
  `calendarRoomOther` VARCHAR(255) NULL,
  `statusId` INT NOT NULL DEFAULT 0,
  `subject` VARCHAR(255) NULL,
  `start` DATETIME NULL,
  `end` DATETIME NULL,
  `recurrenceRule` TEXT NULL,
  `recurrenceParentId` INT NOT NULL DEFAULT 0,
  `users` TEXT NULL,
  `isEmailReminder` TINYINT(1) NOT NULL DEFAULT 0,
  `emailReminderMin` INT NOT NULL DEFAULT 0,
  `dateSaved` DATETIME NULL,
  `userIdSaved` INT NOT NULL DEFAULT 0,
  `dateUpdated` DATETIME NULL,
  `userIdUpdated` INT NOT NULL DEFAULT 0,
  PRIMARY KEY (`recId`),
  KEY ix_parent (recurrenceParentId)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE `pal_CalendarEventType` (
  `recId` INT NOT NULL AUTO_INCREMENT,
  `name` VARCHAR(255) NULL,
  `isActive` TINYINT(1) NOT NULL DEFAULT 0,
  `interval` INT NOT NULL DEFAULT 0,
  PRIMARY KEY (`recId`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE `pal_CalendarStatus` (
  `recId` INT NOT NULL AUTO_INCREMENT,
  `status` VARCHAR(255) NULL,
  `isActive` TINYINT(1) NOT NULL DEFAULT 0,
  PRIMARY KEY (`recId`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE `pal_CalendarRoom` (
  `recId` INT NOT NULL AUTO_INCREMENT,
  `name` VARCHAR(255) NULL,
  `isActive` TINYINT(1) NOT NULL DEFAULT 0,
  `calendarEventTypes` TEXT NULL,
  PRIMARY KEY (`recId`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE `pal_MedicalPatientComplaints` (
  `recId` INT NOT NULL AUTO_INCREMENT,
  `surfaceItemId` INT NOT NULL DEFAULT 0,
  `visitReason` TEXT NULL,
  `complaint` TEXT NULL,
  `complaintAge` TEXT NULL,
  `worstTime` TEXT NULL,
  `painLevel` INT NOT NULL DEFAULT 0,
  `discomfortTypes` TEXT NULL,
  `discomfortFrequency` TEXT NULL,
  `discomfortIncrease` TEXT NULL,
  `discomfortDecrease` TEXT NULL,
  `isInjuryRelated` TINYINT(1) NOT NULL DEFAULT 0,
  `injuryDetails` TEXT NULL,
  `isAccidentRelated` TINYINT(1) NOT NULL DEFAULT 0,
  `spinalInjuryDetails` TEXT NULL,
  `otherDrVisited` TINYINT(1) NOT NULL DEFAULT 0,
  `otherDrDetails` TEXT NULL,
  `isPastProblem` TINYINT(1) NOT NULL DEFAULT 0,
  `pastProblemDetails` TEXT NULL,
  `pastProblemTreated` TINYINT(1) NOT NULL DEFAULT 0,
  `pastProblemTreatment` TEXT NULL,
  `pastProblemTreatmentAge` TEXT NULL,
  `pastProblemTreatmentProvider` TEXT NULL,
  `pastProblemTreatmentResults` TEXT NULL,
  `complaintNotes` TEXT NULL,
  `bodyMap` TEXT NULL,
  `isActive` TINYINT(1) NOT NULL DEFAULT 1,
  `dateCreated` DATETIME NULL,
  `createdBy` INT NOT NULL DEFAULT 0,
  `dateUpdated` DATETIME NULL,
  `updatedBy` INT NOT NULL DEFAULT 0,
  PRIMARY KEY (`recId`),
  KEY ix_item (surfaceItemId)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE `pal_MedicalPatientOverview` (
  `recId` INT NOT NULL AUTO_INCREMENT,
  `surfaceItemId` INT NOT NULL DEFAULT 0,
  `limitation` TEXT NULL,
  PRIMARY KEY (`recId`),
  KEY ix_item (surfaceItemId)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE `pal_MedicalPatientVisitLog` (
  `recId` INT NOT NULL AUTO_INCREMENT,
  `surfaceItemId` INT NOT NULL DEFAULT 0,
  `signInDate` DATETIME NULL,
  `signOutDate` DATETIME NULL,
  `note` TEXT NULL,
  PRIMARY KEY (`recId`),
  KEY ix_item (surfaceItemId, signInDate)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE `pal_MedicalPatientSubjectivesLog` (
  `recId` INT NOT NULL AUTO_INCREMENT,
  `visitLogId` INT NOT NULL DEFAULT 0,
  `complaintId` INT NOT NULL DEFAULT 0,
  `score` INT NOT NULL DEFAULT 0,
  PRIMARY KEY (`recId`),
  KEY ix_visit (visitLogId)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE `pal_MedicalPatientProcedureBooking` (
  `recId` INT NOT NULL AUTO_INCREMENT,
  `surfaceItemId` INT NOT NULL DEFAULT 0,
  `procedureId` INT NOT NULL DEFAULT 0,
  `procedureQty` INT NOT NULL DEFAULT 0,
  `dateSaved` DATETIME NULL,
  `userIdSaved` INT NOT NULL DEFAULT 0,
  PRIMARY KEY (`recId`),
  KEY ix_item (surfaceItemId)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE `pal_MedicalPatientDiagnosis` (
  `recId` INT NOT NULL AUTO_INCREMENT,
  `surfaceItemId` INT NOT NULL DEFAULT 0,
  PRIMARY KEY (`recId`),
  KEY ix_item (surfaceItemId)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE `pal_MedicalProcedure` (
  `recId` INT NOT NULL AUTO_INCREMENT,
  `code` VARCHAR(255) NULL,
  `description` TEXT NULL,
  `procedureAbbreviation` VARCHAR(255) NULL,
  `codeType` INT NOT NULL DEFAULT 0,
  `macroProcedures` TEXT NULL,
  `nonSurgical` TINYINT(1) NOT NULL DEFAULT 0,
  PRIMARY KEY (`recId`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- sp_GetChildSurfaceData: the child items of a parent item, as the child surface's grid shows them.
--   SurfaceID            the child surface (pal_Surface.recId)
--   ParentSurfaceItemId  the parent item's recId; 0 selects the template items
--   RowLimit             > 0: only the newest RowLimit items; 0 or NULL: all
-- Items: pal_SurfaceItem rows of the surface that are not deleted (drafts included) whose value of
-- the field named exactly 'ParentSurfaceItemId' (pal_SurfaceFieldData.surfaceFieldValueNum) equals
-- ParentSurfaceItemId; an item with no such value counts as 0. Newest (highest recId) first.
-- Columns: itemID (INT); one column per active field of the surface, named by its surfaceFieldName,
-- in sequence order (a second field of the same name gets no column), holding the value as shown
-- to a user: numbers as digits, decimals and currency as 0.## (or their text when it did not
-- parse), dates dd/MM/yyyy, check boxes True/False, lookups by their display text (an
-- object-bound list: the stored text), multi choices as "a, b", everything else the stored text,
-- "" when the item has no value (check boxes "False"); then the item's isActive (false = draft) and
-- isWizardCompleted. The same rows as xData's surface tables, by the field type ids of pNums.FieldType
-- (5 number, 6 decimal, 14 currency, 7 date, 8 check box, 9 drop-down, 10 radio list,
-- 12 multi-select, 16 check-box group).
DELIMITER //
CREATE PROCEDURE `sp_GetChildSurfaceData`(IN SurfaceID INT, IN ParentSurfaceItemId INT, IN RowLimit INT)
BEGIN
  DECLARE vSurface INT DEFAULT 0;
  DECLARE vParent INT DEFAULT 0;
  DECLARE vLimit BIGINT UNSIGNED DEFAULT 18446744073709551615;
  DECLARE vColumns LONGTEXT DEFAULT '';
  DECLARE vItemColumns TEXT DEFAULT '';

  SET vSurface = IFNULL(SurfaceID, 0);
  SET vParent = IFNULL(ParentSurfaceItemId, 0);
  IF IFNULL(RowLimit, 0) > 0 THEN
    SET vLimit = RowLimit;
  END IF;

  -- the items
  DROP TEMPORARY TABLE IF EXISTS tmp_childItems;
  CREATE TEMPORARY TABLE tmp_childItems AS
    SELECT si.recId, si.isActive, si.isWizardCompleted
      FROM pal_SurfaceItem si
     WHERE si.surfaceId = vSurface
       AND si.isDeleted = 0
       AND IFNULL((SELECT d.surfaceFieldValueNum
                     FROM pal_SurfaceFieldData d
                     JOIN pal_SurfaceField pf ON pf.recId = d.surfaceFieldID
                    WHERE d.surfaceItemId = si.recId
                      AND pf.surfaceId = si.surfaceId
                      AND pf.surfaceFieldName = 'ParentSurfaceItemId'
                    ORDER BY d.recId
                    LIMIT 1), 0) = vParent
     ORDER BY si.recId DESC
     LIMIT vLimit;

  -- their values as shown (the first stored row of each field)
  DROP TEMPORARY TABLE IF EXISTS tmp_childValues;
  CREATE TEMPORARY TABLE tmp_childValues AS
    SELECT d.surfaceItemId, d.surfaceFieldID,
           CASE
             WHEN f.surfaceFieldTypeId = 5 THEN
               CAST(d.surfaceFieldValueNum AS CHAR)
             WHEN f.surfaceFieldTypeId IN (6, 14) THEN
               IF(IFNULL(d.surfaceFieldValueChar, '') <> '', d.surfaceFieldValueChar,
                  TRIM(TRAILING '.' FROM TRIM(TRAILING '0' FROM CAST(ROUND(d.surfaceFieldValueDecimal, 2) AS CHAR))))
             WHEN f.surfaceFieldTypeId = 7 THEN
               IFNULL(DATE_FORMAT(d.surfaceFieldValueDate, '%d/%m/%Y'), '')
             WHEN f.surfaceFieldTypeId = 8 THEN
               IF(d.surfaceFieldValueBool <> 0, 'True', 'False')
             WHEN f.surfaceFieldTypeId IN (9, 10) THEN
               IF(IFNULL(f.relationalObject, '') NOT IN ('', '0'), IFNULL(d.surfaceFieldValueChar, ''),
                  IFNULL((SELECT l.display FROM pal_SurfaceLookup l WHERE l.recId = d.surfaceFieldLookupID), ''))
             WHEN f.surfaceFieldTypeId = 12 THEN
               -- "3,7,12"
               IFNULL((SELECT GROUP_CONCAT(l.display ORDER BY FIND_IN_SET(l.recId, REPLACE(IFNULL(d.surfaceFieldValueChar, ''), ' ', '')) SEPARATOR ', ')
                         FROM pal_SurfaceLookup l
                        WHERE FIND_IN_SET(l.recId, REPLACE(IFNULL(d.surfaceFieldValueChar, ''), ' ', '')) > 0), '')
             WHEN f.surfaceFieldTypeId = 16 THEN
               -- "4~R~text~|~9~R~~|~": the ids before each ~R~
               IFNULL((SELECT GROUP_CONCAT(l.display ORDER BY FIND_IN_SET(l.recId, REPLACE(REGEXP_REPLACE(IFNULL(d.surfaceFieldValueChar, ''), '(?s)~R~.*?(~[|]~|$)', ','), '~|~', ',')) SEPARATOR ', ')
                         FROM pal_SurfaceLookup l
                        WHERE FIND_IN_SET(l.recId, REPLACE(REGEXP_REPLACE(IFNULL(d.surfaceFieldValueChar, ''), '(?s)~R~.*?(~[|]~|$)', ','), '~|~', ',')) > 0), '')
             ELSE
               IFNULL(d.surfaceFieldValueChar, '')
           END AS shown
      FROM pal_SurfaceFieldData d
      JOIN tmp_childItems i ON i.recId = d.surfaceItemId
      JOIN pal_SurfaceField f ON f.recId = d.surfaceFieldID
     WHERE NOT EXISTS (SELECT 1 FROM pal_SurfaceFieldData d2
                        WHERE d2.surfaceItemId = d.surfaceItemId
                          AND d2.surfaceFieldID = d.surfaceFieldID
                          AND d2.recId < d.recId);

  -- one column per active field, the first of each name
  SET SESSION group_concat_max_len = 16777216;
  SELECT IFNULL(GROUP_CONCAT(CONCAT(', IFNULL(MAX(CASE WHEN v.surfaceFieldID = ', f.recId, ' THEN v.shown END), ',
                                    IF(f.surfaceFieldTypeId = 8, '''False''', ''''''),
                                    ') AS `', REPLACE(f.surfaceFieldName, '`', '``'), '`')
                             ORDER BY f.sequence, f.recId SEPARATOR ''), '')
    INTO vColumns
    FROM pal_SurfaceField f
   WHERE f.surfaceId = vSurface
     AND f.isActive = 1
     AND IFNULL(f.surfaceFieldName, '') NOT IN ('', 'itemID')
     AND NOT EXISTS (SELECT 1 FROM pal_SurfaceField f2
                      WHERE f2.surfaceId = f.surfaceId
                        AND f2.isActive = 1
                        AND f2.surfaceFieldName = f.surfaceFieldName
                        AND (f2.sequence < f.sequence OR (f2.sequence = f.sequence AND f2.recId < f.recId)));

  IF NOT EXISTS (SELECT 1 FROM pal_SurfaceField f WHERE f.surfaceId = vSurface AND f.isActive = 1 AND f.surfaceFieldName = 'isActive') THEN
    SET vItemColumns = CONCAT(vItemColumns, ', i.isActive');
  END IF;
  IF NOT EXISTS (SELECT 1 FROM pal_SurfaceField f WHERE f.surfaceId = vSurface AND f.isActive = 1 AND f.surfaceFieldName = 'isWizardCompleted') THEN
    SET vItemColumns = CONCAT(vItemColumns, ', i.isWizardCompleted');
  END IF;

  SET @sp_GetChildSurfaceData = CONCAT('SELECT i.recId AS itemID', vColumns, vItemColumns,
                                       ' FROM tmp_childItems i LEFT JOIN tmp_childValues v ON v.surfaceItemId = i.recId',
                                       ' GROUP BY i.recId, i.isActive, i.isWizardCompleted ORDER BY i.recId DESC');
  PREPARE childStatement FROM @sp_GetChildSurfaceData;
  EXECUTE childStatement;
  DEALLOCATE PREPARE childStatement;

  DROP TEMPORARY TABLE IF EXISTS tmp_childValues;
  DROP TEMPORARY TABLE IF EXISTS tmp_childItems;
END //
DELIMITER ;
