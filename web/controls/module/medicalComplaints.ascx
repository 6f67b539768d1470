<%@ Control Language="C#" AutoEventWireup="true" Inherits="controls_module_medicalComplaints" %>
<div class="medicalComplaints">
    <%-- The lists are refreshed on each partial postback, also the complaint modal's Save. --%>
    <asp:UpdatePanel ID="upComplaintLists" runat="server"><ContentTemplate>
    <asp:Panel ID="pnlFull" runat="server">
        <asp:Button ID="btnNew" runat="server" Text="New complaint" CssClass="btn btn-default" OnClick="btnNew_Click" CausesValidation="false" />
        <table class="table table-condensed">
            <thead><tr><th>Complaint</th><th>Pain level</th><th>Visit reason</th><th>Status</th><th></th></tr></thead>
            <tbody>
                <asp:Repeater ID="rptComplaintsFull" runat="server">
                    <ItemTemplate>
                        <tr>
                            <td><%# Eval("complaint") %></td>
                            <td><%# Eval("painLevel") %></td>
                            <td><%# Eval("visitReason") %></td>
                            <td><%# (bool)Eval("isActive") ? "Active" : "Inactive" %></td>
                            <td>
                                <asp:LinkButton ID="lnkView" runat="server" Text="View" CommandArgument='<%# Eval("recId") %>' OnClick="lnkView_Click" CausesValidation="false" />
                                <asp:LinkButton ID="lnkEdit" runat="server" Text="Edit" CommandArgument='<%# Eval("recId") %>' OnClick="lnkEdit_Click" CausesValidation="false" />
                                <asp:LinkButton ID="lnkRemove" runat="server" Text="Remove" CommandArgument='<%# Eval("recId") %>' OnClick="lnkRemove_Click" CausesValidation="false" />
                            </td>
                        </tr>
                    </ItemTemplate>
                </asp:Repeater>
            </tbody>
        </table>
    </asp:Panel>

    <asp:Panel ID="pnlAlt" runat="server" Visible="false">
        <ul class="list-unstyled">
            <asp:Repeater ID="rptComplaintsAlt" runat="server">
                <ItemTemplate>
                    <li>
                        <%# Eval("complaint") %> (<%# Eval("painLevel") %>/10)
                        <asp:LinkButton ID="lnkViewAlt" runat="server" Text="View" CommandArgument='<%# Eval("recId") %>' OnClick="lnkView_Click" CausesValidation="false" />
                        <asp:LinkButton ID="lnkEditAlt" runat="server" Text="Edit" CommandArgument='<%# Eval("recId") %>' OnClick="lnkEdit_Click" CausesValidation="false" />
                        <asp:LinkButton ID="lnkRemoveAlt" runat="server" Text="Remove" CommandArgument='<%# Eval("recId") %>' OnClick="lnkRemove_Click" CausesValidation="false" />
                    </li>
                </ItemTemplate>
            </asp:Repeater>
        </ul>
    </asp:Panel>

    <asp:Panel ID="pnlPatient" runat="server" Visible="false">
        <label>Reason for your visit</label>
        <asp:RadioButtonList ID="rblVisitReason" runat="server" AutoPostBack="true" OnSelectedIndexChanged="rblVisitReason_SelectedIndexChanged" RepeatLayout="Flow" RepeatDirection="Horizontal">
            <asp:ListItem>Wellness</asp:ListItem>
            <asp:ListItem>Pain Relief</asp:ListItem>
            <asp:ListItem>Other</asp:ListItem>
        </asp:RadioButtonList>
        <asp:Panel ID="pnlPatientComplaints" runat="server" Visible="false">
            <div class="form-inline">
                <asp:TextBox ID="txtPatientComplaint" runat="server" CssClass="form-control" placeholder="Where does it hurt?" />
                <asp:Button ID="btnPatientComplaintAdd" runat="server" Text="Add" CssClass="btn btn-default" OnClick="btnPatientComplaintAdd_Click" CausesValidation="false" />
            </div>
            <ul>
                <asp:Repeater ID="rptComplaintsPatient" runat="server">
                    <ItemTemplate>
                        <li><%# Eval("complaint") %>
                            <asp:LinkButton ID="lnkViewPatient" runat="server" Text="View" CommandArgument='<%# Eval("recId") %>' OnClick="lnkView_Click" CausesValidation="false" />
                        </li>
                    </ItemTemplate>
                </asp:Repeater>
            </ul>
        </asp:Panel>
    </asp:Panel>
    </ContentTemplate></asp:UpdatePanel>

    <div id="modComplaint" runat="server" class="modComplaintFull modal fade" tabindex="-1" role="dialog">
        <div class="modal-dialog modal-lg" role="document"><div class="modal-content">
            <asp:UpdatePanel ID="upComplaintForm" runat="server" UpdateMode="Conditional"><ContentTemplate>
                <div class="modal-header"><button type="button" class="close" data-dismiss="modal">&times;</button><h4 class="modal-title">Complaint</h4></div>
                <div class="modal-body">
                    <div class="form-group"><label>Complaint</label><asp:TextBox ID="txtComplaint" runat="server" CssClass="form-control" /></div>
                    <div class="form-group"><label>How long have you had it?</label>
                        <asp:RadioButtonList ID="rblComplaintAge" runat="server" RepeatLayout="Flow" RepeatDirection="Horizontal">
                            <asp:ListItem>Less than a week</asp:ListItem>
                            <asp:ListItem>1-4 weeks</asp:ListItem>
                            <asp:ListItem>1-6 months</asp:ListItem>
                            <asp:ListItem>6-12 months</asp:ListItem>
                            <asp:ListItem>Over a year</asp:ListItem>
                        </asp:RadioButtonList></div>
                    <div class="form-group"><label>Worst time</label>
                        <asp:RadioButtonList ID="rblWorstTime" runat="server" RepeatLayout="Flow" RepeatDirection="Horizontal">
                            <asp:ListItem>Morning</asp:ListItem>
                            <asp:ListItem>Afternoon</asp:ListItem>
                            <asp:ListItem>Evening</asp:ListItem>
                            <asp:ListItem>Night</asp:ListItem>
                            <asp:ListItem>All day</asp:ListItem>
                        </asp:RadioButtonList></div>
                    <div class="form-group"><label>Pain level</label>
                        <asp:RadioButtonList ID="rblPainLevel" runat="server" RepeatLayout="Flow" RepeatDirection="Horizontal">
                            <asp:ListItem Selected="True">0</asp:ListItem>
                            <asp:ListItem>1</asp:ListItem>
                            <asp:ListItem>2</asp:ListItem>
                            <asp:ListItem>3</asp:ListItem>
                            <asp:ListItem>4</asp:ListItem>
                            <asp:ListItem>5</asp:ListItem>
                            <asp:ListItem>6</asp:ListItem>
                            <asp:ListItem>7</asp:ListItem>
                            <asp:ListItem>8</asp:ListItem>
                            <asp:ListItem>9</asp:ListItem>
                            <asp:ListItem>10</asp:ListItem>
                        </asp:RadioButtonList></div>
                    <div class="form-group"><label>Type of discomfort</label>
                        <asp:CheckBoxList ID="cblDiscomfortTypes" runat="server" RepeatLayout="Flow" RepeatDirection="Horizontal">
                            <asp:ListItem>Sharp</asp:ListItem>
                            <asp:ListItem>Dull</asp:ListItem>
                            <asp:ListItem>Aching</asp:ListItem>
                            <asp:ListItem>Burning</asp:ListItem>
                            <asp:ListItem>Stabbing</asp:ListItem>
                            <asp:ListItem>Throbbing</asp:ListItem>
                            <asp:ListItem>Numbness</asp:ListItem>
                            <asp:ListItem>Tingling</asp:ListItem>
                        </asp:CheckBoxList></div>
                    <div class="form-group"><label>How often</label>
                        <asp:RadioButtonList ID="rblDiscomfortFrequency" runat="server" RepeatLayout="Flow" RepeatDirection="Horizontal">
                            <asp:ListItem>Constant</asp:ListItem>
                            <asp:ListItem>Frequent</asp:ListItem>
                            <asp:ListItem>Occasional</asp:ListItem>
                        </asp:RadioButtonList></div>
                    <div class="form-group"><label>Made worse by</label>
                        <asp:CheckBoxList ID="cblDiscomfortIncrease" runat="server" RepeatLayout="Flow" RepeatDirection="Horizontal">
                            <asp:ListItem>Sitting</asp:ListItem>
                            <asp:ListItem>Standing</asp:ListItem>
                            <asp:ListItem>Walking</asp:ListItem>
                            <asp:ListItem>Bending</asp:ListItem>
                            <asp:ListItem>Lifting</asp:ListItem>
                            <asp:ListItem>Lying down</asp:ListItem>
                        </asp:CheckBoxList></div>
                    <div class="form-group"><label>Eased by</label>
                        <asp:CheckBoxList ID="cblDiscomfortDecrease" runat="server" RepeatLayout="Flow" RepeatDirection="Horizontal">
                            <asp:ListItem>Rest</asp:ListItem>
                            <asp:ListItem>Heat</asp:ListItem>
                            <asp:ListItem>Ice</asp:ListItem>
                            <asp:ListItem>Medication</asp:ListItem>
                            <asp:ListItem>Stretching</asp:ListItem>
                            <asp:ListItem>Movement</asp:ListItem>
                        </asp:CheckBoxList></div>
                    <div class="form-group"><asp:CheckBox ID="chkIsInjuryRelated" runat="server" Text="Injury related" />
                        <asp:TextBox ID="txtInjuryDetails" runat="server" CssClass="form-control" placeholder="Injury details" /></div>
                    <div class="form-group"><asp:CheckBox ID="chkIsAccidentRelated" runat="server" Text="Accident related" />
                        <asp:TextBox ID="txtSpinalInjuryDetails" runat="server" CssClass="form-control" placeholder="Spinal injury details" /></div>
                    <div class="form-group"><asp:CheckBox ID="chkOtherDrVisited" runat="server" Text="Seen another doctor for this" />
                        <asp:TextBox ID="txtOtherDrDetails" runat="server" CssClass="form-control" placeholder="Doctor's details" /></div>
                    <div class="form-group"><asp:CheckBox ID="chkIsPastProblem" runat="server" Text="Had this problem before" />
                        <asp:TextBox ID="txtPastProblemDetails" runat="server" CssClass="form-control" placeholder="Past problem details" /></div>
                    <div class="form-group"><asp:CheckBox ID="chkPastProblemTreated" runat="server" Text="Past problem treated" />
                        <asp:TextBox ID="txtPastProblemTreatment" runat="server" CssClass="form-control" placeholder="Treatment" />
                        <asp:TextBox ID="txtPastProblemTreatmentAge" runat="server" CssClass="form-control" placeholder="When" />
                        <asp:TextBox ID="txtPastProblemTreatmentProvider" runat="server" CssClass="form-control" placeholder="By whom" />
                        <asp:TextBox ID="txtPastProblemTreatmentResults" runat="server" CssClass="form-control" placeholder="Results" /></div>
                    <div class="form-group"><label>Notes</label><asp:TextBox ID="txtComplaintNotes" runat="server" CssClass="form-control" TextMode="MultiLine" Rows="3" /></div>
                    <div class="form-group"><label>Status</label>
                        <asp:RadioButtonList ID="rblComplaintStatus" runat="server" RepeatLayout="Flow" RepeatDirection="Horizontal">
                            <asp:ListItem Value="1">Active</asp:ListItem>
                            <asp:ListItem Value="0">Inactive</asp:ListItem>
                        </asp:RadioButtonList></div>
                </div>
                <div class="modal-footer">
                    <asp:Button ID="btnSave" runat="server" Text="Save" CssClass="btn btn-primary" OnClick="btnSave_Click" CausesValidation="false" />
                    <asp:Button ID="btnCancel" runat="server" Text="Cancel" CssClass="btn btn-default" OnClick="btnCancel_Click" CausesValidation="false" />
                </div>
            </ContentTemplate></asp:UpdatePanel>
            <%-- The body map: drawn and saved by the site script (SetupBodyParts, complaintBodySave). --%>
            <div class="modal-body"><label>Where is it?</label><div class="bodyMap complaintBodyMap"></div></div>
        </div></div>
    </div>
</div>
