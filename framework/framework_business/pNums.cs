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
        /// oSurfaceField.surfaceFieldTypeId = pal_SurfaceFieldType.recId. The surface's files each
        /// name the same field kinds in their own words, so there is one id per role and the other
        /// names are aliases of it (the file that uses each name is noted). Names that share a
        /// switch in the code keep different ids; where such a pair would otherwise be one role,
        /// the second name has an id of its own (Hidden, Varchar, SingleCheck, Composite).
        /// Fixed by the code: Date = 7, the child-surface grid = 11, the related-field display =
        /// 13, the note (text area) = 21.
        /// </summary>
        public enum FieldType
        {
            // 1 tab: the top container of a form
            Tab = 1,
            tab = Tab,                      // surface.4
            Label = Tab,                    // surface.13, surface.5
            Column = Tab,                   // surface.2
            SurfaceTabStop = Tab,           // surface.11
            Title = Tab,                    // surface.7 (grid tabs)

            // 2 group: a container inside a tab
            Group = 2,
            group = Group,                  // surface.4
            TextList = Group,               // surface.13
            Paragraph = Group,              // surface.5
            UPDATEPANEL = Group,            // controls_surface_surface

            // 3 section: another top container
            Section = 3,
            medicalTab = Section,           // surface.4

            // 4 text box (surfaceFieldValueChar)
            Text = 4,
            text = Text,                    // surface.4
            InputText = Text,               // surface.5
            TextBox = Text,                 // surface.3, .7, .8
            Char = Text,                    // surface.2
            String = Text,                  // surface.11
            txt = Text,                     // controls_surface_surface.2

            // 5 whole number (surfaceFieldValueNum)
            Number = 5,
            number = Number,                // surface.4
            InputNumber = Number,           // surface.5
            TextBoxDigit = Number,          // surface.3
            Numeric = Number,               // surface.2, .13
            NumberGeneral = Number,         // surface.6
            Integer = Number,               // surface.11
            txtNum = Number,                // controls_surface_surface.2

            // 6 decimal (surfaceFieldValueDecimal)
            Decimal = 6,
            textDecimal = Decimal,          // surface.4
            InputDecimal = Decimal,         // surface.5

            // 7 date (surfaceFieldValueDate)
            Date = 7,
            datepicker = Date,              // surface.4
            DateInput = Date,               // surface.5
            TextBoxDate = Date,             // surface.3
            DateTime = Date,                // surface.8
            txtDate = Date,                 // controls_surface_surface.2

            // 8 check box (surfaceFieldValueBool)
            Checkbox = 8,
            checkbox = Checkbox,            // surface.4
            CheckBox = Checkbox,            // surface.3, .5
            Boolean = Checkbox,             // surface.2, .6
            chk = Checkbox,                 // controls_surface_surface.2

            // 9 drop-down list of lookups (surfaceFieldLookupID; reason text in surfaceFieldValueChar)
            DropDown = 9,
            dropdown = DropDown,            // surface.4
            DropDownList = DropDown,        // surface.3, .5
            Lookup_v = DropDown,            // surface.2
            ddl = DropDown,                 // controls_surface_surface.2
            Picklist = DropDown,            // surface.13

            // 10 radio list of lookups (surfaceFieldLookupID; reason text in surfaceFieldValueChar)
            RadioButtonList = 10,
            radiolist = RadioButtonList,    // surface.4
            Lookup = RadioButtonList,       // surface.2, .3, .6, .7
            rbl = RadioButtonList,          // controls_surface_surface.2
            RadioButton = RadioButtonList,  // surface.13

            // 11 child surface grid (relationalSurface = the child surface's name)
            GRID = 11,
            multiselectretrieve = GRID,     // surface.4
            Children = GRID,                // surface.2
            SurfaceApp = GRID,              // surface
            Relational = GRID,              // surface.13

            // 12 multi-select list of lookups ("3,7,12" in surfaceFieldValueChar)
            MultiSelect = 12,
            multiselectlist = MultiSelect,  // surface.4
            ListBox = MultiSelect,          // surface.5
            LookupMulti = MultiSelect,      // surface.2
            MultiChoice = MultiSelect,      // surface.3

            // 13 display of a field of another surface (relationalSurface, relationalFields)
            SuperSelect = 13,
            textStatic = SuperSelect,       // surface.4
            LookupRelates = SuperSelect,    // surface.2

            // 14 currency (surfaceFieldValueDecimal, or the text when it does not parse)
            currency = 14,
            textOnly = currency,            // surface.4
            Decimal_v = currency,           // surface.2
            TextBoxDecimal = currency,      // surface.3
            Numbercurrency = currency,      // surface.6
            Rating = currency,              // surface.8
            DollarAmount = currency,        // surface.13

            // 15 numbered parts: several boxes kept as "~1~a~|~~2~b…" in surfaceFieldValueChar
            Telephone = 15,
            autonumber = Telephone,         // surface.4
            telNumber = Telephone,          // surface.5
            cellNumber = Telephone,         // surface.11
            Date_time = Telephone,          // surface.2
            txtMultiple = Telephone,        // controls_surface_surface.2
            AutoNum = Telephone,            // surface.6 (skipped by the row edit)

            // 16 check-box group of lookups ("4~R~text~|~9~R~~|~" in surfaceFieldValueChar)
            CheckBoxList = 16,
            checkboxgroup = CheckBoxList,   // surface.4
            checkBoxList = CheckBoxList,    // surface.5
            MultiCheck = CheckBoxList,      // surface.2
            Multiple_Lookup = CheckBoxList, // surface.3
            chkMultiple = CheckBoxList,     // controls_surface_surface.2
            CompositeList = CheckBoxList,   // surface.13

            // 17 image upload (file name in surfaceFieldValueChar)
            Image = 17,
            fileUpload = Image,             // surface.4
            Upload = Image,                 // surface.13

            // 18 button
            Button = 18,
            procedurebuttonaction = Button, // surface.4

            // 19 module control (oSurfaceField.controlledValue = pal_Module.recId)
            BodyMap = 19,
            surveyscoring = BodyMap,        // surface.4
            ControlledLink = BodyMap,       // surface.5

            // 20 content block (contentId = pal_Content.recId)
            Content = 20,

            // 21 text area (surfaceFieldValueChar)
            Note = 21,
            textarea = Note,                // surface.4
            Multiline = Note,               // surface.5
            TextArea = Note,                // surface.2, .11
            Textarea = Note,                // surface.7
            txtArea = Note,                 // controls_surface_surface.2
            LongVarchar = Note,             // surface.6

            // one file each; apart because they share a switch with a name of the roles above
            Composite = 22,                 // surface.13 (link to a canvas: contentId = pal_Canvas.recId), surface.8
            Hidden = 23,                    // surface.13 (switch with Text)
            Varchar = 24,                   // surface.3 (switch with TextBox)
            SingleCheck = 25,               // surface.6 (switch with Boolean)
            txtEmail = 26,                  // controls_surface_surface.2 (switch with txt)

            // single roles
            FlashPlayer = 27,               // surface.3
            Attachment = 28,                // surface.12
            Notes = 29,                     // surface.12
            Item_Title = 30,                // surface.7
            WebMethod = 31,                 // surface.8
            PopupPanel = 32,                // surface.9
            LocationLink = 33,              // surface.9
            InternetAddress = 34,           // surface.6
            SurfaceNavigation = 35,         // surface.6
            Map = 36,                       // surface.13
            Placeholder = 37,               // surface.13
            Address = 38,                   // surface.13
            Slug = 39                       // surface.13
        }
        #endregion

        #region UserType
        /// <summary>
        /// oUser.userType, compared with &lt;, &gt;, &gt;= and with oSurfaceField.accessLevel:
        /// retrict is the lowest (only it gets the wizard-only view; above it sees the user-link
        /// picker); Member (self registration) and the types below BranchAdministrator are not
        /// sent back to the grid after finishing a wizard; Staff = Registration, the same level
        /// at the two designer checks ("&gt; Staff", "&gt; Registration"), so only Admin sees the
        /// designer; Admin = admin.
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
            Registration = Staff,
            Admin = 8,
            admin = Admin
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
            Surface = surfaceApp,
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
        /// whole grid (the code tests the literal 3).
        /// </summary>
        public enum SurfaceGridEditType
        {
            Form = 1,
            Modal = Form,
            ChildApp = Form,
            Row = 2,
            Repeater = Row,
            RowEdit = Row,
            Grid = 3,
            CompositeGridEdit = Grid,
            FullGrid = Grid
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
