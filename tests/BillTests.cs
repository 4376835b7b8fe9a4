/*
 * Drives the bill dialog end to end: a test fills the dialog's filter for an email, presses
 * Relate, and takes the new bill from the APInvoiceEntry graph carried by the redirect exception.
 * It then checks the email's processed row and whether the user's inbox still lists the email. The
 * last test follows how the filter fills in its branch, flag, account and subaccount.
 */
using System;
using PX.Data;
using PX.Objects.AP;
using PX.Objects.CR;
using PX.Objects.EP;
using PX.Objects.PM;
using Xunit;
using static TelriDor.Tests.Host;

namespace TelriDor.Tests
{
	public class BillTests
	{
		/// <summary>
		/// The preset View.Answer plays the user's reply to the dialog: OK lets Relate go on, and
		/// Cancel stops it.
		/// </summary>
		private static GARROTORInboxInq Dialog(Guid user, CRSMEmail email, int? vendor, bool markEmailAsProcessed, WebDialogResult answer = WebDialogResult.OK)
		{
			GARROTORInboxInq inbox = Inbox(user, email);
			// Selecting the preview first loads the email's files, and with auto-check on, its
			// PDFs come ticked for the bill.
			inbox.ImageUrl.Select();
			inbox.APBillFilter.Current = new CWIBAPBillFilter { VendorID = vendor, docdate = new DateTime(2026, 12, 1), FinPeriodID = "202612", invoiceNbr = "INV-7", description = "Paper",
				amount = 12.5m, LineBranchID = 3, InventoryID = 4, AccountID = 5, SubID = 6, NonBillable = true, CostCodeID = 7, ProjectID = 8, TaskID = 9, MarkEmailAsProcessed = markEmailAsProcessed };
			inbox.APBillFilter.View.Answer = answer;
			return inbox;
		}

		[Fact]
		public void CreateApBillSavesTheBillWithTheTickedFilesAndMarksTheEmail()
		{
			Setup(autoCheckPdfFiles: true, markEmailAsProcessed: false);
			Guid user = Guid.NewGuid(), pdf = SaveFile("bill.pdf");
			CRSMEmail email = Email(user, files: new[] { SaveFile("note.txt"), pdf });

			// Relate ends by redirecting, and the exception's Graph holds the new bill and its
			// line as current rows.
			APInvoiceEntry entry = (APInvoiceEntry)Assert.Throws<PXRedirectRequiredException>(() => Dialog(user, email, 10, true).Relate.Press()).Graph;
			APInvoice bill = entry.Document.Current;
			Assert.Equal("10 2026-12-01 202612 INV-7 Paper 12.5", $"{bill.VendorID} {bill.DocDate:yyyy-MM-dd} {bill.FinPeriodID} {bill.InvoiceNbr} {bill.DocDesc} {bill.CuryOrigDocAmt}");
			APTran line = entry.Transactions.Current;
			Assert.Equal(bill.RefNbr + " 3 12.5 4 5 6 True 7 8 9", $"{line.RefNbr} {line.BranchID} {line.CuryLineAmt} {line.InventoryID} {line.AccountID} {line.SubID} {line.NonBillable} {line.CostCodeID} {line.ProjectID} {line.TaskID}");
			// Only the ticked bill.pdf moves to the bill; note.txt does not.
			Assert.Equal(new[] { pdf }, PXNoteAttribute.GetFileNotes(null, bill));
			GARROTORProcessed processed = Processed(email);
			// The setup says not to mark emails, but the dialog's own flag is true, so the row
			// carries the bill number and True.
			Assert.Equal(bill.RefNbr + " True", $"{processed.APRefNbr} {processed.Processed}");
			Assert.DoesNotContain(email.ID, InboxList(user));
		}

		[Fact]
		public void CreateApBillSplitsCancelsAndStopsOnAFailedSave()
		{
			Guid user = Guid.NewGuid();
			CRSMEmail split = Email(user), refused = Email(user);
			// With the flag false the email is split: the row gets the SPLIT marker and False, and
			// the email stays listed for another bill.
			Assert.Throws<PXRedirectRequiredException>(() => Dialog(user, split, 10, false).Relate.Press());
			GARROTORProcessed processed = Processed(split);
			Assert.Equal(TX.GARROTORMessages.SPLIT + " False", $"{processed.APRefNbr} {processed.Processed}");
			Assert.Contains(split.ID, InboxList(user));
			APInvoiceEntry entry = (APInvoiceEntry)Assert.Throws<PXRedirectRequiredException>(() => Dialog(user, split, 10, true).Relate.Press()).Graph;
			Assert.Equal(entry.Document.Current.RefNbr + " True", $"{Processed(split).APRefNbr} {Processed(split).Processed}");

			// A cancelled dialog returns quietly and, as the last assert shows, writes no
			// processed row.
			Dialog(user, refused, 10, true, WebDialogResult.Cancel).Relate.Press();
			// A missing vendor fails the save with the required-field message built from the
			// field's display name.
			Assert.Equal("'Vendor' cannot be empty.", Assert.Throws<PXException>(() => Dialog(user, refused, null, true).Relate.Press()).Message);
			Assert.Null(Processed(refused));
		}

		[Fact]
		public void MarkEmailProcessedTakesTheEmailOutOfTheInbox()
		{
			Guid user = Guid.NewGuid();
			CRSMEmail fresh = Email(user), split = Email(user);
			// split starts with an unfinished SPLIT row, so marking it acts on an email that
			// already has one.
			Store(new GARROTORProcessed { EmailGUID = split.EmailNoteID, APRefNbr = TX.GARROTORMessages.SPLIT, Processed = false });
			Inbox(user, fresh).MarkProcessed.Press();
			Inbox(user, split).MarkProcessed.Press();

			GARROTORProcessed processed = Processed(fresh);
			Assert.Equal(TX.GARROTORMessages.NA + " True", $"{processed.APRefNbr} {processed.Processed}");
			Assert.True(Processed(split).Processed);
			Assert.Empty(InboxList(user));
		}

		[Fact]
		public void BillDialogTakesItsDefaultsFromTheUserSetupVendorAndTask()
		{
			Setup(autoCheckPdfFiles: true, markEmailAsProcessed: true);
			int vendor = NextID(), employee = NextID(), task = NextID();
			Store(new Vendor { BAccountID = vendor, Type = BAccountType.VendorType }, new Vendor { BAccountID = employee, Type = BAccountType.EmployeeType });
			Store(new Location { BAccountID = vendor, VExpenseAcctID = 10, VExpenseSubID = 20 }, new Location { BAccountID = employee, VExpenseAcctID = 11, VExpenseSubID = 21 });
			Store(new EPEmployee { BAccountID = employee, ExpenseAcctID = 30 });
			Store(new PMTask { TaskID = task, DefaultSubID = 50 });

			GARROTORInboxInq inbox = Inbox(Guid.NewGuid());
			// The branch is set before APBillFilter.Current is first read, and the expected 2
			// relies on that order.
			inbox.Accessinfo.BranchID = 2;
			CWIBAPBillFilter filter = inbox.APBillFilter.Current;
			Assert.Equal("2 True", $"{filter.LineBranchID} {filter.MarkEmailAsProcessed}");

			string Change(Action<CWIBAPBillFilter> change)
			{
				change(filter);
				inbox.APBillFilter.Update(filter);
				return $"{filter.AccountID} {filter.SubID}";
			}
			// Each change goes through Update so the defaults run: a vendor brings its location's
			// account and subaccount, 10 and 20.
			Assert.Equal("10 20", Change(f => f.VendorID = vendor));
			// An employee-type vendor takes the employee's account 30 and keeps subaccount 20, not
			// its location's 21; clearing the vendor then empties only the account.
			Assert.Equal("30 20", Change(f => f.VendorID = employee));
			Assert.Equal(" 20", Change(f => f.VendorID = null));
			// A task brings its default subaccount 50; with an inventory item given, a vendor then
			// brings no account and the 50 stays.
			Assert.Equal(" 50", Change(f => f.TaskID = task));
			Assert.Equal(" 50", Change(f => { f.InventoryID = 1; f.VendorID = vendor; }));
		}
	}
}
