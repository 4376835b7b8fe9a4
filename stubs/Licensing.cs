// Stand-in for the licence server: it always refuses.
using PX.Data;

namespace AlvinixLicensing
{
	public static class ZenraVex
	{
		public static bool CheckLicense(PXGraph graph, string code) => false;
	}
}
