// Stand-in for the ERP host's modules: its tables with only the fields the customization uses, its graphs, file store, web controls and plug-in base.
using System;
using System.Linq;
using System.Web.UI;
using System.Web.UI.WebControls;
using PX.Data;

namespace PX.Data.BQL
{
	public interface IBqlGuid { }
	public interface IBqlBool { }
	public interface IBqlString { }
	public interface IBqlInt { }
	public abstract class BqlType<TBql, TValue>
	{
		public abstract class Field<TSelf> { }
	}
}

// Namespaces the customization names and takes nothing from.
namespace PX.Data.SQLTree { internal class Empty { } }
namespace PX.Data.BQL.Fluent { internal class Empty { } }
namespace PX.Objects.AM { internal class Empty { } }
namespace PX.Objects.CT { internal class Empty { } }
namespace PX.CS { internal class Empty { } }
namespace PX.Objects.CM { internal class Empty { } }
namespace PX.Objects.IN { internal class Empty { } }
namespace PX.Objects.CA { internal class Empty { } }
namespace PX.Objects.GL { internal class Empty { } }

namespace PX.Common
{
	public class PXLocalizableAttribute : Attribute { }
}

namespace PX.TM
{
	public class IsSubordinateOfContact<A> { }
	public class IsWorkgroupOfContact<A> { }
}

namespace PX.Objects.CS
{
	public class FeaturesSet : IBqlTable
	{
		public abstract class projectModule { }
	}
}

namespace PX.SM
{
	public class FileInfo
	{
		/// <summary>
		/// The comment argument is dropped in this stub, whereas the library's FileInfo keeps it as
		/// the file's comment.
		/// </summary>
		public FileInfo(string name, string comment, byte[] data) { Name = name; BinData = data; }
		public string Name { get; }
		public byte[] BinData { get; }
		public Guid? UID { get; set; }
	}

	public class UploadFileMaintenance : PXGraph<UploadFileMaintenance>
	{
		public bool SaveFile(FileInfo file)
		{
			file.UID = Guid.NewGuid();
			// Here the file goes into the process-wide row store, where GetFile finds it by UID,
			// rather than into the database the library writes to.
			PXDatabase.Rows(typeof(FileInfo)).Add(file);
			return true;
		}

		public FileInfo GetFile(Guid fileID) => PXDatabase.Rows(typeof(FileInfo)).Cast<FileInfo>().FirstOrDefault(f => f.UID == fileID);

		public FileInfo GetFileWithNoData(Guid fileID)
		{
			FileInfo file = GetFile(fileID);
			return file == null ? null : new FileInfo(file.Name, null, null) { UID = file.UID };
		}
	}

	public class Note : IBqlTable
	{
		public Guid? NoteID { get; set; }
		public abstract class noteID { }
		public string EntityType { get; set; }
	}

	public class NoteDoc : IBqlTable
	{
		public Guid? NoteID { get; set; }
		public abstract class noteID { }
		public Guid? FileID { get; set; }
		public abstract class fileID { }
		public string EntityType { get; set; }
		public abstract class entityType { }
		public string EntityName { get; set; }
	}

	public class EMailAccount : IBqlTable
	{
		public int? EmailAccountID { get; set; }
		public abstract class emailAccountID { }
	}
}

namespace PX.Objects.CR
{
	public class CRActivity : IBqlTable
	{
		public Guid? NoteID { get; set; }
		public abstract class noteID { }
		public Guid? CreatedByID { get; set; }
		public abstract class createdByID { }
	}

	public class CRSMEmail : CRActivity
	{
		public Guid? EmailNoteID { get; set; }
		public abstract class emailNoteID { }
		public int? ID { get; set; }
		public string Body { get; set; }
		public int? ClassID { get; set; }
		public abstract class classID { }
		public int? MailAccountID { get; set; }
		public abstract class mailAccountID { }
		public int? OwnerID { get; set; }
		public abstract class ownerID { }
		public int? WorkgroupID { get; set; }
		public abstract class workgroupID { }
		public bool? IsIncome { get; set; }
		public abstract class isIncome { }
		public string MPStatus { get; set; }
		public abstract class mpstatus { }
		public DateTime? StartDate { get; set; }
		public abstract class startDate { }
	}

	public static class CRActivityClass
	{
		public const int Email = 1;
		public class email { }
	}

	public class MailStatusListAttribute : Attribute
	{
		public const string Deleted = "DL";
		public class deleted { }
	}

	public class Location : IBqlTable
	{
		public int? BAccountID { get; set; }
		public abstract class bAccountID { }
		public int? VExpenseAcctID { get; set; }
		public int? VExpenseSubID { get; set; }
	}

	public static class BAccountType
	{
		public const string VendorType = "VE";
		public const string CombinedType = "VC";
		public const string EmployeeType = "EP";
	}

	public class CREmailActivityMaint : PXGraph<CREmailActivityMaint>
	{
		public PXSelect<CRSMEmail> Message;
	}
}

namespace PX.Objects.AP
{
	public class APSetup : IBqlTable { }

	public class Vendor : IBqlTable
	{
		public int? BAccountID { get; set; }
		public abstract class bAccountID { }
		public string Type { get; set; }
	}

	[PXCacheName("AP Invoice")]
	public class APInvoice : IBqlTable
	{
		public string RefNbr { get; set; }
		[PXDefault]
		[PXUIField(DisplayName = "Vendor")]
		public int? VendorID { get; set; }
		public DateTime? DocDate { get; set; }
		public string FinPeriodID { get; set; }
		public string InvoiceNbr { get; set; }
		public abstract class invoiceNbr { }
		public string DocDesc { get; set; }
		public abstract class docDesc { }
		public decimal? CuryOrigDocAmt { get; set; }
		public abstract class curyOrigDocAmt { }
		public Guid? NoteID { get; set; }
	}

	public class APTran : IBqlTable
	{
		public string RefNbr { get; set; }
		public int? BranchID { get; set; }
		public int? InventoryID { get; set; }
		public int? AccountID { get; set; }
		public int? SubID { get; set; }
		public decimal? CuryLineAmt { get; set; }
		public bool? NonBillable { get; set; }
		public int? CostCodeID { get; set; }
		public int? ProjectID { get; set; }
		public abstract class projectID { }
		public int? TaskID { get; set; }
		public abstract class taskID { }
	}

	public class APInvoiceEntry : PXGraph<APInvoiceEntry>
	{
		public PXSelect<APInvoice> Document;
		public PXSelect<APTran> Transactions;
	}
}

namespace PX.Objects.EP
{
	public class EPView : IBqlTable
	{
		public Guid? NoteID { get; set; }
		public abstract class noteID { }
		public int? ContactID { get; set; }
		public abstract class contactID { }
	}

	public class EPEmployee : IBqlTable
	{
		public int? BAccountID { get; set; }
		public abstract class bAccountID { }
		public int? ExpenseAcctID { get; set; }
	}
}

namespace PX.Objects.PM
{
	public class PMTask : IBqlTable
	{
		public int? TaskID { get; set; }
		public abstract class taskID { }
		public int? DefaultSubID { get; set; }
	}
}

namespace PX.Web.UI
{
	public class PXCallbackCommand { }

	public class PXDataViewBar : WebControl
	{
		protected virtual string GetCallbackResult(PXCallbackCommand command) => null;
	}

	public static class ControlHelper
	{
		public static string GetAttachedFileUrl(Page page, string fileID) => "GetFile.ashx?fileID=" + fileID;
	}
}

namespace Customization
{
	public abstract class CustomizationPlugin
	{
		public virtual void UpdateDatabase() { }
	}
}
