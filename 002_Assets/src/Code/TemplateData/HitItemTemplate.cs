/*
 * Describes one hittable object row, parsed from columns of the same names: its kind, the first
 * level it appears at, whether it starts owned, and the scene it is tied to.
 */
using System;
using LumenWorks.Framework.IO.Csv;

namespace Code.TemplateData
{
    /// <summary>
    /// 被击打的物品
    /// </summary>
    public class HitItemTemplate
    {
        public enum HitItemType
        {
            Normal,
            Bomb,
            /// <summary>
            /// 补给包, 枪包, 技能包
            /// </summary>
            Supply,
        }

        public int Id;
        public HitItemType Type;
        /// <summary>
        /// 从这一关起出现
        /// </summary>
        public int MinLevel;
        /// <summary>
        /// 一开始就收集到
        /// </summary>
        public bool AutoOwn;
        /// <summary>
        /// 只在这个场景里作为新物品出现, 0为任意场景
        /// </summary>
        public int UnlockSceneId;

        public static HitItemTemplate ParseFromCsv(CsvReader reader)
        {
            return new HitItemTemplate
            {
                Id = int.Parse(reader["Id"]),
                Type = (HitItemType)Enum.Parse(typeof(HitItemType), reader["Type"]),
                MinLevel = int.Parse(reader["MinLevel"]),
                AutoOwn = bool.Parse(reader["AutoOwn"]),
                UnlockSceneId = int.Parse(reader["UnlockSceneId"]),
            };
        }
    }
}
