<%@ Page Language="C#" %>
<script runat="server">
	void OnClickOpen(object sender, EventArgs e)
	{
		object[] bill = tbBill.Text == "" ? new object[0] : new object[] { new Welririx.Billing.Bill { BillKey = int.Parse(tbBill.Text) } };
		Welririx.UI.Web.ChildVisualApplet.Open(@"Welririx.Billing.WriteOffApplet", null, bill);
	}
</script>
<form id="form1" runat="server">
Bill number <asp:TextBox ID="tbBill" runat="server" />
<asp:Button ID="btnOpen" Text="Write Off" OnClick="OnClickOpen" runat="server" />
</form>
