-- Rows for the module screens (module controls signin, medicalPatientSignin, mediaFeatured,
-- calendarEvent), loaded after db/seed.sql. The canvas page /pages/<module> hosts the control of
-- the active pal_Module row of that name (~/controls/ + control), with ID = objectName.

SET NAMES utf8mb4;

INSERT INTO `pal_Module` (`recId`, `module`, `objectName`, `control`, `isActive`) VALUES
  (201, 'signin',               'signin',               'module/signin.ascx',               1),
  (202, 'medicalPatientSignin', 'medicalPatientSignin', 'module/medicalPatientSignin.ascx', 1),
  (203, 'mediaFeatured',        'mediaFeatured',        'module/mediaFeatured.ascx',        1),
  (204, 'calendarEvent',        'calendarEvent',        'module/calendarEvent.ascx',        1);

-- mediaFeatured lists the active, featured media, newest first: 201 and 202 are listed (202
-- first), 203 (not active) and 204 (not featured) are not.
INSERT INTO `pal_Media` (`recId`, `title`, `isActive`, `isFeatured`, `dateAdded`) VALUES
  (201, 'Back care at the office desk', 1, 1, '2024-03-01 09:00:00'),
  (202, 'Stretches for runners',        1, 1, '2024-05-10 09:00:00'),
  (203, 'Old clinic tour',              0, 1, '2023-01-15 09:00:00'),
  (204, 'Practice opening hours',       1, 0, '2024-06-01 09:00:00');

-- calendarEvent: event types (interval in minutes; over 60 makes an event all-day), statuses, and
-- rooms (calendarEventTypes: comma list of the event types a room allows, '' = all). The events'
-- calendarId needs no row: no table holds calendars (xCalendar.GetUsersForCalendar ignores it).
INSERT INTO `pal_CalendarEventType` (`recId`, `name`, `interval`, `isActive`) VALUES
  (201, 'Consultation', 30, 1),
  (202, 'Treatment', 60, 1),
  (203, 'Workshop', 480, 1);

INSERT INTO `pal_CalendarStatus` (`recId`, `status`, `isActive`) VALUES
  (201, 'Booked', 1),
  (202, 'Confirmed', 1),
  (203, 'Cancelled', 1);

INSERT INTO `pal_CalendarRoom` (`recId`, `name`, `calendarEventTypes`, `isActive`) VALUES
  (201, 'Reception room', '', 1),
  (202, 'Treatment room', '202', 1);

-- The sign-in screens' patient: one item of the PatientProfile surface (surface 1 of
-- db/seed_surface.sql, loaded after this file) with its patient number (field 6; 1000 is the
-- number field's last issued number, so new patients get others), date of birth (field 7) and
-- mobile number (field 10), and its complaints: two active (one pain-level row each at sign-in)
-- and one no longer active.
INSERT INTO `pal_SurfaceItem` (`recId`, `surfaceId`, `createdBy`, `dateCreated`, `isActive`, `isDeleted`, `isWizardCompleted`) VALUES
  (201, 1, 7, '2024-01-10 10:00:00', 1, 0, 1);

INSERT INTO `pal_SurfaceFieldData` (`recId`, `surfaceId`, `surfaceItemId`, `surfaceFieldID`, `surfaceFieldValueChar`, `surfaceFieldValueNum`, `surfaceFieldValueDate`, `isActive`) VALUES
  (201, 1, 201, 6, '', 1000, NULL, 1),
  (202, 1, 201, 7, '', 0, '1980-02-14 00:00:00', 1),
  (203, 1, 201, 10, '0821234567', 0, NULL, 1);

INSERT INTO `pal_MedicalPatientComplaints` (`recId`, `surfaceItemId`, `complaint`, `painLevel`, `isActive`) VALUES
  (201, 201, 'Lower back pain', 6, 1),
  (202, 201, 'Neck stiffness', 4, 1),
  (203, 201, 'Old ankle sprain', 2, 0);
