/*
 * Holds one reward item's title, day and item ids, count, state and icon path as public fields,
 * with no logic.
 */
using Assets.Code.Utils;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Code.Views
{
    public class RewardItemContext
    {
        public string Title;
        public int DayId;
        public int ItemId;
        public int ItemNum;
        public RewardItemState State;
        public string IconPath;
    }
}
