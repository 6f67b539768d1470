<%@ Control Language="C#" AutoEventWireup="true" Inherits="controls_module_signin" %>
<asp:UpdatePanel ID="upLogin" runat="server">
    <ContentTemplate>
        <asp:Panel ID="pnlSignIn" runat="server">
            <h3>Patient sign-in</h3>
            <div id="divResult" runat="server" class="alert alert-danger" visible="false">
                <asp:Label ID="lblResult" runat="server" />
            </div>
            <asp:ValidationSummary ID="ValidationSummary1" runat="server" ValidationGroup="signin" CssClass="text-danger" />
            <asp:Panel ID="pnlLogin" runat="server" DefaultButton="btnLogin">
                <div class="form-group">
                    <label>Patient number</label>
                    <asp:TextBox ID="txtPatientNumber" runat="server" CssClass="form-control" />
                    <asp:RequiredFieldValidator ID="RequiredFieldValidator1" runat="server" ControlToValidate="txtPatientNumber"
                        ValidationGroup="signin" Display="None" ErrorMessage="Enter your patient number." />
                </div>
                <div class="form-group">
                    <label>Date of birth</label>
                    <asp:TextBox ID="txtDoB" runat="server" CssClass="form-control" placeholder="dd/mm/yyyy" />
                    <asp:RequiredFieldValidator ID="RequiredFieldValidator3" runat="server" ControlToValidate="txtDoB"
                        ValidationGroup="signin" Display="None" ErrorMessage="Enter your date of birth." />
                </div>
                <asp:Button ID="btnLogin" runat="server" Text="Sign in" CssClass="btn btn-primary" ValidationGroup="signin" OnClick="btnLogin_Click" />
            </asp:Panel>
        </asp:Panel>
        <asp:Panel ID="pnlSubjectives" runat="server" Visible="false">
            <h3><asp:Label ID="lblSubjectives" runat="server" Text="How is your pain today? (0 = none, 10 = worst)" /></h3>
            <asp:GridView ID="grdSubjectives" runat="server" AutoGenerateColumns="false" CssClass="table" GridLines="None"
                OnRowDataBound="grdSubjectives_RowDataBound">
                <Columns>
                    <asp:TemplateField HeaderText="Complaint">
                        <ItemTemplate>
                            <asp:Label ID="lblId" runat="server" Visible="false" />
                            <%# HttpUtility.HtmlEncode(Eval("complaint")) %>
                        </ItemTemplate>
                    </asp:TemplateField>
                    <asp:TemplateField HeaderText="Pain level">
                        <ItemTemplate>
                            <asp:RadioButtonList ID="rblPainLevel" runat="server" RepeatDirection="Horizontal" RepeatLayout="Flow">
                                <asp:ListItem Value="0" Selected="True">0</asp:ListItem>
                                <asp:ListItem Value="1">1</asp:ListItem>
                                <asp:ListItem Value="2">2</asp:ListItem>
                                <asp:ListItem Value="3">3</asp:ListItem>
                                <asp:ListItem Value="4">4</asp:ListItem>
                                <asp:ListItem Value="5">5</asp:ListItem>
                                <asp:ListItem Value="6">6</asp:ListItem>
                                <asp:ListItem Value="7">7</asp:ListItem>
                                <asp:ListItem Value="8">8</asp:ListItem>
                                <asp:ListItem Value="9">9</asp:ListItem>
                                <asp:ListItem Value="10">10</asp:ListItem>
                            </asp:RadioButtonList>
                        </ItemTemplate>
                    </asp:TemplateField>
                </Columns>
            </asp:GridView>
            <div class="form-group">
                <label>Anything else we should know?</label>
                <textarea id="txtNote" runat="server" class="form-control" rows="3"></textarea>
            </div>
            <asp:Button ID="btnSave" runat="server" Text="Save" CssClass="btn btn-primary" OnClick="btnSave_Click" />
        </asp:Panel>
    </ContentTemplate>
</asp:UpdatePanel>
<div class="modal fade" id="modFinal" tabindex="-1" role="dialog">
    <div class="modal-dialog" role="document">
        <div class="modal-content">
            <div class="modal-body">
                <asp:Label ID="lblFinal" runat="server" Text="Thank you, you are signed in. Please take a seat." />
            </div>
            <div class="modal-footer">
                <button type="button" class="btn btn-default" data-dismiss="modal">Close</button>
            </div>
        </div>
    </div>
</div>
