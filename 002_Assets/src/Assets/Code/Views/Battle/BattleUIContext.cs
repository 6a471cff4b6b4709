/*
 * Holds a battle UI type, the current score and whether that score is a high score.
 */
using System;
using Assets.Code.TemplateData;

namespace Assets.Code.Views.Battle
{
    public class BattleUIContext
    {
        /// <summary>
        /// 战斗类型
        /// </summary>
        public BattleUIType Type;

        public int CurrentScore;
        public bool IsHighScore;
    }
}
