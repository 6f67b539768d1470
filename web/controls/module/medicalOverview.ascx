<%@ Control Language="C#" AutoEventWireup="true" Inherits="controls_module_medicalOverview" %>
<div class="medicalOverview form-group">
    <label>Limitations</label>
    <textarea id="txtLimitations" runat="server" class="form-control" rows="4"></textarea>
</div>
