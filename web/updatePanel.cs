using System.Web.UI;

/// <summary>
/// Every asp:UpdatePanel of the site (web.config maps the tag to this class), for two faults of Mono's
/// partial rendering:
/// - Mono lists every panel marked for update as refreshed, also one that is not shown or that is
///   written inside its refreshed parent, and the browser stops the whole update when it does not
///   have such a panel yet ("Could not find UpdatePanel"). Such a panel is not marked here.
/// - Mono writes the content of a nested panel that is refreshed on its own into its parent's
///   output, which is thrown away when the parent is not refreshed. While such a panel renders, its
///   parent's ChildrenAsTriggers is lowered, so Mono sends the content as a panel of its own.
/// </summary>
public class updatePanel : UpdatePanel
{
    #region Properties
    private updatePanel ParentPanel
    {
        get
        {
            for (Control control = Parent; control != null; control = control.Parent)
                if (control is updatePanel) return (updatePanel)control;
            return null;
        }
    }

    /// <summary>Refreshed itself (an Update call, a trigger, or the panel the browser posted from) or with its parent.</summary>
    private bool Refreshed
    {
        get
        {
            string posted = Page.Request.Form[ScriptManager.GetCurrent(Page).UniqueID] ?? "";
            return base.RequiresUpdate || posted.Split('|')[0] == UniqueID || InRefreshedParent;
        }
    }

    private bool InRefreshedParent
    {
        get
        {
            updatePanel parent = ParentPanel;
            return parent != null && parent.ChildrenAsTriggers && parent.Refreshed;
        }
    }

    protected override bool RequiresUpdate
    {
        get { return base.RequiresUpdate && Visible && !InRefreshedParent; }
    }
    #endregion

    #region Methods
    protected override void RenderChildren(HtmlTextWriter writer)
    {
        updatePanel parent = ParentPanel;
        if (!IsInPartialRendering || parent == null || !parent.ChildrenAsTriggers || parent.Refreshed)
        {
            base.RenderChildren(writer);
            return;
        }
        parent.ChildrenAsTriggers = false;
        try
        {
            base.RenderChildren(writer);
        }
        finally
        {
            parent.ChildrenAsTriggers = true;
        }
    }
    #endregion
}
