// Stand-in for the commercial Telerik UI for ASP.NET AJAX control suite (Telerik.Web.UI), written
// from this code's callers (controls/surface/surface.EditForm.ascx.cs, surface.ChildRowsNotesAndAttachments.ascx.cs,
// controls/module/calendarEvent.ascx.cs): only the members they call.
//
// A plain file input: the page's form is made to post multipart, the files come back in the
// postback, and FileUploaded fires once per file when the page raises its post data changes
// (after Load, before the clicked button's event). The control also renders a hidden input under
// its own name, so the page always hands it the postback (file parts are not in Request.Form).
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace Telerik.Web.UI
{
    public delegate void FileUploadedEventHandler(object sender, FileUploadedEventArgs e);

    public class FileUploadedEventArgs : EventArgs
    {
        private readonly UploadedFile file;

        public FileUploadedEventArgs(UploadedFile file)
        {
            this.file = file;
        }

        public UploadedFile File
        {
            get { return file; }
        }
    }

    /// <summary>One file posted by a RadAsyncUpload.</summary>
    public class UploadedFile
    {
        private readonly HttpPostedFile posted;

        internal UploadedFile(HttpPostedFile posted)
        {
            this.posted = posted;
        }

        /// <summary>The file's name on the user's machine (without any folder a browser sends).</summary>
        public string FileName
        {
            get { return Path.GetFileName(posted.FileName); }
        }

        public string ContentType
        {
            get { return posted.ContentType; }
        }

        /// <summary>The extension of FileName, with its dot ("" when there is none).</summary>
        public string GetExtension()
        {
            return Path.GetExtension(FileName);
        }

        public void SaveAs(string fileName)
        {
            posted.SaveAs(fileName);
        }
    }

    public class RadAsyncUpload : WebControl, IPostBackDataHandler
    {
        private static readonly object FileUploadedKey = new object();
        private List<UploadedFile> uploadedFiles;
        private bool uploadedRaised;

        public RadAsyncUpload() : base(HtmlTextWriterTag.Div)
        {
        }

        public event FileUploadedEventHandler FileUploaded
        {
            add { Events.AddHandler(FileUploadedKey, value); }
            remove { Events.RemoveHandler(FileUploadedKey, value); }
        }

        /// <summary>The files posted to this control in the current postback (none otherwise).</summary>
        public IList<UploadedFile> UploadedFiles
        {
            get
            {
                if (uploadedFiles == null)
                {
                    uploadedFiles = new List<UploadedFile>();
                    HttpContext context = HttpContext.Current;
                    if (context != null && Page != null && Page.IsPostBack)
                    {
                        HttpFileCollection files = context.Request.Files;
                        for (int i = 0; i < files.Count; i++)
                        {
                            HttpPostedFile file = files.Get(i);
                            // a file input left empty still posts a part, with no file name
                            if (files.GetKey(i) == UniqueID && file != null && !string.IsNullOrEmpty(file.FileName))
                                uploadedFiles.Add(new UploadedFile(file));
                        }
                    }
                }
                return uploadedFiles;
            }
        }

        protected virtual void OnFileUploaded(FileUploadedEventArgs e)
        {
            FileUploadedEventHandler handler = (FileUploadedEventHandler)Events[FileUploadedKey];
            if (handler != null) handler(this, e);
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            // files are only posted by a multipart form
            if (Page != null && Page.Form != null)
                Page.Form.Enctype = "multipart/form-data";
        }

        protected override void RenderContents(HtmlTextWriter writer)
        {
            writer.AddAttribute(HtmlTextWriterAttribute.Type, "hidden");
            writer.AddAttribute(HtmlTextWriterAttribute.Name, UniqueID);
            writer.AddAttribute(HtmlTextWriterAttribute.Value, "");
            writer.RenderBeginTag(HtmlTextWriterTag.Input);
            writer.RenderEndTag();

            writer.AddAttribute(HtmlTextWriterAttribute.Type, "file");
            writer.AddAttribute(HtmlTextWriterAttribute.Name, UniqueID);
            writer.AddAttribute("multiple", "multiple");
            if (!Enabled)
                writer.AddAttribute(HtmlTextWriterAttribute.Disabled, "disabled");
            writer.RenderBeginTag(HtmlTextWriterTag.Input);
            writer.RenderEndTag();
        }

        bool IPostBackDataHandler.LoadPostData(string postDataKey, NameValueCollection postCollection)
        {
            return UploadedFiles.Count > 0;
        }

        void IPostBackDataHandler.RaisePostDataChangedEvent()
        {
            if (uploadedRaised) return;
            uploadedRaised = true;
            foreach (UploadedFile file in UploadedFiles)
                OnFileUploaded(new FileUploadedEventArgs(file));
        }
    }
}
