<%@ Control Language="C#" AutoEventWireup="true" Inherits="controls_module_procedureBooking" %>
<div class="procedureBooking">
    <%-- One button per macro procedure (a procedure package), built in code. --%>
    <div id="divBooking" runat="server" class="row"></div>
    <div class="form-inline">
        <asp:DropDownList ID="ddMacroProcedure" runat="server" CssClass="form-control" />
        <asp:TextBox ID="txtMacroQty" runat="server" CssClass="form-control" Width="60" placeholder="Qty" />
        <asp:Button ID="btnAddMacroProcedure" runat="server" Text="Add" CssClass="btn btn-default" OnClick="btnAddMacroProcedure_Click" CausesValidation="false" />
    </div>
    <table class="table table-condensed">
        <thead><tr><th>Procedure</th><th>Quantity</th><th></th></tr></thead>
        <tbody>
            <asp:Repeater ID="rptMacroProcedures" runat="server">
                <ItemTemplate>
                    <tr>
                        <td><%# Eval("description") %></td>
                        <td><%# Eval("quantity") %></td>
                        <td><asp:LinkButton ID="lnkRemoveMacro" runat="server" Text="Remove" CommandArgument='<%# Eval("id") %>' OnClick="lnkRemoveMacro_Click" CausesValidation="false" /></td>
                    </tr>
                </ItemTemplate>
            </asp:Repeater>
        </tbody>
    </table>
</div>
