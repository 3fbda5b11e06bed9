/*
 * Opens a modal list of the line item setups matching a three-part filter and, on Select, passes
 * the chosen setup's code and key back to the calling applet as a selected grid row before
 * closing.
 */
using System.Linq;
using System.Runtime.CompilerServices;
using System.Web.UI.WebControls;
using System.Xml.Linq;
using Welririx.Core;
using Welririx.Core.Business;
using Welririx.UI.Web;

namespace Welririx.Billing
{
	/// <summary>
	/// Modal child applet that lists line item setups to pick one.
	/// </summary>
	public class LineItemSearchApplet : ChildVisualApplet
	{
		private object[] m_Filter;

		protected override string PageUrl { get { return base.PagePath + @"/LineItemSearch.aspx"; } }

		public override Result InitView(object p_object)
		{
			m_Filter = (object[])p_object;
			return this.OpenModalWindow(this.PageUrl, 500, 300, @"Line Item Search");
		}

		protected override Result InitialLoad()
		{
			ListItemCollection items = ((ListControl)this.FindControl(@"rblLineItems")).Items;
			// Type, Category and BillingFamily are compared in that order, as strings, with the
			// filter values; SequenceEqual also needs the filter to have exactly three values, or
			// nothing is listed.
			foreach (XElement row in Store.Data.Elements(@"LineItemSetup").Where(r => new[] { @"Type", @"Category", @"BillingFamily" }.Select(a => (string)r.Attribute(a)).SequenceEqual(m_Filter.Select(Converter.CastToString))))
			{
				items.Add(new ListItem((string)row.Attribute(@"Code") + @" - " + (string)row.Attribute(@"Description"), (string)row.Attribute(@"Key")));
			}
			return base.InitialLoad();
		}

		public Result OnClickSelect()
		{
			Result result = Result.Success;
			GridState state = new GridState();

			string key = ((ListControl)this.FindControl(@"rblLineItems")).SelectedValue;
			// With nothing picked the value is empty and the window still closes, returning a
			// state with no selected row.
			if (key != @"")
			{
				LineItemSetup setup = new LineItemSetup();
				result += setup.LoadByKey(Converter.CastToInt(key));
				GridRow row = new GridRow();
				row.Cells[@"LineItemSetup.Code"] = new StrongBox<object>(setup.Code);
				row.Cells[@"LineItemSetup.LineItemSetupKey"] = new StrongBox<object>(key);
				state.SelectedRows.Add(row);
			}
			result += this.CloseModalView(state);
			return result;
		}
	}
}
