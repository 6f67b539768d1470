<%@ Control Language="C#" AutoEventWireup="true" Inherits="controls_module_calendarEventStatus" %>
<table class="table table-condensed">
    <thead><tr><th>Status</th><th></th></tr></thead>
    <tbody>
        <asp:Repeater ID="rptStatuses" runat="server">
            <ItemTemplate>
                <tr>
                    <td><%# HttpUtility.HtmlEncode(Eval("status")) %></td>
                    <td><asp:LinkButton ID="lnkDeactivate" runat="server" Text="Deactivate" CausesValidation="false"
                        CommandArgument='<%# Eval("recId") %>' OnClick="lnkDeactivate_Click" /></td>
                </tr>
            </ItemTemplate>
        </asp:Repeater>
        <tr>
            <td><asp:TextBox ID="txtStatus" runat="server" CssClass="form-control" placeholder="Status" /></td>
            <td><asp:Button ID="btnAdd" runat="server" Text="Add" CssClass="btn btn-default" CausesValidation="false" OnClick="btnAdd_Click" /></td>
        </tr>
    </tbody>
</table>
