/*
 * Data view bar whose callbacks run the base handling but always return null, discarding the base
 * result.
 */
using System.Web.UI;
using System.Web.UI.WebControls;
using PX.Web.UI;

namespace TelriDor
{
    public class PXDataViewBar : PX.Web.UI.PXDataViewBar
    {
        protected override string GetCallbackResult(PXCallbackCommand cmd)
        {
            base.GetCallbackResult(cmd);

            return null;
        }
    }
}
