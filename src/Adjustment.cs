/*
 * Holds a write-off being entered: bill type, adjustment type as a line item setup, reason and
 * amount; LineItemSetup reads its key and code from named columns and loads by its own key.
 */
using Welririx.Core;
using Welririx.Core.Business;

namespace Welririx.Billing
{
	public interface IAdjustment
	{
		BillType BillType { get; set; }
		LineItemSetup AdjustmentTypeSetup { get; set; }
		string Reason { get; set; }
		decimal Amount { get; set; }
	}

	/// <summary>
	/// A write-off being entered.
	/// </summary>
	public class Adjustment : IAdjustment
	{
		public BillType BillType { get; set; }
		/// <summary>
		/// Starts as an empty setup so a caller can set its key; a key left at 0 makes
		/// Bill.WriteOffBillAmount refuse the write-off.
		/// </summary>
		public LineItemSetup AdjustmentTypeSetup { get; set; } = new LineItemSetup();
		public string Reason { get; set; }
		public decimal Amount { get; set; }
	}

	public enum LineItemSetupTypeIndicator
	{
		f_Charge,
		f_Adjustment
	}

	public class LineItemSetup : BusinessComponent
	{
		public int LineItemSetupKey { get { return Key(@"Key"); } set { Set(@"Key", value); } }
		public string Code { get { return Text(@"Code"); } set { Set(@"Code", value); } }

		public Result LoadByKey()
		{
			return LoadByKey(LineItemSetupKey);
		}
	}
}
