/*
 * Registers Chinese as a language and an "Application" localization source whose strings come from
 * JSON files embedded in this assembly.
 */
using Abp.Configuration.Startup;
using Abp.Localization;
using Abp.Localization.Dictionaries;
using Abp.Localization.Dictionaries.Json;
using Abp.Reflection.Extensions;

namespace DALREREL.TORNEVEL.Admin.Localization
{
    public static class TORNEVELLocalizationConfigurer
    {
        public static void Configure(ILocalizationConfiguration localizationConfiguration)
        {
            // The final true marks zh-Hans as the default language.
            localizationConfiguration.Languages.Add(new LanguageInfo("zh-Hans", "中文", "汉语-中文-中国", true));

            // Strings are looked up under the given resource namespace, so the JSON files must be
            // embedded under that folder path to be found.
            localizationConfiguration.Sources.Add(
               new DictionaryBasedLocalizationSource(
                   "Application",
                   new JsonEmbeddedFileLocalizationDictionaryProvider(
                       typeof(TORNEVELLocalizationConfigurer).GetAssembly(),
                       "DALREREL.TORNEVEL.Admin.Localization.SourceFiles"
                   )
               )
           );
        }
    }
}
