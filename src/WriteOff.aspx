<%@ Page Language="C#" Inherits="Welririx.Billing.WriteOff" %>
<head runat="server" />
<form id="form1" runat="server">
<wx:GroupArea ID="gaWriteOffOneOff" runat="server">
Amount <wx:EditBox ID="ebPrincipalAmount" DataMember="Adjustment.Amount" CommandName="OnTextChangedPrincipal" runat="server" />
Maximum <wx:EditBox ID="ebMaxAdjusmtmentAmount" ReadOnly="true" runat="server" /><br>
Penalty <wx:EditBox ID="ebPenaltyAmount" ReadOnly="true" runat="server" />
<asp:CheckBox ID="cbWaivePenalty" Text="Waive" runat="server" /><br>
Type <wx:EditBox ID="ebAdjustmentType" DataMember="Adjustment.AdjustmentTypeSetup.Code" ReadOnly="true" runat="server" />
<wx:Button ID="Button2" Text="..." CommandName="OnClickAdjustmentTypePopup" runat="server" /><br>
Reason <wx:EditBox ID="ebAdjustmentReason" DataMember="Adjustment.Reason" runat="server" /><br>
Drop balance from <wx:EditBox ID="ebDropBalanceFrom" runat="server" /> to <wx:EditBox ID="ebDropBalanceTo" runat="server" />
</wx:GroupArea>
<wx:HTMLComments ID="htmlComments" runat="server" />
<wx:Label ID="Label1" runat="server" />
<wx:NavigationBar ID="nbWriteOff" runat="server">
<wx:Button ID="Button1" Text="Write Off" CommandName="OnClickWriteOff" runat="server" />
<wx:Button ID="btnSpacer" Visible="false" runat="server" />
<wx:Button ID="btnCancel" Text="Cancel" CommandName="CloseModalView" runat="server" />
</wx:NavigationBar>
</form>
