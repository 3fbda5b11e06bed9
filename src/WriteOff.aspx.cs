/*
 * Code-behind for a page that only declares its server controls: a form, a group area, four edit
 * boxes, a comments control, a label, a navigation bar and four buttons. It sets nothing when it
 * loads.
 */
using System;
using Welririx.UI.Web.Controls;
using System.Web.UI.HtmlControls;

namespace Welririx.Billing
{
	/// <summary>
	/// Write Off page.
	/// </summary>
	public class WriteOff : Welririx.UI.Web.Controls.Page
	{
		/// <summary>
		/// These fields are protected so that the markup page, which derives from this class, can
		/// bind its controls to them by matching IDs.
		/// </summary>
		protected System.Web.UI.HtmlControls.HtmlForm form1;
		protected Welririx.UI.Web.Controls.GroupArea gaWriteOffOneOff;
		protected Welririx.UI.Web.Controls.EditBox ebAdjustmentType;
		protected Welririx.UI.Web.Controls.EditBox ebDropBalanceFrom;
		protected Welririx.UI.Web.Controls.EditBox ebDropBalanceTo;
		protected Welririx.UI.Web.Controls.EditBox ebAdjustmentReason;
		protected Welririx.UI.Web.Controls.HTMLComments htmlComments;
		protected Welririx.UI.Web.Controls.Label Label1;
		protected Welririx.UI.Web.Controls.NavigationBar nbWriteOff;
		protected Welririx.UI.Web.Controls.Button Button1;
		protected Welririx.UI.Web.Controls.Button Button2;
		protected Welririx.UI.Web.Controls.Button btnSpacer;
		protected Welririx.UI.Web.Controls.Button btnCancel;

		#region Web method code starts here
		/// <summary>
		/// This handler is empty, so a page load sets no control values here.
		/// </summary>
		protected void Page_Load(object sender, System.EventArgs e)
		{

		}
		#endregion
	}
}
