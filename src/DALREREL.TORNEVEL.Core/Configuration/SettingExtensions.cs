/*
 * Converts between the Setting entity and the SettingInfo object in both directions by copying
 * tenant, user, name and value. A null input returns null instead of throwing.
 */
using Abp.Configuration;

namespace DALREREL.TORNEVEL.Configuration
{
    internal static class SettingExtensions
    {
        public static Setting ToSetting(this SettingInfo settingInfo)
        {
            if (settingInfo == null)
            {
                return null;
            }

            return new Setting(settingInfo.TenantId, settingInfo.UserId, settingInfo.Name, settingInfo.Value);
        }

        public static SettingInfo ToSettingInfo(this Setting setting)
        {
            if (setting == null)
            {
                return null;
            }

            return new SettingInfo(setting.TenantId, setting.UserId, setting.Name, setting.Value);
        }
    }
}
