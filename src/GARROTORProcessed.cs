/*
 * Stored table keyed by an e-mail's GUID alone, so each e-mail has at most one row. Besides the
 * key, it keeps the AP bill reference number, up to 15 characters, and a processed flag.
 */
using System;
using PX.Data;

namespace TelriDor
{
	#region Processed emails
	/// <summary>
	/// One row per email that has been turned into an AP bill or marked processed.
	/// </summary>
	[PXCacheName("GARROTORProcessed")]
	public class GARROTORProcessed : IBqlTable
	{
		#region EmailGUID
		/// <summary>
		/// Updates locate the row by this GUID, since it is the only key field.
		/// </summary>
		[PXDBGuid(IsKey = true)]
		[PXUIField(DisplayName = "Email GUID")]
		public virtual Guid? EmailGUID { get; set; }
		public abstract class emailGUID : PX.Data.BQL.BqlType<PX.Data.BQL.IBqlGuid, System.Guid>.Field<emailGUID> { }
		#endregion
		#region APRefNbr
		[PXDBString(15)]
		[PXUIField(DisplayName = "AP Ref. Nbr.")]
		public virtual String APRefNbr { get; set; }
		public abstract class aPRefNbr : PX.Data.BQL.BqlType<PX.Data.BQL.IBqlString, System.String>.Field<aPRefNbr> { }
		#endregion
		#region Processed
		[PXDBBool]
		[PXUIField(DisplayName = "Processed")]
		public virtual bool? Processed { get; set; }
		public abstract class processed : PX.Data.BQL.BqlType<PX.Data.BQL.IBqlBool, System.Boolean>.Field<processed> { }
		#endregion
	}
	#endregion
}
