/*
 * Draws weighted random entries from a drop bag. RandomDropWeight takes the bag's Weight-type
 * entries from DropBoxSet and appends count draws to result. It creates result when the caller
 * passes null.
 */
using System.Collections.Generic;
using Assets.Code.Utils;

namespace HotpotHeroServer.GameLogic.Settings.DropBag
{
    public class DropManager
    {
        public DropBoxSet DropBoxSet = new DropBoxSet();

        /// <summary>
        /// 从掉落包中按权重随机掉落count个, 加到result
        /// </summary>
        public void RandomDropWeight(int bagId, int count, ref List<DropItemBase> result)
        {
            var list = DropBoxSet.GetDropItemList(bagId, DropItemBase.DropType.Weight);
            // For an unknown bag, the method logs an error and returns before result is touched,
            // so a null result stays null.
            if (list == null)
            {
                Logger.LogErrorFormat("drop bag not found, id={0}", bagId);
                return;
            }

            if (result == null)
            {
                result = new List<DropItemBase>();
            }
            // Draws that come back null are skipped, so result may gain fewer than count entries.
            // A count of zero or less adds nothing.
            for (var i = 0; i < count; i++)
            {
                var item = list.WeightRandomOne();
                if (item != null)
                {
                    result.Add(item);
                }
            }
        }
    }
}
