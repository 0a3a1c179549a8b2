<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="Default.aspx.cs" Inherits="ExemploAPI.Default" %>
<!DOCTYPE html>
<html>
<body>
    <form id="form1" runat="server">
        <label for="txtusername">Username</label> <asp:TextBox ID="txtusername" runat="server" /><br />
        <label for="txtpassword">Password</label> <asp:TextBox ID="txtpassword" runat="server" TextMode="Password" /><br />
        <label for="txtclientid">Client id</label> <asp:TextBox ID="txtclientid" runat="server" /><br />
        <label for="txtclientsecret">Client secret</label> <asp:TextBox ID="txtclientsecret" runat="server" /><br />
        <asp:Button ID="btnToken" runat="server" Text="Token" OnClick="btnToken_Click" /><br />
        <asp:Literal ID="LiteralResultado" runat="server" />
    </form>
</body>
</html>
