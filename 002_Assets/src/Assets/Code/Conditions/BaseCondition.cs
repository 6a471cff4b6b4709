/*
 * Base for conditions that map each ConditionItemType to a handler in _condition; subclasses fill
 * the map and override the init, reset and check hooks, and the base check always reports false.
 */
using System;
using System.Collections.Generic;

namespace Assets.Code.Conditions
{
    public class BaseCondition
    {
        protected Dictionary<ConditionItemType, Action<object>> _condition = new Dictionary<ConditionItemType, Action<object>>();

        public virtual void InitConditions()
        {

        }

        public virtual void ResetCondition()
        {

        }

        public virtual bool CheckCondition()
        {
            return false;
        }

        /// <summary>
        /// Types with no registered handler are ignored.
        /// </summary>
        public virtual void UpdateCondition(ConditionItemType type,object counter)
        {
            if (_condition.ContainsKey(type))
            {
                var c = _condition[type];
                c(counter);
            }
        }

    }
}
