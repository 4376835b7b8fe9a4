/*
 * Customization plugin that turns two AP setup options on when it updates the database.
 */
namespace TelriDor
{
    using PX.Objects.AP;
    using PX.Data;
    public class GARROTORUpdateUsrFieldDefaults : Customization.CustomizationPlugin
    {

        public override void UpdateDatabase()
        {

            // Both ISNULL restrictions must hold, so only rows where both fields are still null
            // are set to true, and values already stored stay unchanged.
            PXDatabase.Update<PX.Objects.AP.APSetup>(new PXDataFieldParam[] { new PXDataFieldAssign<CWIBAPSetupExt.usrGARROTORMarkEmailAsProcessed>(PXDbType.Bit,true), new PXDataFieldRestrict<CWIBAPSetupExt.usrGARROTORMarkEmailAsProcessed>(PXDbType.Bit,1,null,PXComp.ISNULL),
                new PXDataFieldAssign<CWIBAPSetupExt.usrGARROTORAutoCheckPdfFiles>(PXDbType.Bit, true), new PXDataFieldRestrict<CWIBAPSetupExt.usrGARROTORAutoCheckPdfFiles>(PXDbType.Bit, 1, null, PXComp.ISNULL) });

        }

    }
}
