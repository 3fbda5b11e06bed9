/*
 * Reads a bill's amounts from named columns and loads its account and bill type after it.
 * Account.ReconcileAccount walks the account's bills oldest first and lets each bill's ApplyCredit
 * take what it can of the remaining credit, each bill saving itself and the account saving last.
 * WriteOffBillAmount books an adjustment, can cancel the open penalty, records an Adjustment row
 * and saves.
 */
using System;
using System.Linq;
using System.Xml.Linq;
using Welririx.Core;
using Welririx.Core.Business;

namespace Welririx.Billing
{
	public interface IBill
	{
		int BillKey { get; set; }
		decimal Principal { get; }
		decimal PRPayment { get; }
		decimal PRAdjustment { get; }
		decimal PRRebates { get; }
		decimal Deposit { get; }
		decimal DepositAdjustment { get; }
		decimal DepositPayment { get; }
		decimal Penalty { get; }
		decimal PEPayment { get; }
		decimal PEAdjustment { get; }
		Account Account { get; }
		BillType BillType { get; }
		Result LoadByKey();
		Result Load();
		Result WriteOffBillAmount(IAdjustment p_adjustment, bool p_waivePenalty);
	}

	/// <summary>
	/// A bill; its charges are positive, its payments and adjustments negative.
	/// </summary>
	public class Bill : BusinessComponent, IBill
	{
		public int BillKey { get { return Key(@"Key"); } set { Set(@"Key", value); } }
		public decimal Principal { get { return Amount(@"Principal"); } }
		public decimal PRPayment { get { return Amount(@"PRPayment"); } }
		public decimal PRAdjustment { get { return Amount(@"PRAdjustment"); } }
		public decimal PRRebates { get { return Amount(@"PRRebates"); } }
		public decimal Deposit { get { return Amount(@"Deposit"); } }
		public decimal DepositAdjustment { get { return Amount(@"DepositAdjustment"); } }
		public decimal DepositPayment { get { return Amount(@"DepositPayment"); } }
		public decimal Penalty { get { return Amount(@"Penalty"); } }
		public decimal PEPayment { get { return Amount(@"PEPayment"); } }
		public decimal PEAdjustment { get { return Amount(@"PEAdjustment"); } }
		public Account Account { get; } = new Account();
		public BillType BillType { get; } = new BillType();

		public Result LoadByKey()
		{
			Result result = LoadByKey(BillKey);
			// The account and bill type keys come from the bill row, so they are loaded only once
			// that row has loaded; their errors join the same result.
			if (result.IsSuccess)
			{
				result += Account.LoadByKey(Key(@"Account"));
				result += BillType.LoadByKey(Key(@"BillType"));
			}
			return result;
		}

		public Result Load()
		{
			return LoadByKey();
		}

		internal decimal ApplyCredit(decimal p_credit)
		{
			// Pays toward principal plus deposit, penalty left out, clamping the credit between 0
			// and that balance: Principal 100 and PRPayment -30 give 70, so a credit of 50 pays 50
			// and one of 90 pays 70.
			decimal paid = Math.Max(0, Math.Min(p_credit, Principal + PRPayment + PRAdjustment + PRRebates + Deposit + DepositAdjustment + DepositPayment));
			Set(@"PRPayment", PRPayment - paid);
			Save();
			return paid;
		}

		public Result WriteOffBillAmount(IAdjustment p_adjustment, bool p_waivePenalty)
		{
			// Checked before any column changes, so a typeless adjustment leaves the bill as it
			// was.
			if (p_adjustment.AdjustmentTypeSetup.LineItemSetupKey == 0)
			{
				return new Result(this, 3, ResultSeverity.f_Error, @"The adjustment has no type.");
			}
			Set(@"PRAdjustment", PRAdjustment + p_adjustment.Amount);
			if (p_waivePenalty)
			{
				// Replaces any earlier penalty adjustment so the penalty nets to 0: Penalty 20 and
				// PEPayment -5 give PEAdjustment -15.
				Set(@"PEAdjustment", -Penalty - PEPayment);
			}
			Store.Data.Add(new XElement(@"Adjustment", new XAttribute(@"Bill", BillKey), new XAttribute(@"Type", p_adjustment.AdjustmentTypeSetup.LineItemSetupKey),
				new XAttribute(@"Reason", p_adjustment.Reason), new XAttribute(@"Amount", p_adjustment.Amount)));
			return Save();
		}
	}

	/// <summary>
	/// An account, whose credit pays its bills on reconcile.
	/// </summary>
	public class Account : BusinessComponent
	{
		public bool HasCredits { get { return Amount(@"Credit") > 0; } }

		public Result Load()
		{
			return LoadByKey(Key(@"Key"));
		}

		// Pays the bills oldest first; p_asOf is not used.
		public Result ReconcileAccount(DateTime p_asOf)
		{
			Result result = Result.Success;

			foreach (XElement row in Store.Data.Elements(@"Bill").Where(b => (int)b.Attribute(@"Account") == Key(@"Key")).OrderBy(b => (DateTime)b.Attribute(@"Date")))
			{
				Bill bill = new Bill();
				bill.BillKey = (int)row.Attribute(@"Key");
				result += bill.LoadByKey();
				// Credit drops by what this bill took, so the next bill sees only the rest: Credit
				// 100 over balances 60 and 70 pays 60, then 40.
				Set(@"Credit", Amount(@"Credit") - bill.ApplyCredit(Amount(@"Credit")));
			}
			result += Save();
			return result;
		}

		public Result TurnCreditFlagOff()
		{
			Set(@"CreditFlag", false);
			return Save();
		}
	}
}
