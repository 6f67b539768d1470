<%@ Page Language="C#" MasterPageFile="~/site.master" %>
<asp:Content ContentPlaceHolderID="main" runat="server">
    <h1>Something went wrong</h1>
    <p>The request could not be completed. The failure has been recorded.</p>
    <p><a href="/home">Back to the home page</a></p>
</asp:Content>
