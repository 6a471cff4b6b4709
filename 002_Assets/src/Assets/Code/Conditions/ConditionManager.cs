/*
 * Keeps a single instance of each condition and routes calls to them. The conditions are built and
 * initialised the first time the manager is reached. Checks and resets go to the condition of one
 * type, while counted updates go to every condition.
 */
using System.Collections.Generic;

namespace Assets.Code.Conditions
{
    /// <summary>
    /// Holds the conditions, answers them by type and hands them what they count.
    /// </summary>
    public class ConditionManager
    {
        private static ConditionManager _instance;

        public static ConditionManager Instance
        {
            get
            {
                // The manager is created lazily on first access, with no lock, so every condition
                // exists from that moment on.
                if (_instance == null)
                {
                    _instance = new ConditionManager();
                }
                return _instance;
            }
        }

        private readonly Dictionary<ConditionType, BaseCondition> _conditions = new Dictionary<ConditionType, BaseCondition>();

        private ConditionManager()
        {
            _conditions[ConditionType.AdsSheet] = new AdsSheetCondition();
            _conditions[ConditionType.MainScreenReward] = new MainScreenRewardCondition();
            // InitConditions runs once per condition, before any update can arrive, so
            // AdsSheetCondition's RewardPlayedType handler is already registered.
            foreach (var condition in _conditions.Values)
            {
                condition.InitConditions();
            }
        }

        public bool CheckCondition(ConditionType type)
        {
            // Only AdsSheet and MainScreenReward are registered; any other ConditionType makes the
            // dictionary throw KeyNotFoundException.
            return _conditions[type].CheckCondition();
        }

        public void ResetCondition(ConditionType type)
        {
            _conditions[type].ResetCondition();
        }

        public void UpdateCondition(ConditionItemType type, object counter)
        {
            // Every condition gets every update, whatever its type, and each one picks out the
            // item types it listens for.
            foreach (var condition in _conditions.Values)
            {
                condition.UpdateCondition(type, counter);
            }
        }
    }
}
