/*
 * Adds two stored yes/no settings, null until set, to the AP setup record: the flag
 * CWIBAPBillFilter copies as its Mark Email As Processed default, and one labelled Auto Check PDF
 * Files.
 */
using System;
using PX.Data;
using PX.Objects.AP;

namespace TelriDor
{
	#region AP setup extension
	public class CWIBAPSetupExt : PXCacheExtension<APSetup>
	{
		#region UsrGARROTORMarkEmailAsProcessed
		[PXDBBool]
		[PXUIField(DisplayName = "Mark Email As Processed")]
		public virtual bool? UsrGARROTORMarkEmailAsProcessed { get; set; }
		public abstract class usrGARROTORMarkEmailAsProcessed : PX.Data.BQL.BqlType<PX.Data.BQL.IBqlBool, System.Boolean>.Field<usrGARROTORMarkEmailAsProcessed> { }
		#endregion
		#region UsrGARROTORAutoCheckPdfFiles
		[PXDBBool]
		[PXUIField(DisplayName = "Auto Check PDF Files")]
		public virtual bool? UsrGARROTORAutoCheckPdfFiles { get; set; }
		public abstract class usrGARROTORAutoCheckPdfFiles : PX.Data.BQL.BqlType<PX.Data.BQL.IBqlBool, System.Boolean>.Field<usrGARROTORAutoCheckPdfFiles> { }
		#endregion
	}
	#endregion
}
