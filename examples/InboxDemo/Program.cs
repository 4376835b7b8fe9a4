/*
 * Plays the host's part for a demo. It reads a body file and any attachment files named on the
 * command line. It then stores an AP setup row, an inbox-flagged mail account and one incoming
 * e-mail carrying those files, and prints what GARROTORInboxInq and GARROTORFileManager return.
 * The e-mail's creator and the inbox user share one random GUID, and the e-mail points at mail
 * account 1, which is saved just before it.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Web;
using PX.Data;
using PX.Objects.AP;
using PX.Objects.CR;
using PX.SM;
using TelriDor;

// Does the host's part: publishes the customization, stores a mail account and an e-mail with attachments,
// then opens the inbox and the file list.
internal static class Program
{
	private static int Main(string[] args)
	{
		byte[][] contents;
		// If any one file cannot be read, the whole list is emptied, so a single bad path gives
		// the usage message and exit code 2, the same as no arguments.
		try { contents = args.Select(File.ReadAllBytes).ToArray(); }
		catch (Exception) { contents = new byte[0][]; }
		if (contents.Length == 0)
		{
			Console.Error.WriteLine("usage: mono InboxDemo.exe BODY.html [ATTACHMENT ...]");
			return 2;
		}

		PXGraph host = new PXGraph();
		PXCache<APSetup> setup = new PXCache<APSetup>(host);
		// The setup row is saved first so that defaults which search APSetup, such as
		// CWIBAPBillFilter's Mark Email As Processed, find a row.
		setup.Insert(new APSetup());
		setup.Persist(PXDBOperation.Insert);
		new GARROTORUpdateUsrFieldDefaults().UpdateDatabase();

		EMailAccount account = new EMailAccount { EmailAccountID = 1 };
		PXCache<EMailAccount>.GetExtension<CWIBEMailAccountExt>(account).UsrGARROTORDisplayInInboxMaint = true;
		PXCache<EMailAccount> accounts = new PXCache<EMailAccount>(host);
		accounts.Insert(account);
		accounts.Persist(PXDBOperation.Insert);

		Guid user = Guid.NewGuid();
		CREmailActivityMaint mail = PXGraph.CreateInstance<CREmailActivityMaint>();
		CRSMEmail email = mail.Message.Insert(new CRSMEmail { ID = 1, EmailNoteID = Guid.NewGuid(), ClassID = CRActivityClass.Email, IsIncome = true, MPStatus = "PD",
			MailAccountID = 1, CreatedByID = user, StartDate = DateTime.Now, Body = Encoding.UTF8.GetString(contents[0]) });
		// contents[0] is the body, so the i-th path after it takes contents[i + 1]: for body.html
		// a.pdf b.png, a.pdf gets contents[1] and b.png gets contents[2].
		PX.SM.FileInfo[] files = args.Skip(1).Select((path, i) => new PX.SM.FileInfo(Path.GetFileName(path), null, contents[i + 1])).ToArray();
		foreach (PX.SM.FileInfo file in files)
			PXGraph.CreateInstance<UploadFileMaintenance>().SaveFile(file);
		PXNoteAttribute.SetFileNotes(mail.Message.Cache, email, files.Select(f => f.UID.Value).ToArray());
		mail.Actions.PressSave();

		GARROTORInboxInq inbox = PXGraph.CreateInstance<GARROTORInboxInq>();
		inbox.Accessinfo.UserID = user;
		Console.WriteLine("Inbox:");
		foreach (CRSMEmail row in inbox.Emails.Select())
			Console.WriteLine($"  e-mail {row.ID} received {row.StartDate:yyyy-MM-dd HH:mm}, {PXNoteAttribute.GetFileNotes(inbox.Emails.Cache, row).Length} file(s)");
		inbox.Emails.Current = email;
		// The dialog's answer is set to OK before Relate is pressed, so the dialog counts as
		// confirmed; any PXException the action raises is printed and the run goes on to the file
		// list.
		inbox.APBillFilter.View.Answer = WebDialogResult.OK;
		try { inbox.Relate.Press(); }
		catch (PXException e) { Console.WriteLine("Create AP Bill: " + e.Message); }

		HttpContext.Current = new HttpContext(new HttpRequest("", "http://localhost/", "fileID=" + email.NoteID), new HttpResponse(TextWriter.Null));
		Console.WriteLine("Files:");
		foreach (GARROTORImageURL row in PXGraph.CreateInstance<GARROTORFileManager>().ImageUrl.Select())
			Console.WriteLine($"  {row.FileName}  {row.ThumbnailURL}  in AP bill: {row.InAPBill == true}");
		return 0;
	}
}
