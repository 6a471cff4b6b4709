using System;
using System.Collections.Generic;
using System.Text;
using Code.Settings.PlayerData;
using CodeStage.AntiCheat.ObscuredTypes;
using Newtonsoft.Json;
using UnityEngine;

namespace Assets.Code.Settings
{
    /// <summary>
    /// 记录 一些游戏中的数据
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class RecordData : BaseDataSave
    {
        /// <summary>
        /// Opt-in serialization saves only members marked JsonProperty. The private backing fields
        /// and _splitMarker are not written directly; the public properties carry the values.
        /// </summary>
        [JsonProperty]
        public int GamePlayCount = 0;
        /// <summary>
        /// True means unlocked but not yet seen, and false means seen. A missing key means the
        /// achievement is not unlocked.
        /// </summary>
        [JsonProperty]
        public Dictionary<int, bool> AchievementData = new Dictionary<int, bool>();

        private string _userName;

        /// <summary>
        /// Scores are held as ObscuredInt in memory and exposed as plain int through the properties
        /// below.
        /// </summary>
        private ObscuredInt _highestSkeetScore = 0;
        private ObscuredInt _highestScore = 0;
        private ObscuredInt _classicAccumulateScore = 0;
        private ObscuredInt _highestTimeScore = 0;
        private ObscuredString _currentSceneMapName = string.Empty;
        private ObscuredInt _highestHitCount = 0;

        private bool _isMusicOn = true;
        private bool _isEffectOn = true;
        private bool _isAutoAimOn = true;
        private bool _isShakeScreenOn = true;
        private bool _isVibrateOn = true;

        private int _languageId = -1;

        /// <summary>
        /// This separates nickname from uid in UserName, e.g. "Fox-a1b2" splits into nickname "Fox"
        /// and uid "a1b2".
        /// </summary>
        private string _splitMarker = "-";

        /// <summary>
        /// 玩家名称
        /// </summary>
        [JsonProperty]
        public string UserName
        {
            get { return _userName; }
            set
            {
                // The change notification fires only when the value differs, and it fires before
                // the field takes the new value. Every setter in this class follows this pattern.
                if (_userName != value)
                {
                    InvokeDataChange();
                }
                _userName = value;
            }
        }

        public bool IsNewBie()
        {
            // The count starts at zero, so the player counts as a newbie until GamePlayCount
            // reaches 9.
            return GamePlayCount <= 8;
        }

        public void AddGamePlayCount()
        {
            GamePlayCount++;
            InvokeDataChange();
        }

        public bool CheckContainNew()
        {
            // Returns true if any unlocked achievement has not yet been marked seen.
            foreach (bool isNew in AchievementData.Values)
            {
                if (isNew)
                {
                    return true;
                }
            }
            return false;
        }

        public void AddAchievement(int id)
        {
            // Unlocking an id that is already present is ignored, so the popup and the save
            // trigger happen only once per achievement.
            if (!AchievementData.ContainsKey(id))
            {
                // Stored as true (unseen), so CheckContainNew reports it until UpdateAchievement
                // clears it.
                AchievementData.Add(id, true);
                var template =
                    global::Code.TemplateData.TemplateDataManager.MyAchievementTemplateManager.DictData[id];
                Views.AchieveFloatingWindow.AchieveFloatingWindowController.SimpleFloatPrompt(SmartLocalization.LanguageManager.Instance.GetTextValue("Achieve_action") + " "+SmartLocalization.LanguageManager.Instance.GetTextValue("AchieveName" + template.AchieveId),template.Icon);
                InvokeDataChange();
            }
        }

        public bool CheckAchievement(int id)
        {
            return AchievementData.ContainsKey(id);
        }

        public void UpdateAchievement(int id)
        {
            // Only existing unlocks are marked seen; an unknown id does not create an entry.
            if (AchievementData.ContainsKey(id))
            {
                AchievementData[id] = false;
                InvokeDataChange();
            }
        }

        /// <summary>
        /// 飞碟最高分
        /// </summary>
        [JsonProperty]
        public int HighestSkeetScore
        {
            get { return this._highestSkeetScore; }
            set
            {
                if (_highestSkeetScore != value)
                {
                    InvokeDataChange();
                }
                _highestSkeetScore = value;
            }
        }

        /// <summary>
        /// 经典最高分
        /// </summary>
        [JsonProperty()]
        public int HighestScore
        {
            get { return _highestScore; }
            set
            {
                if (_highestScore != value)
                {
                    InvokeDataChange();
                }
                _highestScore = value;
            }
        }

        /// <summary>
        /// 经典总分
        /// </summary>
        [JsonProperty()]
        public int ClassicAccumulateScore
        {
            get { return _classicAccumulateScore; }
            set
            {
                if (_classicAccumulateScore != value)
                {
                    InvokeDataChange();
                }
                _classicAccumulateScore = value;
            }
        }

        /// <summary>
        /// 计时最高分
        /// </summary>
        [JsonProperty()]
        public int HighestTimeScore
        {
            get { return _highestTimeScore; }
            set
            {
                if (_highestTimeScore != value)
                {
                    InvokeDataChange();
                }
                _highestTimeScore = value;
            }
        }

        [JsonProperty()]
        public string CurrentSceneMapName
        {
            get { return _currentSceneMapName; }
            set
            {
                // The incoming string is converted to ObscuredString so both sides compare as the
                // same type.
                if (_currentSceneMapName != (ObscuredString)value)
                {
                    InvokeDataChange();
                }
                _currentSceneMapName = value;
            }
        }

        [JsonProperty()]
        public int HighestHitCount
        {
            get { return _highestHitCount; }
            set
            {
                if (_highestHitCount != value)
                {
                    InvokeDataChange();
                }
                _highestHitCount = value;
            }
        }

        /// <summary>
        /// 音乐开启
        /// </summary>
        [JsonProperty]
        public bool IsMusicOn
        {
            get { return _isMusicOn; }
            set
            {
                if (_isMusicOn != value)
                {
                    InvokeDataChange();
                }
                _isMusicOn = value;
            }
        }

        /// <summary>
        /// 音效开启
        /// </summary>
        [JsonProperty]
        public bool IsEffectOn
        {
            get { return _isEffectOn; }
            set
            {
                if (_isEffectOn != value)
                {
                    InvokeDataChange();
                }
                _isEffectOn = value;
            }
        }

        /// <summary>
        /// 自动瞄准
        /// </summary>
        [JsonProperty]
        public bool IsAutoAimOn
        {
            get { return _isAutoAimOn; }
            set
            {
                if (_isAutoAimOn != value)
                {
                    InvokeDataChange();
                }
                _isAutoAimOn = value;
            }
        }

        /// <summary>
        /// 抖动屏幕
        /// </summary>
        [JsonProperty]
        public bool IsShakeScreenOn
        {
            get { return _isShakeScreenOn; }
            set
            {
                if (_isShakeScreenOn != value)
                {
                    InvokeDataChange();
                }
                _isShakeScreenOn = value;
            }
        }

        /// <summary>
        /// 震动开
        /// </summary>
        [JsonProperty]
        public bool IsVibrateOn
        {
            get { return _isVibrateOn; }
            set
            {
                if (_isVibrateOn != value)
                {
                    InvokeDataChange();
                }
                _isVibrateOn = value;
            }
        }

        /// <summary>
        /// 语言id， 其中 -1 表示自动
        /// </summary>
        [JsonProperty()]
        public int LanguageId
        {
            get { return _languageId; }
            set
            {
                if (_languageId != value)
                {
                    InvokeDataChange();
                }
                _languageId = value;
            }
        }

        public string GetPlayerName()
        {
            // The name has the form nickname + marker + uid. An empty name gets a random nickname
            // plus the value stored in ObscuredPrefs under "UserInfo".
            string fullname = UserName;
            if (string.IsNullOrEmpty(fullname))
            {
                string userInfo = CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetString("UserInfo");
                if (string.IsNullOrEmpty(userInfo))
                {
                    CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.SetString("UserInfo", Assets.Code.Utils.MyUtils.GenerateUID());
                }
                // userInfo was read before a UID was generated. On first run this name therefore
                // ends with an empty uid, and the next block rebuilds it.
                fullname = global::Code.Settings.GameConfig.Instance.NameSetting.GetRandomName() + _splitMarker + userInfo;
                global::Code.Settings.GameSettings.Instance.PlayerSaveData.MyRecordData.UserName = fullname;
            }
            // This handles names with no marker or nothing after it. The nickname is kept, and the
            // value stored under "UserInfo" is appended after the marker.
            if (string.IsNullOrEmpty(GetUid(fullname)))
            {
                var nickname = GetNickName(fullname);
                string userInfo = CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetString("UserInfo");
                if (string.IsNullOrEmpty(userInfo))
                {
                    CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.SetString("UserInfo", Assets.Code.Utils.MyUtils.GenerateUID());
                }
                fullname = nickname + _splitMarker + userInfo;
                UserName = fullname;
            }
            Logger.Log("Player Name:" + fullname);
            return fullname;
        }

        public string GetNickName(string fullname)
        {
            // The split happens at the last marker, so "Red-Fox-a1b2" gives "Red-Fox". Without a
            // marker the whole string is returned.
            var index = fullname.LastIndexOf(_splitMarker);
            if (index >= 0)
            {
                fullname = fullname.Substring(0, index);
            }
            return fullname;
        }

        public string GetUid(string fullname = null)
        {
            // A null or empty argument falls back to the saved UserName.
            if (string.IsNullOrEmpty(fullname))
            {
                fullname = UserName;
            }
            // Returns the text after the last marker. The result is empty when there is no marker
            // or the marker is the final character.
            var index = fullname.LastIndexOf(_splitMarker);
            if (index >= 0)
            {
                Logger.Log("uid:" + fullname.Substring(index + 1, fullname.Length - index - 1));
                return fullname.Substring(index + 1, fullname.Length - index - 1);
            }
            return string.Empty;
        }

        /// <summary>
        /// Removes only "/" and "|"; every other character is kept.
        /// </summary>
        public string Clean(string s)
        {
            s = s.Replace("/", string.Empty);
            s = s.Replace("|", string.Empty);
            return s;
        }
    }
}
