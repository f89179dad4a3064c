/*
 * Business categories with explicit values 0 to 4, which stored numbers depend on.
 */
namespace DALREREL.TORNEVEL.Notifications
{
    /// <summary>
    /// 业务类型
    /// </summary>
    public enum BusinessType
    {
        Purchase = 0,
        Sale = 1,
        Logistics = 2,
        Analysis = 3,
        FM = 4
    }
}
