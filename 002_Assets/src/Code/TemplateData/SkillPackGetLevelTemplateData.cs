/*
 * Holds one skill pack level row for a play type, with its level, exp and unlock threshold parsed
 * from the CSV.
 */
using System;
using Code.Settings;
using LumenWorks.Framework.IO.Csv;

namespace Code.TemplateData
{
    /// <summary>
    /// 战斗中获得技能包的等级: 经验满了得到技能包; 拥有的枪达到UnlockValue把才开放这一级
    /// </summary>
    public class SkillPackGetLevelTemplateData
    {
        public PlayLevelType PlayType;
        public int Level;
        /// <summary>
        /// 升到下一级的经验
        /// </summary>
        public int Exp;
        public int UnlockValue;
        /// <summary>
        /// NextLevel is not read from the CSV: SkillPackGetLevelDataManager links it after sorting
        /// and leaves it null on the highest level.
        /// </summary>
        public SkillPackGetLevelTemplateData NextLevel;
        /// <summary>
        /// IsUnlock starts false and changes only when
        /// SkillPackGetLevelDataManager.CheckUnlockConditions runs.
        /// </summary>
        public bool IsUnlock;

        public static SkillPackGetLevelTemplateData ParseFromCsv(CsvReader reader)
        {
            return new SkillPackGetLevelTemplateData
            {
                PlayType = (PlayLevelType)Enum.Parse(typeof(PlayLevelType), reader["PlayType"]),
                Level = int.Parse(reader["Level"]),
                Exp = int.Parse(reader["Exp"]),
                UnlockValue = int.Parse(reader["UnlockValue"]),
            };
        }
    }
}
