<%@ Page Language="C#" Inherits="Welririx.UI.Web.Controls.Page" %>
<head runat="server" />
<form id="form1" runat="server">
<asp:RadioButtonList ID="rblLineItems" runat="server" />
<wx:Button ID="btnSelect" Text="Select" CommandName="OnClickSelect" runat="server" />
<wx:Button ID="btnCancel" Text="Cancel" CommandName="CloseModalView" runat="server" />
</form>
