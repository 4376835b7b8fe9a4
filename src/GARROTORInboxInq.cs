/*
 * Lists the incoming, unprocessed emails that the current user can see, and lets the user turn one
 * into an AP bill, attach its body as a PDF, or mark it processed. The Emails view joins the
 * tracking table GARROTORProcessed, so an email drops out of the list once its tracking row says
 * processed. The imageUrl delegate builds the attachment grid for the current email and keeps
 * those rows in the cache until another email is selected. Create AP Bill captures the filter, the
 * email, its file IDs and the grid rows, then builds and saves the bill in a long operation and
 * records the result through MarkEmail. The license flag is set when the first email row is read,
 * and all three actions and the attachment delegate check it.
 */
using System;
using TelriDor;
using TheArtOfDev.HtmlRenderer.PdfSharp;
using System.IO;
using System.Collections;
using PX.Data;
using PX.Data.BQL.Fluent;
using PX.Objects.CR;
using PX.Objects.CM;
using PX.Objects.AP;
using PX.Objects.IN;
using PX.Objects.PM;
using PdfSharp.Pdf;
using PdfSharp;
using System.Collections.Generic;
using System.Web.Compilation;
using System.Web.UI;
using System.Web;
using PX.Objects.CS;
using PX.SM;
using PX.Objects.CA;
using System.Linq;
using PX.Objects.GL;
using PX.TM;
using PX.Objects.EP;
using PX.Web.UI;
using FileInfo = PX.SM.FileInfo;

namespace TelriDor
	{
	/// <summary>Inquiry graph that turns inbox emails into AP bills
	/// </summary>
	public class GARROTORInboxInq : PXGraph<GARROTORInboxInq>
		{

		/// <summary>
		/// Stays null until CRSMEmail_RowSelecting runs the check. The actions and imageUrl refuse
		/// to work only when the flag is false.
		/// </summary>
		private bool? isLicensed = null;
		/// <summary>
		/// Once assigned, GetUploadFileMaintenanceInstance returns this instance again.
		/// attachEmailBody saves through it after isEmailBodyAlreadyAttached has assigned it.
		/// </summary>
		private UploadFileMaintenance uploadFileMaintenanceGraph = null;
		/// <summary>
		/// Uses the same reuse pattern through GetCREmailActivityMaint, for reading and saving
		/// emails outside the read-only Emails view.
		/// </summary>
		private CREmailActivityMaint crEmailActivityMaint = null;

		public PXAction<CRSMEmail> Relate;
		[PXUIField(DisplayName = "Create AP Bill", MapEnableRights = PXCacheRights.Select, MapViewRights = PXCacheRights.Select)]
		[PXButton]
		public virtual IEnumerable relate(PXAdapter adapter)
			{
			if (isLicensed == false)
				throw new PXException("No valid IM Inbox Maint license key was found, please correct");

			if (this.CurrentMessage.Current == null)
				return adapter.Get();

			// AskExt shows the filter dialog. The bill is built only when the user confirms with
			// OK; any other answer returns the grid unchanged.
			if (APBillFilter.AskExt() == WebDialogResult.OK)
				{
				// The long-operation delegate gets its inputs only through the argument array. So
				// the filter, the email, its file IDs and the grid rows are copied out of this
				// graph's caches now.
				CWIBAPBillFilter filterCopy = (CWIBAPBillFilter)this.APBillFilter.Cache.CreateCopy(APBillFilter.Cache.Current);

				CRSMEmail currentEmail = (CRSMEmail)Emails.Cache.CreateCopy(Emails.Cache.Current);
				Guid[] currentEmailFiles = PXNoteAttribute.GetFileNotes(Emails.Cache, Emails.Current);

				// The grid rows exist only as inserted cache records built by imageUrl. Their
				// Selected flags decide which files reach the bill.
				var currentImageURLData = ImageUrl.Cache.Inserted.RowCast<GARROTORImageURL>().ToList();

				PXLongOperation.StartOperation(this.UID, delegate (object[] argument)
				{
					APInvoiceEntry graphEntry = PXGraph.CreateInstance<APInvoiceEntry>();
					APInvoice doc = new APInvoice();
					CWIBAPBillFilter row = (CWIBAPBillFilter)argument[0];
					CRSMEmail email = (CRSMEmail)argument[1];
					Guid[] emailFiles = (Guid[])argument[2];
					var imageURLData = (IEnumerable<GARROTORImageURL>)argument[3];

					//Transfer data to APBill creation screen
					doc.VendorID = row.VendorID;
					doc.DocDate = row.docdate;
					doc.FinPeriodID = row.FinPeriodID;

					// The bill is inserted first so it exists in the entry graph. SetValueExt then
					// sets invoice number, description and amount with their field events on that
					// stored row.
					doc = graphEntry.Document.Current = graphEntry.Document.Insert(doc);

					graphEntry.Document.SetValueExt<APInvoice.invoiceNbr>(doc, row.invoiceNbr);
					graphEntry.Document.SetValueExt<APInvoice.docDesc>(doc, row.description);
					graphEntry.Document.SetValueExt<APInvoice.curyOrigDocAmt>(doc, row.amount);
					APTran newLine = new APTran();
					newLine.BranchID = row.LineBranchID;
					newLine.CuryLineAmt = row.amount;
					newLine.InventoryID = row.InventoryID;
					newLine.AccountID = row.AccountID;
					// If the filter has no subaccount, SubID stays null and the line's insert
					// supplies the default.
					if (row.SubID != null)
						newLine.SubID = row.SubID;
					newLine.NonBillable = row.NonBillable;
					newLine.CostCodeID = row.CostCodeID;
					newLine = graphEntry.Transactions.Current = graphEntry.Transactions.Insert(newLine);
					// Project and task are set with SetValueExt after the line exists, so their
					// field events run against the inserted line. The Update below stores the
					// result.
					if (row.ProjectID != null)
						graphEntry.Transactions.SetValueExt<APTran.projectID>(newLine, row.ProjectID);
					if (row.TaskID != null)
						graphEntry.Transactions.SetValueExt<APTran.taskID>(newLine, row.TaskID);

					newLine = graphEntry.Transactions.Update(newLine);

					List<Guid> emailFilesToAttach = new List<Guid>();
					// A file is attached only if a grid row has the same GID and is ticked. For
					// example, if the email has files A, B and C and the grid ticks A and C, the
					// bill gets A and C.
					foreach (Guid file in emailFiles)
						{
						foreach(GARROTORImageURL imageURL in imageURLData)
							{
							if (imageURL.GID == file && imageURL.Selected == true)
								{
								emailFilesToAttach.Add(file);
								}
							}
						}

					if (emailFilesToAttach.Count > 0)
						PXNoteAttribute.SetFileNotes(graphEntry.Document.Cache, graphEntry.Document.Current, emailFilesToAttach.ToArray());

					// A failed save leaves the long operation with the exception. MarkEmail and
					// the redirect then never run, and the email stays unmarked.
					try
						{
						graphEntry.Actions.PressSave();
						}
					catch (Exception)
						{
						throw; //If validation does not pass we throw the exception without going to Edit Bill
						}

					// Records the saved bill's RefNbr. If MarkEmailAsProcessed is off, the email
					// stays in the list, and a new tracking row stores the SPLIT marker instead of
					// the bill number.
					MarkEmail(email.EmailNoteID, graphEntry.Document.Current.RefNbr, row.MarkEmailAsProcessed);

					PXRedirectHelper.TryRedirect(graphEntry, PXRedirectHelper.WindowMode.NewWindow);
				}, new Object[] { filterCopy, currentEmail, currentEmailFiles, currentImageURLData });
				}
			return adapter.Get();
			}

		/// <summary>
		/// Mark an email processed
		/// </summary>
		public PXAction<CRSMEmail> MarkProcessed;
		[PXUIField(DisplayName = "Mark Email Processed", MapEnableRights = PXCacheRights.Select, MapViewRights = PXCacheRights.Select)]
		[PXButton(SpecialType = PXSpecialButtonType.Refresh)]
		public virtual IEnumerable markProcessed(PXAdapter adapter)
			{
			if (isLicensed == false)
				throw new PXException("No valid IM Inbox Maint license key was found, please correct");

			if (this.CurrentMessage.Current == null)
				return adapter.Get();

			// Passes the NA reference with processed true. MarkEmail's null check lets this
			// through, and the tracking row then hides the email from the list.
			MarkEmail(this.Emails.Current.EmailNoteID, TX.GARROTORMessages.NA, true);

			// Clears this graph's caches, including the attachment rows, so the list is reloaded
			// without the marked email.
			Clear();
			return adapter.Get();
			}

		/// <summary>
		/// Attach email body
		/// </summary>
		public PXAction<CRSMEmail> AttachEmailBody;
		[PXUIField(DisplayName = "Attach email body", MapEnableRights = PXCacheRights.Select, MapViewRights = PXCacheRights.Select)]
		[PXButton]
		public virtual IEnumerable attachEmailBody(PXAdapter adapter)
			{
			if (isLicensed == false)
				throw new PXException("No valid IM Inbox Maint license key was found, please correct");

			if (this.CurrentMessage.Current == null)
				return adapter.Get();

			CRSMEmail email = this.CurrentMessage.Current;
			if (email == null)
				return adapter.Get();

			// Duplicates are found by file name, so a second press for the same email stops here.
			if (isEmailBodyAlreadyAttached(email) == true)
				{
				throw new PXException(TX.GARROTORMessages.BODY_MSG_ALREADY_ATTACHED);
				}

			//Convert email into a PDF byte array   
			PdfSharp.Pdf.PdfDocument pdfDocument = TheArtOfDev.HtmlRenderer.PdfSharp.PdfGenerator.GeneratePdf(email.Body, PdfSharp.PageSize.A4, 20);
			byte[] pdfByte = null;
			using (MemoryStream stream = new MemoryStream())
				{
				pdfDocument.Save(stream, false);
				// The PDF is first written to a memory stream, then copied whole into a byte array
				// sized to the stream's length. The stream is read from its start.
				pdfByte = new byte[stream.Length];
				stream.Seek(0, SeekOrigin.Begin);
				stream.Flush();
				stream.Read(pdfByte, 0, (int)stream.Length);
				}

			// The fixed name from getEmailBodyFileName is what isEmailBodyAlreadyAttached later
			// matches against.
			FileInfo emailBodyFileInfo = new FileInfo(getEmailBodyFileName(email), null, pdfByte);
			uploadFileMaintenanceGraph.SaveFile(emailBodyFileInfo);

			// Attaches the file only when SaveFile has given it a UID.
			if (emailBodyFileInfo != null && emailBodyFileInfo.UID != null)
				{
				AttachBodyEmail(email, emailBodyFileInfo);
				}
			return adapter.Get();
			}

		/// <summary>
		/// Read on demand in imageUrl, only to get the setting that decides whether PDFs start
		/// ticked.
		/// </summary>
		public PXSelect<APSetup> APSetup;
		
		/// <summary>
		/// An email is unprocessed when it has no tracking row, or its row has processed false. It
		/// must also be created by the user, owned by the user's contact, a subordinate's or a
		/// workgroup's, incoming, not deleted, and from an account flagged for display here. The
		/// newest emails come first.
		/// </summary>
		[PXFilterable]
		[PXViewDetailsButton(typeof(
			Select<CRActivity,
			Where<CRActivity.noteID, Equal<Current<CRSMEmail.noteID>>>>),
			OnClosingPopup = PXSpecialButtonType.Refresh, ActionName = "Emails_ViewDetails"
			)]
		public PXSelectReadonly2<CRSMEmail,
			LeftJoin<EMailAccount, On<EMailAccount.emailAccountID, Equal<CRSMEmail.mailAccountID>>,
			LeftJoin<EPView, On<CRSMEmail.noteID, Equal<EPView.noteID>, And<CRSMEmail.ownerID, Equal<EPView.contactID>>>,
			LeftJoin<GARROTORProcessed, On<GARROTORProcessed.emailGUID, Equal<CRSMEmail.emailNoteID>>>
			>>,
			Where<CRSMEmail.classID, Equal<CRActivityClass.email>,
				And2<Where<GARROTORProcessed.emailGUID, IsNull, Or<GARROTORProcessed.processed, Equal<False>>>,
				And2<Where<CRActivity.createdByID, Equal<Current<AccessInfo.userID>>,
					Or<CRSMEmail.ownerID, Equal<Current<AccessInfo.contactID>>,
					Or<CRSMEmail.ownerID, IsSubordinateOfContact<Current<AccessInfo.contactID>>,
					Or<CRSMEmail.workgroupID, IsWorkgroupOfContact<Current<AccessInfo.contactID>>>>>>,
				And2<Where<CRSMEmail.isIncome, Equal<True>,
					And<CRSMEmail.mpstatus, NotEqual<MailStatusListAttribute.deleted>>>,
				And<Where<CWIBEMailAccountExt.usrGARROTORDisplayInInboxMaint, Equal<True>>
			>>>>>, 
			OrderBy<Desc<CRSMEmail.startDate>>> Emails;
		/// <summary>
		/// Re-reads the selected email by noteID into an updatable cache. The actions use it as
		/// their guard that an email is selected.
		/// </summary>
		public PXSelect<CRSMEmail,
			Where<CRSMEmail.noteID, Equal<Current<CRSMEmail.noteID>>>> CurrentMessage;
		/// <summary>
		/// Rows are sorted by FileType and then name. PDFs get FileType 0 and all other files 1, so
		/// PDFs list first.
		/// </summary>
		public PXSelectOrderBy<GARROTORImageURL, OrderBy<Asc<GARROTORImageURL.fileType, Asc<GARROTORImageURL.fileName>>>> ImageUrl;
		public PXFilter<CWIBAPBillFilter> APBillFilter;
		protected IEnumerable imageUrl()
			{
			List<GARROTORImageURL> exists = new List<GARROTORImageURL>();

			if (isLicensed == false)
				return exists;

			bool HasNew = false;
			CRSMEmail emailRow = this.CurrentMessage.Current;
			// Cached rows are reused only while all of them belong to the current email. If the
			// user moves from email X to Y, the rows still carry X's EmailNoteID, so HasNew
			// becomes true and the grid is rebuilt.
			foreach (GARROTORImageURL i in ImageUrl.Cache.Inserted)
				{
				if (i.EmailGUID != emailRow?.EmailNoteID)
					{
					HasNew = true;
					}
				exists.Add(i);
				}

			if (HasNew)
				{
				ImageUrl.Cache.Clear();
				exists.Clear();
				}
			else if (!HasNew && exists.Count > 0)
				return exists;

			// Attached file IDs are read through CREmailActivityMaint's CRSMEmail cache, not
			// through this graph's read-only view.
			crEmailActivityMaint = GetCREmailActivityMaint();

			//load attached files for the selected email
			Guid[] emailFiles = PXNoteAttribute.GetFileNotes(crEmailActivityMaint.Caches[typeof(CRSMEmail)], emailRow);

			foreach (Guid f in emailFiles)
				{
				uploadFileMaintenanceGraph = GetUploadFileMaintenanceInstance();
				FileInfo fileInfo = uploadFileMaintenanceGraph.GetFileWithNoData(f);

				// Skips any file ID for which no file record is returned.
				if (fileInfo == null)
					continue;

				GARROTORImageURL fileAttached = new GARROTORImageURL();
				string thumbnailURL = ControlHelper.GetAttachedFileUrl(null, f.ToString());
				fileAttached.FileType = 1;

				// The extension check uses the last three characters of the name, in any case.
				string extension = fileInfo.Name.Substring(Math.Max(0, fileInfo.Name.Length - 3)).ToLowerInvariant();
				bool autoCheckPdf = true;
				// The AP setup is selected once and then kept in Current for the later files.
				if (APSetup.Current == null)
					APSetup.Current = APSetup.Select();
				if (APSetup.Current != null)
					{
					CWIBAPSetupExt apExt = PXCache<APSetup>.GetExtension<CWIBAPSetupExt>(APSetup.Current);
					// Whether PDFs start ticked comes from the AP setup extension (ticked while it is
					// empty); files that are not PDFs are never preselected.
					autoCheckPdf = apExt.UsrGARROTORAutoCheckPdfFiles ?? autoCheckPdf;
					}
				// A name such as "scan.PDF" gives "pdf" here. A name shorter than three characters
				// is compared whole.
				if (extension == "pdf")
					{
					fileAttached.Selected = autoCheckPdf;
					fileAttached.FileType = 0;
					}
				fileAttached.ThumbnailURL = thumbnailURL;
				fileAttached.EmailGUID = emailRow?.EmailNoteID;

				//Determine if the file is already attached to an AP Bill
				foreach (PXResult<NoteDoc, Note> notedocresult in PXSelectJoin<NoteDoc,
					InnerJoin<Note, On<NoteDoc.noteID, Equal<Note.noteID>>>, 
					Where<NoteDoc.fileID, Equal<Required<NoteDoc.fileID>>>,
					OrderBy<Asc<NoteDoc.entityType>>>.Select(this, f))
					{
					NoteDoc notedoc = (NoteDoc)notedocresult;
					Note note = (Note)notedocresult;
					// Every record that holds this file is checked. If any one resolves to the AP
					// entity name, the grid row is flagged InAPBill; otherwise the flag stays
					// unset.
					Type type = PXBuildManager.GetType(note.EntityType, false);
					if (type != null)
						{
						// The type and friendly name are copied onto the NoteDoc only for the
						// comparison below.
						notedoc.EntityType = note.EntityType;
						notedoc.EntityName = EntityHelper.GetFriendlyEntityName(type);
						if (notedoc.EntityName == TX.GARROTORMessages.AP_ENTITY_NAME)
							{
							fileAttached.InAPBill = true; //Image shown in enabled state
							}
						}
					}

				fileAttached.FileName = fileInfo.Name;
				fileAttached.GID = fileInfo.UID;

				// Insert places the row in the cache's Inserted set. The next call to this
				// delegate returns it from there, and Relate reads its Selected flag.
				exists.Add(ImageUrl.Insert(fileAttached));
				}

			return exists;
			}

		public GARROTORInboxInq()
			{
			}

		/// <summary>
		/// Event triggered when an Email row is selected. Used to determine whether a licensed exists
		/// </summary>
		protected virtual void CRSMEmail_RowSelecting(PXCache cache, PXRowSelectingEventArgs e)
			{
			if (e.Row == null) return;

			//Verify licensing
			if (!isLicensed.HasValue)
				{
				// The check runs once per graph instance, on the first non-null email row.
				isLicensed = AlvinixLicensing.ZenraVex.CheckLicense(this, "INBXMGT");
				}
			}

		/// <summary>
		/// Set when the graph is built and refreshed each time a filter row is read. The
		/// RowSelected handler uses it to show or hide NonBillable.
		/// </summary>
		private bool isProjectModuleEnabled = PXAccess.FeatureInstalled<FeaturesSet.projectModule>();
		/// <summary>
		/// Event triggered when a APBillFilter data row is selected. Used to set the visibility of some controls
		/// </summary>
		protected virtual void CWIBAPBillFilter_RowSelecting(PXCache cache, PXRowSelectingEventArgs e)
			{
			if (e.Row == null) return;

			isProjectModuleEnabled = PXAccess.FeatureInstalled<FeaturesSet.projectModule>();
			}

		/// <summary>
		/// Event triggered when a APBillFilter data row is selected. Used to set the visibility of some controls
		/// </summary>
		protected virtual void CWIBAPBillFilter_RowSelected(PXCache cache, PXRowSelectedEventArgs e)
			{
			if (e.Row == null) return;

			CWIBAPBillFilter row = (CWIBAPBillFilter)e.Row;

			PXUIFieldAttribute.SetVisible<CWIBAPBillFilter.nonBillable>(cache, row, isProjectModuleEnabled);
			}

		protected virtual void CWIBAPBillFilter_RowInserted(PXCache sender, PXRowInsertedEventArgs e)
			{
			if (e.Row == null) return;

			CWIBAPBillFilter row = (CWIBAPBillFilter)e.Row;
			// The line branch gets its default as soon as the filter row is created.
			sender.SetDefaultExt<CWIBAPBillFilter.lineBranchID>(row);
			}

		protected virtual void CWIBAPBillFilter_VendorID_FieldUpdated(PXCache sender, PXFieldUpdatedEventArgs e)
			{
			CWIBAPBillFilter row = (CWIBAPBillFilter)e.Row;
			if (row == null) return;

			// When an inventory item is already chosen, a vendor change leaves the account and
			// subaccount alone.
			if (row.InventoryID != null)
				return;

			//Default account and sub based on vendor
			if (row.VendorID == null)
				{
				// Clearing the vendor clears the account only if a vendor was set before. The
				// subaccount is kept.
				if (e.OldValue != null)
					row.AccountID = null;
				}
			else
				{
				Vendor vendor = PXSelect<Vendor, Where<Vendor.bAccountID, Equal<Required<Vendor.bAccountID>>>>.Select(this, row.VendorID);

				//Vendor expense account from the vendor location, or the employee's expense account
				Location vendorLocation = PXSelect<Location, Where<Location.bAccountID, Equal<Required<Location.bAccountID>>>>.Select(this, row.VendorID);

				if (vendor == null)
					return;

				// Vendor and combined accounts take the location's expense account. Employees take
				// their own expense account, and the current account is kept when that is empty.
				if (vendor.Type == BAccountType.VendorType || vendor.Type == BAccountType.CombinedType)
					{
					if (vendorLocation != null && vendorLocation.VExpenseAcctID != null)
						{
						row.AccountID = vendorLocation.VExpenseAcctID;
						}
					}
				else if (vendor.Type == BAccountType.EmployeeType)
					{
					EPEmployee employee = PXSelect<EPEmployee, Where<EPEmployee.bAccountID, Equal<Required<EPEmployee.bAccountID>>>>.Select(this, row.VendorID);
					row.AccountID = employee.ExpenseAcctID ?? row.AccountID;
					}

				// The location subaccount fills SubID only when it is empty, so a subaccount
				// chosen by the user or set from a task is kept.
				if (row.SubID == null)
					{
					if (vendorLocation != null)
						{
						row.SubID = vendorLocation.VExpenseSubID;
						}
					}
				}
			}

		/// <summary>
		/// Event triggered when a APBillFilter data row is updated. Used to set the Subaccount when the Project Task changes
		/// </summary>
		protected virtual void CWIBAPBillFilter_RowUpdated(PXCache sender, PXRowUpdatedEventArgs e)
			{
			if (e.Row == null) return;

			CWIBAPBillFilter row = (CWIBAPBillFilter)e.Row;
			CWIBAPBillFilter oldrow = (CWIBAPBillFilter)e.OldRow;

			// Runs only when the task changes to a non-null value. The task's default subaccount
			// then replaces the current one.
			if (oldrow.TaskID != row.TaskID && row.TaskID != null)
				{
				PMTask curTask = PXSelect<PMTask, Where<PMTask.taskID, Equal<Required<PMTask.taskID>>>>.Select(this, row.TaskID);
				if (curTask != null && curTask.DefaultSubID != null)
					{
					row.SubID = curTask.DefaultSubID;
					}
				}
			}

		private CREmailActivityMaint GetCREmailActivityMaint()
			{
			// Returns the kept instance or a new one. Callers store the result in the field so
			// later calls reuse it.
			return crEmailActivityMaint ?? PXGraph.CreateInstance<CREmailActivityMaint>();
			}

		private UploadFileMaintenance GetUploadFileMaintenanceInstance()
			{
			return uploadFileMaintenanceGraph ?? PXGraph.CreateInstance<UploadFileMaintenance>();
			}

		private void MarkEmail(Guid? emailid, string aprefnbr, bool? processed)
			{
			// Returns without writing anything when there is no email ID or no reference.
			if (emailid == null || aprefnbr == null) return;

			// The lookup and the insert or update commit together in one transaction.
			using (PXTransactionScope scope = new PXTransactionScope())
				{
				GARROTORProcessed garroTorProcessed = PXSelect<GARROTORProcessed, Where<GARROTORProcessed.emailGUID, Equal<Required<GARROTORProcessed.emailGUID>>>>.Select(this, emailid);
				// A separate cache is created so the write does not go through the read-only
				// Emails view, which joins GARROTORProcessed.
				PXCache<GARROTORProcessed> cache = new PXCache<GARROTORProcessed>(this);
				// A first call creates the tracking row, and it stores the given reference only
				// when processed is true.
				if (garroTorProcessed == null)
					{
					garroTorProcessed = new GARROTORProcessed
						{
						APRefNbr = processed == true ? aprefnbr : TX.GARROTORMessages.SPLIT, //"<SPLIT>" indicates that this email was not processed into an AP bill
						EmailGUID = emailid,
						Processed = processed
						};
					cache.Insert(garroTorProcessed);
					cache.Persist(PXDBOperation.Insert);
					}
				else
					{
					// On an existing row, the earlier APRefNbr is kept when processed is false, so
					// a previous bill number is not replaced by the marker.
					garroTorProcessed.Processed = processed;
					if (processed == true)
						garroTorProcessed.APRefNbr = aprefnbr;
					// Writes the changed row directly through the separate cache.
					cache.PersistUpdated(garroTorProcessed);
					}

				scope.Complete();
				}
			}

		/// <summary>
		/// Determine if file with email body is already attached
		/// </summary>
		private bool isEmailBodyAlreadyAttached(CRSMEmail email)
			{
			// Every attachment's file record is looked up and its name compared to the body file
			// name.
			Guid[] noteFilesIDs = PXNoteAttribute.GetFileNotes(CurrentMessage.Cache, email);

			uploadFileMaintenanceGraph = GetUploadFileMaintenanceInstance();
			foreach (Guid item in noteFilesIDs)
				{
				FileInfo fileAttached = uploadFileMaintenanceGraph.GetFileWithNoData(item);
				if (fileAttached.Name == getEmailBodyFileName(email))
					{
					return true;
					}
				}

			return false;
			}

		/// <summary>
		/// Unique email body file name
		/// </summary>
		private string getEmailBodyFileName(CRSMEmail email)
			{
			// For example, an email with ID 1234 gets "Body_1234.pdf".
			return "Body_" + email.ID.ToString() + ".pdf";
			}

		/// <summary>
		/// Attach the generated pdf to the email record
		/// </summary>
		private void AttachBodyEmail(CRSMEmail email, FileInfo emailBodyFileInfo)
			{
			crEmailActivityMaint = GetCREmailActivityMaint();
			// The email is loaded into CREmailActivityMaint, and the file is linked and saved
			// there, outside this graph's read-only Emails view.
			crEmailActivityMaint.Message.Current = crEmailActivityMaint.Message.Search<CRSMEmail.noteID>(email.NoteID);
			if (crEmailActivityMaint.Message.Current != null)
				{
				PXNoteAttribute.SetFileNotes(crEmailActivityMaint.Message.Cache, crEmailActivityMaint.Message.Current, (Guid)emailBodyFileInfo.UID);
				crEmailActivityMaint.Message.Update(crEmailActivityMaint.Message.Current);
				crEmailActivityMaint.Actions.PressSave();

				// Caches, query caches and views are cleared for both the list and the attachment
				// grid. The reload then shows the new PDF as an attachment row.
				Emails.Cache.Clear();
				Emails.View.Clear();
				Emails.Cache.ClearQueryCache();
				Emails.View.RequestRefresh();

				ImageUrl.Cache.Clear();
				ImageUrl.Cache.ClearQueryCache();
				ImageUrl.View.Clear();
				ImageUrl.View.RequestRefresh();
				}
			}
		}
	}
