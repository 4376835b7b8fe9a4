/*
 * Defines a record type marked PXVirtual, so it has no backing table, whose rows each describe one
 * image file on a screen. Each row has a selection checkbox, a read-only flag showing whether the
 * file is already in an AP bill, a preview URL, a file name and a hidden file-type number. GID is
 * the only key. Every property is paired with a nested abstract class that BQL queries and events
 * use to refer to that field.
 */
using System;
using System.Web; //Context etc
using System.Web.UI;
using System.Web.UI.WebControls;
using System.IO;
using System.Data;
using System.Net.Mail;

using PX.Data;
using PX.Objects.AP;
using PX.Objects.EP;
using PX.Objects.CT;
using PX.CS;
using PX.Common;
using PX.Web.UI;
using PX.Objects.CS;
using PX.SM;

namespace TelriDor
{
	#region Virtual table for AP Bill images
	[PXCacheName("GARROTORImageURL")]//this is just defining how the entity name is dispaly on the user instead of tabel name
	[PXVirtual]
	public class GARROTORImageURL : IBqlTable
	{
		#region EmailGUID
		protected Guid? _EmailGUID;
		/// <summary>
		/// PersistingCheck.Nothing stops a null EmailGUID from failing the required-field check
		/// when the cache is saved.
		/// </summary>
		[PXGuid()]
		[PXUIField(DisplayName = "EmailGUID")]
		[PXDefault(PersistingCheck = PXPersistingCheck.Nothing)]
		public virtual Guid? EmailGUID
		{
			get { return this._EmailGUID; }
			set { this._EmailGUID = value; }
		}

		/// <summary>
		/// This is the BQL handle for EmailGUID; it must keep the field's Guid type so typed query
		/// comparisons compile.
		/// </summary>
		public abstract class emailGUID : PX.Data.BQL.BqlType<PX.Data.BQL.IBqlGuid, System.Guid>.Field<emailGUID> { }
		#endregion
		#region Selected
		/// <summary>
		/// Selected is a plain unbound flag that is editable by default, unlike the fields below,
		/// which set Enabled to false.
		/// </summary>
		[PXBool]
		[PXUIField(DisplayName = "Selected")]
		public bool? Selected { get; set; }
		public abstract class selected : PX.Data.BQL.BqlType<PX.Data.BQL.IBqlBool, System.Boolean>.Field<selected> { }
		#endregion
		#region InAPBill
		[PXBool]
		[PXUIField(DisplayName = "Already in AP Bill", Enabled = false)]
		public bool? InAPBill { get; set; }
		public abstract class inAPBill : PX.Data.BQL.BqlType<PX.Data.BQL.IBqlBool, System.Boolean>.Field<inAPBill> { }

		#endregion
		#region ThumbnailURL
		[PXString()]
		[PXUIField(DisplayName = "Preview", Enabled = false)]
		public String ThumbnailURL { get; set; }
		public abstract class thumbnailURL : PX.Data.BQL.BqlType<PX.Data.BQL.IBqlString, System.String>.Field<thumbnailURL> { }
		#endregion
		#region FileName
		[PXString()]
		[PXUIField(DisplayName = "File Name", Enabled=false)]
		public String FileName { get; set; }
		public abstract class fileName : PX.Data.BQL.BqlType<PX.Data.BQL.IBqlString, System.String>.Field<fileName> { }
		#endregion
		#region GID
		/// <summary>
		/// IsKey makes GID the only key field, so the cache treats rows that share a GID as the
		/// same record.
		/// </summary>
		[PXGuid(IsKey = true)]
		[PXUIField(DisplayName = "G", Visible = true)]
		public Guid? GID { get; set; }
		public abstract class gid : PX.Data.BQL.BqlType<PX.Data.BQL.IBqlGuid, System.Guid>.Field<gid> { }
		#endregion
		#region FileType
		[PXInt]
		[PXUIField(DisplayName = "File Type", Visible=false)]
		public Int32? FileType { get; set; }
		public abstract class fileType : PX.Data.BQL.BqlType<PX.Data.BQL.IBqlInt, System.Int32>.Field<fileType> { }
		#endregion
	}
	#endregion
}
