<%@ Control Language="C#" AutoEventWireup="true" Inherits="controls_module_calendarRoom" %>
<table class="table table-condensed">
    <thead><tr><th>Location</th><th>Event types</th><th></th></tr></thead>
    <tbody>
        <asp:Repeater ID="rptRooms" runat="server">
            <ItemTemplate>
                <tr>
                    <td><%# HttpUtility.HtmlEncode(Eval("name")) %></td>
                    <td><%# HttpUtility.HtmlEncode(EventTypeNames((string)Eval("calendarEventTypes"))) %></td>
                    <td><asp:LinkButton ID="lnkDeactivate" runat="server" Text="Deactivate" CausesValidation="false"
                        CommandArgument='<%# Eval("recId") %>' OnClick="lnkDeactivate_Click" /></td>
                </tr>
            </ItemTemplate>
        </asp:Repeater>
        <tr>
            <td><asp:TextBox ID="txtName" runat="server" CssClass="form-control" placeholder="Name" /></td>
            <td>
                <asp:CheckBoxList ID="cblEventTypes" runat="server" RepeatLayout="Flow" />
                <small class="help-block">None ticked: every event type.</small>
            </td>
            <td><asp:Button ID="btnAdd" runat="server" Text="Add" CssClass="btn btn-default" CausesValidation="false" OnClick="btnAdd_Click" /></td>
        </tr>
    </tbody>
</table>
