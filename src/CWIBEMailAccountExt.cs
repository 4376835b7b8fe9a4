/*
 * Adds a stored yes/no flag, labelled Display In Inbox Maint, to each e-mail account; the demo
 * sets it on account 1 before saving that account.
 */
using System;
using PX.Data;
using PX.SM;

namespace TelriDor
{
	#region Email account extension
	public class CWIBEMailAccountExt : PXCacheExtension<EMailAccount>
	{
		#region UsrGARROTORDisplayInInboxMaint
		[PXDBBool]
		[PXUIField(DisplayName = "Display In Inbox Maint")]
		public virtual bool? UsrGARROTORDisplayInInboxMaint { get; set; }
		public abstract class usrGARROTORDisplayInInboxMaint : PX.Data.BQL.BqlType<PX.Data.BQL.IBqlBool, System.Boolean>.Field<usrGARROTORDisplayInInboxMaint> { }
		#endregion
	}
	#endregion
}
