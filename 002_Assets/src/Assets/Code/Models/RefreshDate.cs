/*
 * Save record holding a check counter and a refresh timestamp; under opt-in serialization only the
 * fields marked JsonProperty are written, so the RefreshAction delegate never enters saved data.
 */
using System;

namespace Assets.Code.Models
{
    /// <summary>
    /// 表示一个刷新日期
    /// </summary>
    [Newtonsoft.Json.JsonObject(Newtonsoft.Json.MemberSerialization.OptIn)]
    public class RefreshDate : global::Code.Settings.PlayerData.BaseDataSave
    {
        /// <summary>
        /// 刷新的附加动作
        /// </summary>
        [NonSerialized]
        public RefreshDateEventHandler RefreshAction;
        [Newtonsoft.Json.JsonProperty]
        public int CheckTimes;
        [Newtonsoft.Json.JsonProperty]
        public DateTime RefreshDateTime;
    }
}
