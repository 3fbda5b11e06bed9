/*
 * Loads a bill type's write-off defaults, the reason text and a default adjustment line item
 * setup, from the setup row whose BillType column matches the given key.
 */
using Welririx.Core;
using Welririx.Core.Business;

namespace Welririx.Billing
{
	public interface IBillTypeWriteOff
	{
		LineItemSetup DefaultAdjustmentCode { get; }
		string AdjustmentReason { get; }
		Result LoadWriteOffSetupValues(int p_billTypeKey);
	}

	/// <summary>
	/// A bill type's write-off defaults.
	/// </summary>
	public class BillTypeWriteOff : BusinessComponent, IBillTypeWriteOff
	{
		public LineItemSetup DefaultAdjustmentCode { get; } = new LineItemSetup();
		public string AdjustmentReason { get { return Text(@"AdjustmentReason"); } }

		public Result LoadWriteOffSetupValues(int p_billTypeKey)
		{
			Result result = LoadByKey(p_billTypeKey, @"BillType");
			if (result.IsSuccess)
			{
				// The default setup's key comes from the loaded row, so it is loaded only after
				// that row is found.
				result += DefaultAdjustmentCode.LoadByKey(Key(@"DefaultAdjustmentCode"));
			}
			return result;
		}
	}

	public class BillType : BusinessComponent
	{
		public int BillTypeKey { get { return Key(@"Key"); } }
		public string BillingFamily { get { return Text(@"BillingFamily"); } }
	}
}
