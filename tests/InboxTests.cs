/*
 * Checks what the inbox shows: which emails a user sees and in what order, the preview of the
 * current email's files with their ticks and bill flags, and the query-string file list. It also
 * covers the attached body PDF, the setup defaults set on publishing, and the stop after a refused
 * licence.
 */
using System;
using System.IO;
using System.Linq;
using System.Web;
using PdfSharp.Pdf;
using PdfSharp.Pdf.Content;
using PdfSharp.Pdf.Content.Objects;
using PdfSharp.Pdf.IO;
using PX.Data;
using PX.Objects.AP;
using PX.Objects.CR;
using PX.SM;
using Xunit;
using static TelriDor.Tests.Host;

namespace TelriDor.Tests
{
	public class InboxTests
	{
		[Fact]
		public void PublishingSetsBothSetupFlagsThatAreEmpty()
		{
			APSetup setup = new APSetup();
			Store(setup);
			// The new row's flags start empty, and the plug-in's update sets both to true.
			new GARROTORUpdateUsrFieldDefaults().UpdateDatabase();
			CWIBAPSetupExt extension = PXCache<APSetup>.GetExtension<CWIBAPSetupExt>(setup);
			Assert.True(extension.UsrGARROTORMarkEmailAsProcessed);
			Assert.True(extension.UsrGARROTORAutoCheckPdfFiles);
		}

		[Fact]
		public void InboxListsTheUsersOpenIncomingEmailsNewestFirst()
		{
			Guid user = Guid.NewGuid();
			int contact = NextID();
			CRSMEmail older = Email(user);
			Store(new GARROTORProcessed { EmailGUID = older.EmailNoteID, APRefNbr = TX.GARROTORMessages.SPLIT, Processed = false });
			// Made by another user but owned by the user's contact, which is set below, so it is
			// listed.
			CRSMEmail owned = Email(user, e => { e.CreatedByID = Guid.NewGuid(); e.OwnerID = contact; });
			// The next five stay out: another activity class, outgoing, deleted, on an account
			// hidden from the inbox, and of another user; so does the fully processed email.
			Email(user, e => e.ClassID = CRActivityClass.Email + 1);
			Email(user, e => e.IsIncome = false);
			Email(user, e => e.MPStatus = MailStatusListAttribute.Deleted);
			Email(user, shown: false);
			Email(Guid.NewGuid());
			CRSMEmail processed = Email(user);
			Store(new GARROTORProcessed { EmailGUID = processed.EmailNoteID, APRefNbr = "000001", Processed = true });

			GARROTORInboxInq inbox = Inbox(user);
			inbox.Accessinfo.ContactID = contact;
			// The split email still shows, and owned, created later, comes ahead of it.
			Assert.Equal(new[] { owned.ID, older.ID }, inbox.Emails.Select().Select(r => ((CRSMEmail)r).ID));
		}

		[Fact]
		public void AfterTheLicenceIsRefusedTheActionsStopAndThePreviewIsEmpty()
		{
			Guid user = Guid.NewGuid();
			CRSMEmail email = Email(user, files: SaveFile("a.pdf"));
			GARROTORInboxInq inbox = Inbox(user);
			// Assert.Single selects the Emails view; after it the test expects each action to fail
			// with the licence message and the preview to be empty.
			Assert.Single(inbox.Emails.Select());
			inbox.Emails.Current = email;
			inbox.APBillFilter.View.Answer = WebDialogResult.OK;
			foreach (PXAction action in new PXAction[] { inbox.Relate, inbox.MarkProcessed, inbox.AttachEmailBody })
				Assert.Equal(TX.GARROTORMessages.INVALID_LICENSE_MESSAGE, Assert.Throws<PXException>(() => action.Press()).Message);
			Assert.Empty(inbox.ImageUrl.Select());
		}

		/// <summary>
		/// Rows read as name:type:ticked:in-bill, with a null showing as nothing.
		/// </summary>
		private static string Preview(PXSelectBase<GARROTORImageURL> view) =>
			string.Join(",", view.Select().Select(r => (GARROTORImageURL)r).Select(f => $"{f.FileName}:{f.FileType}:{f.Selected}:{f.InAPBill}"));

		[Fact]
		public void PreviewListsTheCurrentEmailsFilesPdfFirstAndKeepsTicksUntilTheEmailChanges()
		{
			Setup(autoCheckPdfFiles: false, markEmailAsProcessed: true);
			Guid user = Guid.NewGuid(), text = SaveFile("b.txt");
			CRSMEmail email = Email(user, files: new[] { SaveFile("c.PDF"), text, SaveFile("a.pdf") });
			Bill(text);

			GARROTORInboxInq inbox = Inbox(user, email);
			// PDFs, whatever their extension's case, come first as type 0, a.pdf ahead of c.PDF
			// though attached after it; b.txt is type 1, unticked, and True for being in a bill.
			Assert.Equal("a.pdf:0:False:,c.PDF:0:False:,b.txt:1::True", Preview(inbox.ImageUrl));
			GARROTORImageURL first = inbox.ImageUrl.Select();
			Assert.Equal(email.EmailNoteID, first.EmailGUID);
			// GID is the file's ID, and a.pdf, attached last, is the last file note.
			Assert.Equal(PXNoteAttribute.GetFileNotes(null, email).Last(), first.GID);

			// The tick set on the returned row survives the next select, while a different current
			// email rebuilds the list without it.
			first.Selected = true;
			Assert.Equal("a.pdf:0:True:,c.PDF:0:False:,b.txt:1::True", Preview(inbox.ImageUrl));
			inbox.Emails.Current = Email(user, files: SaveFile("d.pdf"));
			Assert.Equal("d.pdf:0:False:", Preview(inbox.ImageUrl));
			// An empty auto-check flag still ticks new PDFs.
			Setup(autoCheckPdfFiles: null, markEmailAsProcessed: true);
			Assert.Equal("f.pdf:0:True:", Preview(Inbox(user, Email(user, files: SaveFile("f.pdf"))).ImageUrl));
		}

		[Fact]
		public void FileListShowsTheFilesOfTheRecordNamedInTheQueryString()
		{
			Guid billed = SaveFile("bill.pdf");
			CRSMEmail email = Email(Guid.NewGuid(), files: new[] { SaveFile("note.txt"), billed });
			Bill(billed);

			GARROTORImageURL[] List(string query)
			{
				// The file manager takes fileID from the current request's query string, so each
				// call swaps in a new HttpContext.
				HttpContext.Current = new HttpContext(new HttpRequest("", "http://localhost/", query), new HttpResponse(TextWriter.Null));
				return PXGraph.CreateInstance<GARROTORFileManager>().ImageUrl.Select().Select(r => (GARROTORImageURL)r).ToArray();
			}
			GARROTORImageURL[] files = List("fileID=" + email.NoteID);
			// Here files keep their attach order instead of PDFs first, and only the billed one
			// shows True.
			Assert.Equal(new[] { "note.txt:", "bill.pdf:True" }, files.Select(f => $"{f.FileName}:{f.InAPBill}"));
			Assert.Contains(billed.ToString(), files[1].ThumbnailURL);
			Assert.Equal(PXNoteAttribute.GetFileNotes(null, email).Cast<Guid?>(), files.Select(f => f.GID));
			// Without fileID in the query string the list is empty.
			Assert.Empty(List(""));
		}

		[Fact]
		public void AttachEmailBodyAddsTheBodyAsAPdfOnce()
		{
			Guid user = Guid.NewGuid();
			// ID 42 gives the body file its name, Body_42.pdf.
			CRSMEmail email = Email(user, e => e.ID = 42, files: SaveFile("scan.png"));
			GARROTORInboxInq inbox = Inbox(user, email);
			inbox.AttachEmailBody.Press();

			inbox.Emails.Current = email;
			Assert.Contains("Body_42.pdf", Preview(inbox.ImageUrl));
			Assert.Contains("scan.png", Preview(inbox.ImageUrl));
			// Being the only PDF, the body file is the first preview row.
			PX.SM.FileInfo body = PXGraph.CreateInstance<UploadFileMaintenance>().GetFile(((GARROTORImageURL)inbox.ImageUrl.Select()).GID.Value);
			PdfPage page = PdfReader.Open(new MemoryStream(body.BinData), PdfDocumentOpenMode.Import).Pages[0];
			// The body's <p>Hello &amp; welcome</p> is drawn as decoded text, found by joining the
			// page's string operands.
			Assert.Contains("Hello & welcome", string.Concat(ContentReader.ReadContent(page).OfType<COperator>().SelectMany(o => o.Operands.OfType<CString>()).Select(s => s.Value)));

			// A second press is refused, leaving the image and one body PDF.
			Assert.Equal(TX.GARROTORMessages.BODY_MSG_ALREADY_ATTACHED, Assert.Throws<PXException>(() => inbox.AttachEmailBody.Press()).Message);
			Assert.Equal(2, PXNoteAttribute.GetFileNotes(null, email).Length);
		}
	}
}
