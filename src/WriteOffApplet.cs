/*
 * Drives a modal form that writes off part of a bill. SetDefaultValues stores a new adjustment
 * component and a new bill component in CompList, and every later method fetches them from there.
 * InitView(object) loads the applet's bill by the caller's key and seeds the adjustment from the
 * bill type's write-off setup before opening the modal window. InitialLoad reconciles account
 * credits, reloads the bill and fills the principal, penalty and maximum boxes. The popup callback
 * sets the adjustment type. OnClickWriteOff validates the amount and calls WriteOffBillAmount,
 * closing the window only on success.
 */
using System;
using Welririx.Core;
using Welririx.Core.Business;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;

namespace Welririx.Billing
{
	public class WriteOffApplet : ChildVisualApplet
	{
		/// <summary>
		/// These are the codes attached to error Results that this applet raises.
		/// </summary>
		private struct AppletResultCodes
		{
			public const Int64 NULLComponent = 0;
			public const Int64 FAILGeneric = 1;
			public const Int64 FAILEDLoad = 2;
			public const Int64 FAILEDOperation = 3;

		}

		#region constants
		/// <summary>
		/// This relative path is appended to PagePath in PageUrl.
		/// </summary>
		private const string m_WRITEOFF_Page = @"/WriteOff.aspx";

		/// <summary>
		/// These are the modal window dimensions passed to OpenModalWindow in InitView(object).
		/// </summary>
		private const int m_Width = 700;
		private const int m_Height = 395;

		//EditBox, Button ETC GUI controls
		private const string m_WRITEOFF_PageTitle = @"Write Off";

		//Widget
		private const string m_editbox_adjustmentReason = "ebAdjustmentReason";
		/// <summary>
		/// These are control IDs. InitialLoad looks them up with FindControl, and OnClickWriteOff
		/// uses the principal ID to target its validation messages.
		/// </summary>
		private const string m_editbox_principal = "ebPrincipalAmount";
		private const string m_editbox_penalty = "ebPenaltyAmount";
		private const string m_editbox_adjustmentType = "ebAdjustmentType";
		private const string m_editbox_maxAdjustmentAmount = "ebMaxAdjusmtmentAmount";

		private const string m_checkbox_waivePenalty = "cbWaivePenalty";

		// Components Names
		private const string m_WRITEOFFRMoniker = @"Welririx.Billing.WriteOff";
		/// <summary>
		/// This moniker is passed to CallChildApplet to open the adjustment type popup.
		/// </summary>
		private const string m_ADJUSTMENTTYPEMoniker = @"Welririx.Billing.LineItemSearchApplet";
		private const string m_AdjustmentMoniker = @"Welririx.Billing.Adjustment";
		private const string m_BillMoniker = @"Welririx.Billing.Bill";

		/// <summary>
		/// These are the keys under which components are stored in CompList. SetDefaultValues
		/// registers the adjustment and bill under m_Adjustment and m_BILL.
		/// </summary>
		private const string m_WRITEOFFR = @"WriteOff";
		private const string m_Adjustment = @"Adjustment";
		private const string m_BILL = @"Bill";
		private const string m_LINEITEM = @"LineItem";


		/// <summary>
		/// These are the names of localized validation strings. The invalid-amount string receives
		/// the unpaid principal, formatted as currency.
		/// </summary>
		private const string m_invalidWriteOffAmount = @"InvalidWriteOffAmount";
		private const string m_zeroWriteOffAmount = @"ZeroWriteOffAmount";

		#endregion


		/// <summary>
		/// Sets URL to the page that will be launched.
		/// </summary>
		protected override string PageUrl
		{
			get
			{
				return base.PagePath + m_WRITEOFF_Page;
			}
		}

		/// <summary>
		/// Creates the adjustment and bill components used by the form.
		/// </summary>
		protected override Result SetDefaultValues()
		{
			Result result = Result.Success;

			// Components are created only if the base defaults succeeded. Several methods cast
			// CompList entries without a null check, so they depend on this step.
			result += base.SetDefaultValues();
			if (result.IsSuccess)
			{
				IAdjustment adjustment = (IAdjustment)ServerApplication.NewComponent(m_AdjustmentMoniker, this.CurrentUser.UserInfo);
				this.CompList.Add(adjustment, m_Adjustment);

				IBill bill = (IBill)ServerApplication.NewComponent(m_BillMoniker, this.CurrentUser.UserInfo);
				this.CompList.Add(bill, m_BILL);
			}
			return result;
		}

		#region Override methods
		protected override void CleanUpStateSettings()
		{
			base.CleanUpStateSettings();
		}
		
		public override Result InitView()
		{
			Result result = Result.Success;

			// Without the access right, no page is set and the result stays Success.
			if (this.CurrentUser.HasAccess(34802))
			{
				result += this.SetViewPage(this.PageUrl);
			}

			return result;
		}

		public override Result InitView(object p_object)
		{
			Result result = Result.Success;

			// A null argument skips everything, including the window. A non-bill argument skips
			// loading but still opens the window.
			if (this.CurrentUser.HasAccess(34802) && p_object != null)
			{
				IBill bill = p_object as IBill;
				if (bill != null)
				{
					//so, we can primary load by Key
					IBill internalBill = (IBill)this.CompList.GetByID(m_BILL);
					// Only the key is copied, so the applet's own bill is filled by LoadByKey
					// rather than taken from the caller's object.
					internalBill.BillKey = bill.BillKey;

					// Reload the bill to make sure we have updated info
					result += internalBill.LoadByKey();
					if (result.IsSuccess)
					{
						IAdjustment adjustment = (IAdjustment)this.CompList.GetByID(m_Adjustment);
						// The write-off setup component is created for each call and is not kept
						// in CompList.
						IBillTypeWriteOff billTypeWriteOff = ServerApplication.NewComponent(@"Welririx.Billing.BillTypeWriteOff", this.CurrentUser.UserInfo) as IBillTypeWriteOff;

						adjustment.BillType = internalBill.BillType;

						result += billTypeWriteOff.LoadWriteOffSetupValues(internalBill.BillType.BillTypeKey);
						if (result.IsSuccess)
						{
							// The defaults apply only when the setup loads; otherwise the
							// adjustment keeps just its bill type.
							adjustment.AdjustmentTypeSetup = billTypeWriteOff.DefaultAdjustmentCode;
							adjustment.Reason = billTypeWriteOff.AdjustmentReason;
						}
					}
				}
				// The window opens even when loading failed; the accumulated result carries that
				// failure.
				result += this.OpenModalWindow(this.PageUrl, m_Width, m_Height, m_WRITEOFF_PageTitle);
			}
			return result;
		}

		protected override Result InitialLoad()
		{
			Result result = Result.Success;

			IBill bill;

			bill = (IBill)this.CompList.GetByID(m_BILL);

			if (result.IsSuccess	&&
				bill.Account.HasCredits)
			{

				// Reconciliation runs only when the account has credits. If it clears them, the
				// account is reloaded and its credit flag turned off. Plain assignment at the
				// reload loses nothing, because result is a success at that point.
				result += bill.Account.ReconcileAccount(NullDefault.DateTimeDefault);

				if ((result.IsSuccess) && (!bill.Account.HasCredits)) 
				{
					result = bill.Account.Load();
					result += bill.Account.TurnCreditFlagOff();
				}

			}

			if (result.IsSuccess)
			{
				result += bill.Load();
			}

			// The boxes are filled even if loading failed. A missing control gives null from the
			// as cast.
			EditBox editControl_principal = this.FindControl(m_editbox_principal) as EditBox;
			// Unpaid principal is positive when owed; negating it gives the write-off amount, for
			// example 125.50 is shown as ($125.50).
			editControl_principal.Value = (GetUnpaidPrincipal(bill) * -1).ToString("C");

			EditBox editControl_penalty = this.FindControl(m_editbox_penalty) as EditBox;
			// The penalty is shown unnegated, so 12 displays as $12.00.
			editControl_penalty.Value = (GetUnpaidPenalty(bill)).ToString("C");

			EditBox editControl_maxAdjustmentAmount = this.FindControl(m_editbox_maxAdjustmentAmount) as EditBox;
			// The maximum is the absolute unpaid principal, so -40 or 40 both display as $40.00.
			editControl_maxAdjustmentAmount.Value = (Math.Abs(GetUnpaidPrincipal(bill)).ToString("C"));

			if (result.IsSuccess)
			{
				result += base.InitialLoad();
			}
			return result;
		}
		#endregion

		public Result OnClickAdjustmentTypePopup()
		{
			Result result = Result.Success;

			IAdjustment adjustment = this.CompList.GetByID(m_Adjustment) as IAdjustment;

			// Opens the line-item search filtered to adjustment setups in category CR for the bill
			// type's billing family. It needs adjustment.BillType, which only InitView(object)
			// sets, and its selection arrives in OnCloseAdjustmentTypePopup.
			result += base.CallChildApplet(m_ADJUSTMENTTYPEMoniker,
											new EventDelegate(OnCloseAdjustmentTypePopup),
											LineItemSetupTypeIndicator.f_Adjustment, //lineItemSetupType
											@"CR", //lineItemSetupCategory
											adjustment.BillType.BillingFamily); //billingFamily

			return result;
		}

		public Result OnCloseAdjustmentTypePopup(params object[] p_objAdjustmentType)
		{
			Result result = Result.Success;

			// Without a GridState first argument, or with no rows selected, nothing changes and
			// Success is returned.
			if (p_objAdjustmentType != null &&
				p_objAdjustmentType.Length > 0 &&
				p_objAdjustmentType[0] is GridState)
			{
				GridState state = p_objAdjustmentType[0] as GridState;
				if (state != null && state.SelectedRows.Count > 0)
				{
					IAdjustment adjustment = (IAdjustment)this.CompList.GetByID(m_Adjustment);
					if (adjustment != null)
					{
						// Only the first selected row is used. Its code and key are copied, and
						// LoadByKey fills the rest of the setup before focus moves to the reason
						// box.
						adjustment.AdjustmentTypeSetup.Code = Converter.CastToString(state.SelectedRows[0].Cells[@"LineItemSetup.Code"].Value);
						adjustment.AdjustmentTypeSetup.LineItemSetupKey = Converter.CastToInt(state.SelectedRows[0].Cells[@"LineItemSetup.LineItemSetupKey"].Value);
						result += adjustment.AdjustmentTypeSetup.LoadByKey();
						result += this.Page.AddCommand(new CmdSetFocus(m_editbox_adjustmentReason));
					}
					else
					{
						result += new Result(this, AppletResultCodes.NULLComponent, ResultSeverity.f_Error,
							@"WriteOff component is NULL in OnCloseAdjustmentTypePopup().");
					}
				}
			}

			return result;
		}

		public Result OnClickWriteOff()
		{
			Result result = Result.Success;

			IAdjustment adjustment = this.CompList.GetByID(m_Adjustment) as IAdjustment;

			IBill bill = this.CompList.GetByID(m_BILL) as IBill;

			if (adjustment != null && bill != null)
			{
				decimal principalAmount = adjustment.Amount;
				// Write-off amounts are negative, so adding one reduces the principal; for
				// example, unpaid 100 and amount -30 give 70.
				decimal newBillPrincipalAmount = this.GetUnpaidPrincipal(bill) + principalAmount;
				// Each failed check queues a message and returns without writing off, so the
				// window stays open. For example, unpaid 100 with amount -150 gives -50 and
				// reports $100.00.
				if (newBillPrincipalAmount < 0)
				{
					return this.Page.AddCommand(new CmdSetValidationMsg(GetDecoratedName(m_editbox_principal), base.LoadLocalString(m_invalidWriteOffAmount, this.GetUnpaidPrincipal(bill).ToString("C"))));
				}
				// A zero amount still passes when unpaid penalty is non-zero, for example
				// principal 0 with penalty 5.
				if (principalAmount == 0 && GetUnpaidPenalty(bill) == 0)
				{
					return this.Page.AddCommand(new CmdSetValidationMsg(GetDecoratedName(m_editbox_principal), base.LoadLocalString(m_zeroWriteOffAmount)));
				}
				if (principalAmount > 0)
				{
					return this.Page.AddCommand(new CmdSetValidationMsg(GetDecoratedName(m_editbox_principal), "Write off amount cannot be greater than 0."));
				}
					
				Boolean waivePenalty = GetControlValContaining<Boolean>(m_checkbox_waivePenalty);

				// The waive flag read from the checkbox is passed with the adjustment, so the bill
				// performs the write-off itself.
				result += bill.WriteOffBillAmount(adjustment, waivePenalty);

                if (result.IsSuccess)
                {
                    result += this.CloseModalView();
                }
                else
				{
					// A failure adds this error to the bill's result and leaves the window open.
					result += new Result(this, AppletResultCodes.FAILEDOperation, ResultSeverity.f_Error,
						@"Write Off failed in OnClickWriteOff().");
				}

			}

			return result;
		}

		public Result OnTextChangedPrincipal()
		{
			IAdjustment adjustment = (IAdjustment)this.CompList.GetByID(m_Adjustment);
			if (adjustment != null) 
			{	
				// Flips the sign so that a typed 30 becomes -30. Zero or negative amounts are left
				// unchanged.
				if (adjustment.Amount > 0)
				{
					adjustment.Amount *= -1;
				}
			}

			return Result.Success;
		}
        /// <summary>
        /// Calculates the sum of unpaid Principal, Deposit and the negation of Principal and Deposit Adjustments, Payments, and Rebates
        /// </summary>
		private decimal GetUnpaidPrincipal(IBill bill)
		{
            // Payments, adjustments and rebates are added, so they net out only when stored as
            // negatives. For example, principal 200 and PRPayment -80, with the rest zero, give
            // 120.
            return bill.Principal + bill.PRPayment + bill.PRAdjustment + bill.PRRebates + bill.Deposit + bill.DepositAdjustment + bill.DepositPayment;
		}
        /// <summary>
        /// Calculates the sum of unpaid Penalty and the negation of Penalty Adjustments and Payments
        /// </summary>
		private decimal GetUnpaidPenalty(IBill bill)
		{
			// For example, penalty 15, PEPayment -5 and PEAdjustment 0 give 10.
			return bill.Penalty + bill.PEPayment + bill.PEAdjustment;
		}
	}

}
