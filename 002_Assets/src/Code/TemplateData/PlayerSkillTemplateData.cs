/*
 * Holds one player skill row: its ids, the condition that unlocks it, the value for that condition
 * and the attributes the skill grants.
 */
using System;
using LumenWorks.Framework.IO.Csv;

namespace Code.TemplateData
{
    /// <summary>
    /// 玩家技能, SkillSubId是技能的种类(特殊技能的id)
    /// </summary>
    public class PlayerSkillTemplateData
    {
        public int SkillId;
        public int SkillSubId;
        public UnlockConditionType UnlockCondition;
        /// <summary>
        /// 解锁条件的值, 满足其中一个即可: 1=2=3
        /// </summary>
        public string UnlockValue = string.Empty;
        /// <summary>
        /// 技能加给玩家的属性, 与属性同名的列
        /// </summary>
        public IntAttribute<PlayerAttribute> Attribute;

        public static PlayerSkillTemplateData ParseFromCsv(CsvReader reader)
        {
            return new PlayerSkillTemplateData
            {
                SkillId = int.Parse(reader["SkillId"]),
                SkillSubId = int.Parse(reader["SkillSubId"]),
                UnlockCondition = (UnlockConditionType)Enum.Parse(typeof(UnlockConditionType), reader["UnlockCondition"]),
                UnlockValue = reader["UnlockValue"],
                Attribute = IntAttribute<PlayerAttribute>.ParseFromCsv(reader),
            };
        }
    }
}
