namespace framework_business
{
    /// <summary>
    /// The ids the code names. Each enum's values are stored in the database (surfaceFieldTypeId,
    /// userType, moduleId, typeId …), and the seed (db/seed.sql) uses the same numbers.
    /// </summary>
    public static class pNums
    {
        #region FieldType
        /// <summary>
        /// oSurfaceField.surfaceFieldTypeId = pal_SurfaceFieldType.recId: one id per field role.
        /// Names that share a switch in the code keep different ids; where such a pair would
        /// otherwise be one role, the second name has an id of its own (Hidden, Varchar,
        /// SingleCheck, Composite, txtEmail).
        /// </summary>
        public enum FieldType
        {
            // the top container of a form
            Tab = 1,
            // a container inside a tab
            Group = 2,
            // another top container
            Section = 3,
            // text box (surfaceFieldValueChar)
            Text = 4,
            // whole number (surfaceFieldValueNum)
            Number = 5,
            // decimal (surfaceFieldValueDecimal)
            Decimal = 6,
            // date (surfaceFieldValueDate)
            Date = 7,
            // check box (surfaceFieldValueBool)
            Checkbox = 8,
            // drop-down list of lookups (surfaceFieldLookupID; reason text in surfaceFieldValueChar)
            DropDown = 9,
            // radio list of lookups (surfaceFieldLookupID; reason text in surfaceFieldValueChar)
            RadioButtonList = 10,
            // child surface grid (relationalSurface = the child surface's name)
            Children = 11,
            // multi-select list of lookups ("3,7,12" in surfaceFieldValueChar)
            MultiSelect = 12,
            // display of a field of another surface (relationalSurface, relationalFields)
            LookupRelates = 13,
            // currency (surfaceFieldValueDecimal, or the text when it does not parse)
            Currency = 14,
            // numbered parts: several boxes kept as "~1~a~|~~2~b…" in surfaceFieldValueChar
            txtMultiple = 15,
            // check-box group of lookups ("4~R~text~|~9~R~~|~" in surfaceFieldValueChar)
            CheckBoxList = 16,
            // image upload (file name in surfaceFieldValueChar)
            Image = 17,
            Button = 18,
            // module control (oSurfaceField.controlledValue = pal_Module.recId)
            ControlledLink = 19,
            // content block (contentId = pal_Content.recId)
            Content = 20,
            // text area (surfaceFieldValueChar)
            Note = 21,

            // apart because they share a switch with a name of the roles above
            Composite = 22,                 // link to a canvas: contentId = pal_Canvas.recId
            Hidden = 23,                    // switch with Text
            Varchar = 24,                   // switch with Text
            SingleCheck = 25,               // switch with Checkbox
            txtEmail = 26,                  // switch with Text

            // single roles
            FlashPlayer = 27,
            Attachment = 28,
            Notes = 29,
            Item_Title = 30,
            WebMethod = 31,
            PopupPanel = 32,
            LocationLink = 33,
            InternetAddress = 34,
            SurfaceNavigation = 35,
            Map = 36,
            Placeholder = 37,
            Address = 38,
            Slug = 39
        }
        #endregion

        #region UserType
        /// <summary>
        /// oUser.userType, compared with &lt;, &gt;, &gt;= and with oSurfaceField.accessLevel:
        /// retrict is the lowest (only it gets the wizard-only view; above it sees the user-link
        /// picker); Member (self registration) and the types below BranchAdministrator are not
        /// sent back to the grid after finishing a wizard; the designer checks are "&gt; Staff",
        /// so only Admin sees the designer.
        /// </summary>
        public enum UserType
        {
            retrict = 1,
            Patient = 2,
            regUser = 3,
            Member = 4,
            Client = 5,
            BranchAdministrator = 6,
            Staff = 7,
            Admin = 8
        }
        #endregion

        #region Module
        /// <summary>
        /// pal_Module.recId (Patients: the module whose control is the surface template) and the
        /// moduleId of notes and attachments (surfaceApp: on a surface item; notes: on a note).
        /// </summary>
        public enum Module
        {
            Patients = 1,
            surfaceApp = 10,
            notes = 17
        }
        #endregion

        #region NoteType
        /// <summary>oNote.typeId = pal_NoteType.recId.</summary>
        public enum NoteType
        {
            Note = 1,
            Patient_Admin_Note = 2,
            Patient_Item_Created = 3,
            SurfaceAction = 4
        }
        #endregion

        #region PatientType
        /// <summary>Session["PatientType"]: the patient type chosen on the form.</summary>
        public enum PatientType
        {
            Adult = 1,
            Child = 2
        }
        #endregion

        #region AttachmentType
        /// <summary>oAttachment.typeId.</summary>
        public enum AttachmentType
        {
            Image = 1,
            File = 2
        }
        #endregion

        #region SurfaceGridEditType
        /// <summary>
        /// oSurfaceGridOptions.surfaceGridEditTypeId: 1 the form (a modal, or the child surface's
        /// own form; the default when a surface has no grid options), 2 one row of the grid, 3 the
        /// whole grid.
        /// </summary>
        public enum SurfaceGridEditType
        {
            Form = 1,
            Row = 2,
            Grid = 3
        }
        #endregion

        #region ActionType
        /// <summary>oSurfaceField.actionType = pal_SurfaceActionType.recId.</summary>
        public enum ActionType
        {
            ToggleViewing = 1
        }
        #endregion

        #region TemplateType
        /// <summary>oTemplate.templateTypeId.</summary>
        public enum TemplateType
        {
            Email = 1
        }
        #endregion

        #region SurfaceDateType
        /// <summary>oSurfaceField.surfaceDateTypeId: 0 a full date, month a month and year.</summary>
        public enum SurfaceDateType
        {
            month = 1
        }
        #endregion
    }
}
