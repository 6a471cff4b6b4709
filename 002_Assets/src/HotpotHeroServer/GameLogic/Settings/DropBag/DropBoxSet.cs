/*
 * Groups the drop-box table by box. OnCsvRead reads every remaining record into a list per BoxId,
 * keeping the file's order. GetDropItemList later filters one box's list by drop type. Only
 * OnCsvRead fills the dictionary, so until it has run every lookup returns null.
 */
using System.Collections.Generic;
using Code.TemplateData;
using LumenWorks.Framework.IO.Csv;

namespace HotpotHeroServer.GameLogic.Settings.DropBag
{
    /// <summary>
    /// 所有掉落箱(包), 每行是箱子里的一项
    /// </summary>
    public class DropBoxSet : CsvTemplateReader
    {
        private readonly Dictionary<int, List<DropItemBase>> _boxDictionary = new Dictionary<int, List<DropItemBase>>();

        protected override void OnCsvRead(CsvReader reader)
        {
            while (reader.ReadNextRecord())
            {
                var item = DropItemBase.ParseFromCsv(reader);
                List<DropItemBase> list;
                // The first row of a box creates its list and later rows append to it, so the rows
                // of one box need not be adjacent in the file.
                if (!_boxDictionary.TryGetValue(item.BoxId, out list))
                {
                    list = new List<DropItemBase>();
                    _boxDictionary.Add(item.BoxId, list);
                }
                list.Add(item);
            }
            Logger.LogFormat("load drop box num={0}", _boxDictionary.Count);
        }

        /// <summary>
        /// 箱子里这种掉落方式的项, 没有这个箱子为null
        /// </summary>
        public List<DropItemBase> GetDropItemList(int boxId, DropItemBase.DropType type)
        {
            List<DropItemBase> list;
            if (!_boxDictionary.TryGetValue(boxId, out list))
            {
                return null;
            }
            // FindAll returns a new list, which is empty when the box has no rows of that type.
            // Null therefore means an unknown box.
            return list.FindAll(item => item.Type == type);
        }
    }
}
