using System;
using System.Collections.Generic;

namespace Assets.Code.Core.Buff
{
    public class BuffHelper
    {
        /// <summary>
        /// Keyed by BuffItem.Type, so at most one active buff per type.
        /// </summary>
        private Dictionary<object, BuffItem> _buffList = new Dictionary<object, BuffItem>();
        public Action NoBuffAction;
        /// <summary>
        /// Adds and removes are staged and applied in UpdateBuffList, because changing _buffList
        /// while it is enumerated would throw.
        /// </summary>
        private HashSet<BuffItem> _addList = new HashSet<BuffItem>();
        private HashSet<BuffItem> _removeList = new HashSet<BuffItem>();

        public void AddBuff(BuffItem buff)
        {
            buff.OnRemoveCallback += (b)=> _removeList.Add(b);
            _addList.Add(buff);
        }

        /// <summary>
        /// Callers must check that type is present, or the indexer throws.
        /// </summary>
        void UpdateBuff(object type, BuffItem buff)
        {
            var cb = _buffList[type];
            cb.Reset(buff);
        }

        public void RemoveBuff(object type)
        {
            BuffItem b = null;
            if (_buffList.TryGetValue(type, out b))
            {
                b.OnRemove();
            }
        }

        public void Reset()
        {
            foreach(var buff in _buffList.Values)
            {
                buff.OnRemove();
            }
        }

        public void UpdateBuffList(float time)
        {
            if (_addList.Count > 0)
            {
                foreach (var c in _addList)
                {
                    BuffItem removed;
                    // A same-type buff pending removal is dropped first. The new one is then added
                    // fresh, and the removal pass, which removes by Type, cannot drop it.
                    if (_buffList.TryGetValue(c.Type, out removed) && _removeList.Remove(removed))
                    {
                        _buffList.Remove(c.Type);
                    }
                    if (_buffList.ContainsKey(c.Type))
                    {
                        UpdateBuff(c.Type, c);
                        Logger.Log("buff update"+c.Type);
                    }
                    else
                    {
                        _buffList.Add(c.Type, c);
                        c.OnAdd();
                        Logger.Log("buff add"+c.Type);
                    }
                }
                _addList.Clear();
            }
               
            // Runs after the adds, so a buff added this call is updated in the same call.
            foreach (var c in _buffList.Values)
            {
                c.UpdateBuff(time);
            }

            if (_removeList.Count > 0)
            {
                foreach (var c in _removeList)
                {
                    _buffList.Remove(c.Type);
                    Logger.Log("buff remove"+c.Type);
                }
                _removeList.Clear();
                Logger.Log("buff list size "+_buffList.Count);
                // Fires only when this call removed something and left the list empty.
                if (_buffList.Count == 0)
                {
                    if (NoBuffAction != null)
                    {
                        NoBuffAction();
                    }
                }
            }
                
        }
    }
}
