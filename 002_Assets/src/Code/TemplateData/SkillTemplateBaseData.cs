/*
 * Holds a skill's icon and description key, and turns the key into display text through
 * SmartLocalization's LanguageManager.
 */
using LumenWorks.Framework.IO.Csv;
using SmartLocalization;

namespace Code.TemplateData
{
    /// <summary>
    /// 技能的展示信息
    /// </summary>
    public class SkillTemplateBaseData
    {
        public string Icon = string.Empty;
        /// <summary>
        /// 描述的文本键
        /// </summary>
        public string Description = string.Empty;

        public string GetDescription()
        {
            // The text is looked up on each call, so it follows whatever language is active at
            // that moment.
            return LanguageManager.Instance.GetTextValue(Description);
        }

        public static SkillTemplateBaseData ParseFromCsv(CsvReader reader)
        {
            return new SkillTemplateBaseData
            {
                Icon = reader["Icon"],
                Description = reader["Description"],
            };
        }
    }
}
