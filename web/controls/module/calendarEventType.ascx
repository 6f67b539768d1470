<%@ Control Language="C#" AutoEventWireup="true" Inherits="controls_module_calendarEventType" %>
<table class="table table-condensed">
    <thead><tr><th>Event type</th><th>Interval (minutes)</th><th></th></tr></thead>
    <tbody>
        <asp:Repeater ID="rptEventTypes" runat="server">
            <ItemTemplate>
                <tr>
                    <td><%# HttpUtility.HtmlEncode(Eval("name")) %></td>
                    <td><%# Eval("interval") %></td>
                    <td><asp:LinkButton ID="lnkDeactivate" runat="server" Text="Deactivate" CausesValidation="false"
                        CommandArgument='<%# Eval("recId") %>' OnClick="lnkDeactivate_Click" /></td>
                </tr>
            </ItemTemplate>
        </asp:Repeater>
        <tr>
            <td><asp:TextBox ID="txtName" runat="server" CssClass="form-control" placeholder="Name" /></td>
            <td><asp:TextBox ID="txtInterval" runat="server" CssClass="form-control" TextMode="Number" placeholder="Minutes" /></td>
            <td><asp:Button ID="btnAdd" runat="server" Text="Add" CssClass="btn btn-default" CausesValidation="false" OnClick="btnAdd_Click" /></td>
        </tr>
    </tbody>
</table>
