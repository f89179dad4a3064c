/*
 * Turns a numeric notification type into a fixed English name.
 */
namespace DALREREL.TORNEVEL.Notifications
{
    public class NotifyType
    {
        public static string GetTypeEnName(int typeName)
        {
            switch (typeName)
            {
                // Codes 1 and 2 share the same name, so they cannot be told apart from its result.
                case 1:
                case 2:
                    return "ConNotifiyValidation";
                case 3:
                    return "TMNotifiyValidation";
                case 4:
                    return "SINotifiyValidation";
                case 5:
                    return "ACNotifiyValidation";
                default:
                    // Any code outside 1 to 5 gives an empty string, not an exception.
                    return "";
            }
        }
    }
}
