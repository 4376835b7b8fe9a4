/*
 * Groups constant strings in a nested class marked PXLocalizable, so the platform can translate
 * the user-facing texts among them.
 */
using PX.Common;

namespace TelriDor
{
    public static class TX
    {
        [PXLocalizable]
        public static class GARROTORMessages
        {
            public const string INVALID_LICENSE_MESSAGE = "No valid IM Inbox Maint license key was found, please correct";
            public const string NA = "NA";
            public const string LICENSE_INBOX = "INBXMGT";
            public const string SPLIT = "<SPLIT>";
            public const string BODY_MSG_ALREADY_ATTACHED = "Message body is already attached to this email.";
            public const string AP_ENTITY_NAME = "AP Invoice";
        }
    }
}
