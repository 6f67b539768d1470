using System;
using System.Web.UI;

namespace framework_business
{
    /// <summary>
    /// Base of the surface user control and of every generated per-surface control: the surface's
    /// state, kept across postbacks in ViewState. The host sets SurfaceApp (and SurfaceAppItem)
    /// before it adds the control, on every request.
    /// </summary>
    public abstract class ISurfaceBase : UserControl
    {
        #region Properties
        public oSurface SurfaceApp { get { return (oSurface)ViewState["SurfaceApp"]; } set { ViewState["SurfaceApp"] = value; } }
        public oSurfaceItem SurfaceAppItem { get { return (oSurfaceItem)ViewState["SurfaceAppItem"]; } set { ViewState["SurfaceAppItem"] = value; } }
        public int SurfaceAppItemId { get { return (int)(ViewState["SurfaceAppItemId"] ?? 0); } set { ViewState["SurfaceAppItemId"] = value; } }
        public int SurfaceAppGridEditTypeId { get { return (int)(ViewState["SurfaceAppGridEditTypeId"] ?? 0); } set { ViewState["SurfaceAppGridEditTypeId"] = value; } }
        public int ParentSurfaceId { get { return (int)(ViewState["ParentSurfaceId"] ?? 0); } set { ViewState["ParentSurfaceId"] = value; } }
        public int ParentSurfaceItemId { get { return (int)(ViewState["ParentSurfaceItemId"] ?? 0); } set { ViewState["ParentSurfaceItemId"] = value; } }
        public bool IsChildSurface { get { return (bool)(ViewState["IsChildSurface"] ?? false); } set { ViewState["IsChildSurface"] = value; } }
        public bool IsClone { get { return (bool)(ViewState["IsClone"] ?? false); } set { ViewState["IsClone"] = value; } }
        public string ActiveTabPanel { get { return (string)ViewState["ActiveTabPanel"]; } set { ViewState["ActiveTabPanel"] = value; } }
        public oSurfaceItem ChildAppItem { get { return (oSurfaceItem)ViewState["ChildAppItem"]; } set { ViewState["ChildAppItem"] = value; } }
        public bool ChildIsView { get { return (bool)(ViewState["ChildIsView"] ?? false); } set { ViewState["ChildIsView"] = value; } }
        public bool ChildIsNew { get { return (bool)(ViewState["ChildIsNew"] ?? false); } set { ViewState["ChildIsNew"] = value; } }
        public bool ChildIsClone { get { return (bool)(ViewState["ChildIsClone"] ?? false); } set { ViewState["ChildIsClone"] = value; } }
        public int RowLimit { get { return (int)(ViewState["RowLimit"] ?? 0); } set { ViewState["RowLimit"] = value; } }
        #endregion

        #region Methods
        public abstract void ReloadControl(oSurfaceItem item, bool isView, bool isNew, bool isPersisting = false);

        /// <summary>
        /// A child surface sits in the host page's placeholder (plcChildApp), not inside the surface
        /// that opened it, so its bubbled event (SaveParentSurfaceItem) reaches the page: the page
        /// hands it on here, to this surface's own OnBubbleEvent.
        /// </summary>
        public bool HandOnBubbleEvent(object source, EventArgs args)
        {
            return OnBubbleEvent(source, args);
        }
        #endregion
    }

    /// <summary>The surface's three panels, by their control IDs.</summary>
    public enum SurfacePanel { pnlSurfaceGrid, pnlSurfaceForm, pnlSurfaceCompare }

    /// <summary>A module control that sits inside a surface form as a field.</summary>
    public interface ISurfaceControlBase
    {
        void ReloadControl(oSurfaceFieldData controlFieldData, bool alternateView = false);
        void SaveControlData(ref oSurfaceFieldData _surfaceFieldData);
    }

    /// <summary>An admin control that lists what the Session keys the surface sets point at.</summary>
    public interface IControlBase
    {
        void ReloadControl();
    }
}
