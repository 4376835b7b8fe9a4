/*
 * Holds the inputs of the Create AP Bill dialog as one unbound row. These are the vendor and
 * document details, the branch, item, account, subaccount and project coding of the bill line, and
 * whether to mark the e-mail processed. Nothing here is saved to the database. Only the branch and
 * the processed flag get defaults, and neither blocks a save when empty.
 */
using System;
using PX.Data;

namespace TelriDor
{
	#region Create AP Bill dialog
	/// <summary>
	/// Unbound row behind the Create AP Bill dialog; the property names are the ones GARROTORInboxInq reads.
	/// </summary>
	[PXCacheName("CWIBAPBillFilter")]
	[PXVirtual]
	public class CWIBAPBillFilter : IBqlTable
	{
		#region VendorID
		[PXInt]
		[PXUIField(DisplayName = "Vendor")]
		public virtual int? VendorID { get; set; }
		public abstract class vendorID : PX.Data.BQL.BqlType<PX.Data.BQL.IBqlInt, System.Int32>.Field<vendorID> { }
		#endregion
		#region docdate
		/// <summary>
		/// docdate, invoiceNbr, description and amount have no nested field class, so BQL and
		/// field-typed calls such as SetValueExt cannot name them; they are reached only through
		/// their properties.
		/// </summary>
		[PXDate]
		[PXUIField(DisplayName = "Date")]
		public virtual DateTime? docdate { get; set; }
		#endregion
		#region FinPeriodID
		[PXString(6)]
		[PXUIField(DisplayName = "Post Period")]
		public virtual String FinPeriodID { get; set; }
		public abstract class finPeriodID : PX.Data.BQL.BqlType<PX.Data.BQL.IBqlString, System.String>.Field<finPeriodID> { }
		#endregion
		#region invoiceNbr
		[PXString(40)]
		[PXUIField(DisplayName = "Vendor Ref.")]
		public virtual String invoiceNbr { get; set; }
		#endregion
		#region description
		[PXString(255)]
		[PXUIField(DisplayName = "Description")]
		public virtual String description { get; set; }
		#endregion
		#region amount
		[PXDecimal]
		[PXUIField(DisplayName = "Amount")]
		public virtual decimal? amount { get; set; }
		#endregion
		#region LineBranchID
		/// <summary>
		/// The default copies the branch from the graph's AccessInfo when the row is inserted;
		/// PersistingCheck.Nothing lets a row with no branch pass a save.
		/// </summary>
		[PXInt]
		[PXDefault(typeof(AccessInfo.branchID), PersistingCheck = PXPersistingCheck.Nothing)]
		[PXUIField(DisplayName = "Branch")]
		public virtual int? LineBranchID { get; set; }
		public abstract class lineBranchID : PX.Data.BQL.BqlType<PX.Data.BQL.IBqlInt, System.Int32>.Field<lineBranchID> { }
		#endregion
		#region InventoryID
		[PXInt]
		[PXUIField(DisplayName = "Inventory ID")]
		public virtual int? InventoryID { get; set; }
		public abstract class inventoryID : PX.Data.BQL.BqlType<PX.Data.BQL.IBqlInt, System.Int32>.Field<inventoryID> { }
		#endregion
		#region AccountID
		/// <summary>
		/// Inventory, account, subaccount, cost code, project and task are bare integer IDs with no
		/// selector, so this class checks neither that they exist nor that they fit together.
		/// </summary>
		[PXInt]
		[PXUIField(DisplayName = "Account")]
		public virtual int? AccountID { get; set; }
		public abstract class accountID : PX.Data.BQL.BqlType<PX.Data.BQL.IBqlInt, System.Int32>.Field<accountID> { }
		#endregion
		#region SubID
		[PXInt]
		[PXUIField(DisplayName = "Subaccount")]
		public virtual int? SubID { get; set; }
		public abstract class subID : PX.Data.BQL.BqlType<PX.Data.BQL.IBqlInt, System.Int32>.Field<subID> { }
		#endregion
		#region NonBillable
		[PXBool]
		[PXUIField(DisplayName = "Non Billable")]
		public virtual bool? NonBillable { get; set; }
		public abstract class nonBillable : PX.Data.BQL.BqlType<PX.Data.BQL.IBqlBool, System.Boolean>.Field<nonBillable> { }
		#endregion
		#region CostCodeID
		[PXInt]
		[PXUIField(DisplayName = "Cost Code")]
		public virtual int? CostCodeID { get; set; }
		public abstract class costCodeID : PX.Data.BQL.BqlType<PX.Data.BQL.IBqlInt, System.Int32>.Field<costCodeID> { }
		#endregion
		#region ProjectID
		[PXInt]
		[PXUIField(DisplayName = "Project")]
		public virtual int? ProjectID { get; set; }
		public abstract class projectID : PX.Data.BQL.BqlType<PX.Data.BQL.IBqlInt, System.Int32>.Field<projectID> { }
		#endregion
		#region TaskID
		[PXInt]
		[PXUIField(DisplayName = "Project Task")]
		public virtual int? TaskID { get; set; }
		public abstract class taskID : PX.Data.BQL.BqlType<PX.Data.BQL.IBqlInt, System.Int32>.Field<taskID> { }
		#endregion
		#region MarkEmailAsProcessed
		/// <summary>
		/// The default reads the Mark Email As Processed flag from the APSetup record's
		/// CWIBAPSetupExt extension, so the checkbox opens with the AP setup preference; with no
		/// setup row it stays null.
		/// </summary>
		[PXBool]
		[PXDefault(typeof(Search<CWIBAPSetupExt.usrGARROTORMarkEmailAsProcessed>), PersistingCheck = PXPersistingCheck.Nothing)]
		[PXUIField(DisplayName = "Mark Email As Processed")]
		public virtual bool? MarkEmailAsProcessed { get; set; }
		public abstract class markEmailAsProcessed : PX.Data.BQL.BqlType<PX.Data.BQL.IBqlBool, System.Boolean>.Field<markEmailAsProcessed> { }
		#endregion
	}
	#endregion
}
