/*
 * Helpers that store rows, save files and build the emails, bills, setup and inbox graphs the
 * tests drive, and that read back a user's inbox list and an email's processed row.
 */
using System;
using System.Linq;
using PX.Data;
using PX.Objects.AP;
using PX.Objects.CR;
using PX.SM;
using TelriDor;
using Xunit;

// The rows live in one process-wide store, so the tests run one at a time and each uses IDs of its own.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace TelriDor.Tests
{
	internal static class Host
	{
		private static int lastID = 1000;

		/// <summary>
		/// Starts at 1001 and only grows, so each test's accounts, vendors and tasks stay apart.
		/// </summary>
		internal static int NextID() => ++lastID;

		internal static void Store<T>(params T[] rows) where T : class
		{
			// Each call uses its own graph and cache and persists all the inserted rows at once.
			PXCache<T> cache = new PXCache<T>(new PXGraph());
			foreach (T row in rows)
				cache.Insert(row);
			cache.Persist(PXDBOperation.Insert);
		}

		internal static Guid SaveFile(string name)
		{
			FileInfo file = new FileInfo(name, null, new byte[] { 1 });
			PXGraph.CreateInstance<UploadFileMaintenance>().SaveFile(file);
			// SaveFile assigns the UID on the object passed in, so it is read back from there.
			return file.UID.Value;
		}

		internal static CRSMEmail Email(Guid user, Action<CRSMEmail> change = null, bool shown = true, params Guid[] files)
		{
			EMailAccount account = new EMailAccount { EmailAccountID = NextID() };
			// Each email gets a new account, whose extension flag says whether its emails may show
			// in the inbox.
			PXCache<EMailAccount>.GetExtension<CWIBEMailAccountExt>(account).UsrGARROTORDisplayInInboxMaint = shown;
			Store(account);
			// ID reuses the account's number, and StartDate is today plus that many minutes: an
			// email on account 1005 starts 1005 minutes in, after one on 1004, so later emails
			// list first.
			CRSMEmail email = new CRSMEmail { NoteID = Guid.NewGuid(), ID = account.EmailAccountID, EmailNoteID = Guid.NewGuid(), ClassID = CRActivityClass.Email, IsIncome = true,
				MPStatus = "PD", MailAccountID = account.EmailAccountID, CreatedByID = user, StartDate = DateTime.Today.AddMinutes(account.EmailAccountID.Value), Body = "<p>Hello &amp; welcome</p>" };
			// Changes run before the insert, so a test can override any of these fields.
			change?.Invoke(email);
			CREmailActivityMaint graph = PXGraph.CreateInstance<CREmailActivityMaint>();
			graph.Message.Insert(email);
			if (files.Length > 0)
				PXNoteAttribute.SetFileNotes(graph.Message.Cache, email, files);
			graph.Actions.PressSave();
			return email;
		}

		internal static void Bill(Guid file)
		{
			APInvoiceEntry entry = PXGraph.CreateInstance<APInvoiceEntry>();
			// The bill, with vendor 1, exists to hold the file, so the inbox shows that file as
			// already in a bill.
			PXNoteAttribute.SetFileNotes(entry.Document.Cache, entry.Document.Insert(new APInvoice { VendorID = 1 }), file);
			entry.Actions.PressSave();
		}

		// The AP setup row that the inbox reads: the first one stored.
		internal static void Setup(bool? autoCheckPdfFiles, bool markEmailAsProcessed)
		{
			APSetup row = PXGraph.CreateInstance<GARROTORInboxInq>().APSetup.Select();
			if (row == null)
				Store(row = new APSetup());
			// The flags are set on the row's extension without a save, and later inbox graphs read
			// them from there.
			CWIBAPSetupExt setup = PXCache<APSetup>.GetExtension<CWIBAPSetupExt>(row);
			setup.UsrGARROTORAutoCheckPdfFiles = autoCheckPdfFiles;
			setup.UsrGARROTORMarkEmailAsProcessed = markEmailAsProcessed;
		}

		internal static GARROTORInboxInq Inbox(Guid user, CRSMEmail current = null)
		{
			GARROTORInboxInq inbox = PXGraph.CreateInstance<GARROTORInboxInq>();
			inbox.Accessinfo.UserID = user;
			inbox.Emails.Current = current;
			return inbox;
		}

		internal static int?[] InboxList(Guid user) => Inbox(user).Emails.Select().Select(r => ((CRSMEmail)r).ID).ToArray();

		/// <summary>
		/// Null when the email has no processed row.
		/// </summary>
		internal static GARROTORProcessed Processed(CRSMEmail email) =>
			PXSelect<GARROTORProcessed, Where<GARROTORProcessed.emailGUID, Equal<Required<GARROTORProcessed.emailGUID>>>>.Select(new PXGraph(), email.EmailNoteID);
	}
}
