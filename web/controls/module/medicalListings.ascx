<%@ Control Language="C#" AutoEventWireup="true" Inherits="controls_module_medicalListings" %>
<%-- The 30 listing scores; the boxes sit directly in the control (the code finds them by ID). UpdateColors shades them by score. --%>
<div class="medicalListings row">
    <div class="col-xs-2"><label>1</label> <asp:TextBox ID="listingScore1" runat="server" CssClass="form-control listingScore" MaxLength="2" pattern="[0-9]*" onchange="UpdateColors(0)" /></div>
    <div class="col-xs-2"><label>2</label> <asp:TextBox ID="listingScore2" runat="server" CssClass="form-control listingScore" MaxLength="2" pattern="[0-9]*" onchange="UpdateColors(0)" /></div>
    <div class="col-xs-2"><label>3</label> <asp:TextBox ID="listingScore3" runat="server" CssClass="form-control listingScore" MaxLength="2" pattern="[0-9]*" onchange="UpdateColors(0)" /></div>
    <div class="col-xs-2"><label>4</label> <asp:TextBox ID="listingScore4" runat="server" CssClass="form-control listingScore" MaxLength="2" pattern="[0-9]*" onchange="UpdateColors(0)" /></div>
    <div class="col-xs-2"><label>5</label> <asp:TextBox ID="listingScore5" runat="server" CssClass="form-control listingScore" MaxLength="2" pattern="[0-9]*" onchange="UpdateColors(0)" /></div>
    <div class="col-xs-2"><label>6</label> <asp:TextBox ID="listingScore6" runat="server" CssClass="form-control listingScore" MaxLength="2" pattern="[0-9]*" onchange="UpdateColors(0)" /></div>
    <div class="col-xs-2"><label>7</label> <asp:TextBox ID="listingScore7" runat="server" CssClass="form-control listingScore" MaxLength="2" pattern="[0-9]*" onchange="UpdateColors(0)" /></div>
    <div class="col-xs-2"><label>8</label> <asp:TextBox ID="listingScore8" runat="server" CssClass="form-control listingScore" MaxLength="2" pattern="[0-9]*" onchange="UpdateColors(0)" /></div>
    <div class="col-xs-2"><label>9</label> <asp:TextBox ID="listingScore9" runat="server" CssClass="form-control listingScore" MaxLength="2" pattern="[0-9]*" onchange="UpdateColors(0)" /></div>
    <div class="col-xs-2"><label>10</label> <asp:TextBox ID="listingScore10" runat="server" CssClass="form-control listingScore" MaxLength="2" pattern="[0-9]*" onchange="UpdateColors(0)" /></div>
    <div class="col-xs-2"><label>11</label> <asp:TextBox ID="listingScore11" runat="server" CssClass="form-control listingScore" MaxLength="2" pattern="[0-9]*" onchange="UpdateColors(0)" /></div>
    <div class="col-xs-2"><label>12</label> <asp:TextBox ID="listingScore12" runat="server" CssClass="form-control listingScore" MaxLength="2" pattern="[0-9]*" onchange="UpdateColors(0)" /></div>
    <div class="col-xs-2"><label>13</label> <asp:TextBox ID="listingScore13" runat="server" CssClass="form-control listingScore" MaxLength="2" pattern="[0-9]*" onchange="UpdateColors(0)" /></div>
    <div class="col-xs-2"><label>14</label> <asp:TextBox ID="listingScore14" runat="server" CssClass="form-control listingScore" MaxLength="2" pattern="[0-9]*" onchange="UpdateColors(0)" /></div>
    <div class="col-xs-2"><label>15</label> <asp:TextBox ID="listingScore15" runat="server" CssClass="form-control listingScore" MaxLength="2" pattern="[0-9]*" onchange="UpdateColors(0)" /></div>
    <div class="col-xs-2"><label>16</label> <asp:TextBox ID="listingScore16" runat="server" CssClass="form-control listingScore" MaxLength="2" pattern="[0-9]*" onchange="UpdateColors(0)" /></div>
    <div class="col-xs-2"><label>17</label> <asp:TextBox ID="listingScore17" runat="server" CssClass="form-control listingScore" MaxLength="2" pattern="[0-9]*" onchange="UpdateColors(0)" /></div>
    <div class="col-xs-2"><label>18</label> <asp:TextBox ID="listingScore18" runat="server" CssClass="form-control listingScore" MaxLength="2" pattern="[0-9]*" onchange="UpdateColors(0)" /></div>
    <div class="col-xs-2"><label>19</label> <asp:TextBox ID="listingScore19" runat="server" CssClass="form-control listingScore" MaxLength="2" pattern="[0-9]*" onchange="UpdateColors(0)" /></div>
    <div class="col-xs-2"><label>20</label> <asp:TextBox ID="listingScore20" runat="server" CssClass="form-control listingScore" MaxLength="2" pattern="[0-9]*" onchange="UpdateColors(0)" /></div>
    <div class="col-xs-2"><label>21</label> <asp:TextBox ID="listingScore21" runat="server" CssClass="form-control listingScore" MaxLength="2" pattern="[0-9]*" onchange="UpdateColors(0)" /></div>
    <div class="col-xs-2"><label>22</label> <asp:TextBox ID="listingScore22" runat="server" CssClass="form-control listingScore" MaxLength="2" pattern="[0-9]*" onchange="UpdateColors(0)" /></div>
    <div class="col-xs-2"><label>23</label> <asp:TextBox ID="listingScore23" runat="server" CssClass="form-control listingScore" MaxLength="2" pattern="[0-9]*" onchange="UpdateColors(0)" /></div>
    <div class="col-xs-2"><label>24</label> <asp:TextBox ID="listingScore24" runat="server" CssClass="form-control listingScore" MaxLength="2" pattern="[0-9]*" onchange="UpdateColors(0)" /></div>
    <div class="col-xs-2"><label>25</label> <asp:TextBox ID="listingScore25" runat="server" CssClass="form-control listingScore" MaxLength="2" pattern="[0-9]*" onchange="UpdateColors(0)" /></div>
    <div class="col-xs-2"><label>26</label> <asp:TextBox ID="listingScore26" runat="server" CssClass="form-control listingScore" MaxLength="2" pattern="[0-9]*" onchange="UpdateColors(0)" /></div>
    <div class="col-xs-2"><label>27</label> <asp:TextBox ID="listingScore27" runat="server" CssClass="form-control listingScore" MaxLength="2" pattern="[0-9]*" onchange="UpdateColors(0)" /></div>
    <div class="col-xs-2"><label>28</label> <asp:TextBox ID="listingScore28" runat="server" CssClass="form-control listingScore" MaxLength="2" pattern="[0-9]*" onchange="UpdateColors(0)" /></div>
    <div class="col-xs-2"><label>29</label> <asp:TextBox ID="listingScore29" runat="server" CssClass="form-control listingScore" MaxLength="2" pattern="[0-9]*" onchange="UpdateColors(0)" /></div>
    <div class="col-xs-2"><label>30</label> <asp:TextBox ID="listingScore30" runat="server" CssClass="form-control listingScore" MaxLength="2" pattern="[0-9]*" onchange="UpdateColors(0)" /></div>
</div>
