using System;
using System.Collections.Generic;
using Code.Settings.PlayerData;
using Code.Settings;
using Code.TemplateData;
using CodeStage.AntiCheat.ObscuredTypes;
using Stateless;
using Assets.Code.Utils;
using Assets.Code.Core;
using HotpotHeroServer.GameLogic.Settings.DropBag;
using UnityEngine;
using Assets.Code.Models;

namespace Code.Models
{
    public class CombosComboScore
    {
        public int ComboCount;

        public int AddScore;

        public float ComboStopTime;
    }

    public class TimeLevelModel : NormalLevelModel
    {
        private int _throwNum;

        private float _nextWaveTime;

        private int _extraNum;

        private List<WaveRandomConfig> _waveRandomConfigs;

        private WaveRandomConfig _furiousConfig;

        private int _packProbPercent;

        private int _newProbPercent;

        /// <summary>
        /// Waves are trimmed to the slots left under this cap, and a full scene gets no wave.
        /// </summary>
        public int MaxItemCountInScene = 8;

        private int _currentItemNum;

        public TimeLevelModel()
        {
        }

        public override void Init()
        {
            base.Init();
            FuriouSpecialEffect.EffectChangeEvent += FuriouSpecialEffectOnEffectChangeEvent;

            _waveRandomConfigs = new List<WaveRandomConfig>();

            // Configs are read from id 1 upward and stop at the first missing id, so a gap hides
            // later ids. Id 1 must exist, or GetCurrentWaveConfig indexes -1. The furious config
            // (id 100) is loaded separately.
            int index = 1;
            while (true)
            {
                var config = TemplateDataManager.TimeModeWaveTemplateDataManager.Get(index);
                if (config == null)
                {
                    Logger.LogInfoFormat("last random config={0}", index - 1);
                    break;
                }
                _waveRandomConfigs.Add(config);

                index++;
            }

            _furiousConfig = TemplateDataManager.TimeModeWaveTemplateDataManager.Get(100);
        }

        private void FuriouSpecialEffectOnEffectChangeEvent(bool isOn)
        {
            if (isOn)
            {
                // When the furious effect starts, the next wave comes after one second instead of
                // the remaining interval.
                _nextWaveTime = 1;
            }
        }

        private WaveRandomConfig GetCurrentWaveConfig()
        {
            int index = _currentComboScoreIndex;
            // The combo index is clamped to the last config. With 5 configs, index 7 uses index 4.
            if (index >= _waveRandomConfigs.Count)
            {
                index = _waveRandomConfigs.Count - 1;
            }
            return _waveRandomConfigs[index];
        }

        protected override FeverModel CreateFeverModel()
        {
            return new FeverModel();
        }

        public override void Update()
        {
            if (GameController.Instance.State != GameState.Running)
            {
                return;
            }

            // Unscaled time keeps the wave timer independent of Time.timeScale. Pausing is handled
            // by the state check above.
            _nextWaveTime -= Time.unscaledDeltaTime;

            if (_nextWaveTime <= 0)
            {
                if (FuriouSpecialEffect.IsOn)
                {
                    GenerateFuriousWave();
                }
                else
                {
                    GenerateNextWave();
                }
                // reset interval
                _nextWaveTime = GetCurrentWaveConfig().WaveInterval;
            }
            FeverModel.Update();
            _destroyComboModel.Update();
            _combosComboModel.Update();

            SpecialEffectUpdate();
        }

        /// <summary>
        /// This rebuilds the weighted list from drop box 3001, keeping only normal items the player
        /// owns for the level. On either early return, the list from the previous wave stays in
        /// use.
        /// </summary>
        private void CheckNormalItems(WaveRandomConfig config)
        {
            var normalItemList = GameSettings.Instance.PlayerSaveData.ItemCollectionData.GetOwnedItemListForLevel(
                    config.EquivalentLevel,
                    HitItemTemplate.HitItemType.Normal);

            if (normalItemList.Count == 0)
            {
                Logger.LogErrorFormat("no normal item get for this level, please check config, level={0}", config.EquivalentLevel);
                return;
            }

            // >= unlockLevel && normal item

            var list = TemplateDataManager.DropManager.DropBoxSet.GetDropItemList(3001, DropItemBase.DropType.Weight);
            if (list == null)
            {
                Logger.LogErrorFormat("no drop box found, dropbox={0}", 3001);
                return;
            }
            HashSet<int> normalItemIdSet = new HashSet<int>(normalItemList);

            if (_itemFinalDropWeight == null)
            {
                _itemFinalDropWeight = new List<DropItemBase>();
            }
            else
            {
                _itemFinalDropWeight.Clear();
            }
            foreach (var item in list)
            {
                if (normalItemIdSet.Contains(item.GetDropItemId()))
                {
                    _itemFinalDropWeight.Add(item);
                }
            }

            // Item 140 is capped per game, and after the cap it is left out of the weights.
            if (_magicLampCountForThisGame >= MaxMagicLampForEveryGame)
            {
                RemoveItem(140, _itemFinalDropWeight);
            }
        }

        /// <summary>
        /// 暴走
        /// </summary>
        private void GenerateFuriousWave()
        {
            var config = _furiousConfig;
            // This writes into the config object returned for id 100, so furious waves draw items
            // for the same level as the current regular config.
            config.EquivalentLevel = GetCurrentWaveConfig().EquivalentLevel;

            var leftItemNum = MaxItemCountInScene - _currentItemNum;

            if (leftItemNum <= 0)
            {
                return;
            }

            _specialItemList.Clear();

            CheckNormalItems(config);

            var generateInfo = new WaveGenerateInfo();
            generateInfo.Data = new WaveTemplateData();

            // The fever speed-up shortens the spawn gap. For example, 600 ms at 50% becomes 600 /
            // 1.5 = 400 ms.
            generateInfo.Data.GenerateIntervalMs = (int)(config.ItemIntervalMs / (1 + FeverModel.GetLevelSpeedUpPercent()/100.0f));
            generateInfo.Data.Position = "12";
            generateInfo.Data.MinBurst = 1;
            generateInfo.Data.MaxBurst = 3;

            // Integer Random.Range excludes its upper bound, so +1 makes MaxNum reachable.
            _throwNum = UnityEngine.Random.Range(config.MinNum, config.MaxNum + 1);

            if (_throwNum > leftItemNum)
            {
                _throwNum = leftItemNum;
            }

            generateInfo.TotalCount = _throwNum;

            List<int> result = new List<int>();

            // special item
            var dropItemList = TemplateDataManager.DropManager.DropBoxSet.GetDropItemList(3001, DropItemBase.DropType.Weight);
            if (dropItemList == null)
            {
                Logger.LogErrorFormat("no drop box found");
                return;
            }

            List<DropItemBase> dropList = new List<DropItemBase>();
            // Package chance is shared with regular waves. Here it grows by 1 per miss up to the
            // config maximum and resets to 0 on a hit.
            if (MyUtils.IsHappenPercent(_packProbPercent))
            {
                TemplateDataManager.DropManager.RandomDropWeight(config.PackageDropBagId, 1, ref dropList);
                _packProbPercent = 0;
            }
            else
            {
                _packProbPercent = Mathf.Clamp(_packProbPercent + 1, 0, config.MaxPackageProbabilityPercent);
            }

            foreach (var dropItem in dropList)
            {
                _specialItemList.Add(dropItem.GetDropItemId());
            }

            result.AddRange(_specialItemList);
            // All special items are thrown. Weighted fillers make up the rest, and there are none
            // once the specials reach _throwNum.
            for (int i = 0; i < _throwNum - _specialItemList.Count; i++)
            {
                int id = MyUtils.WeightRandomOne(_itemFinalDropWeight).GetDropItemId();

                // Removing 140 after a draw allows at most one per wave. CheckNormalItems puts it
                // back next wave unless the per-game cap has been reached.
                if (id == 140)
                {
                    _magicLampCountForThisGame++;
                    RemoveItem(140, _itemFinalDropWeight);
                }
                result.Add(id);
            }

            // shuffle result
            MyUtils.Shuffle(result);

            Logger.LogFormat("start furious level, count={0}", generateInfo.TotalCount);
            ItemGenerator.Instance.GenerateWave(generateInfo, result);
        }

        private void GenerateNextWave()
        {
            // The count rises before the full-scene check, so skipped waves still count toward the
            // newbie thresholds.
            _levelCountFromStart++;

            var config = GetCurrentWaveConfig();

            var leftItemNum = MaxItemCountInScene - _currentItemNum;

            if (leftItemNum <= 0)
            {
                return;
            }

            _specialItemList.Clear();

            CheckNormalItems(config);

            var generateInfo = new WaveGenerateInfo();
            generateInfo.Data = new WaveTemplateData();

            generateInfo.Data.GenerateIntervalMs = (int)(config.ItemIntervalMs / (1 + FeverModel.GetLevelSpeedUpPercent()/100.0f));
            generateInfo.Data.Position = "0";
            generateInfo.Data.MinBurst = 1;
            generateInfo.Data.MaxBurst = 3;

            _throwNum = UnityEngine.Random.Range(config.MinNum, config.MaxNum + 1);

            if (_throwNum > leftItemNum)
            {
                _throwNum = leftItemNum;
            }

            generateInfo.TotalCount = _throwNum;

            List<int> result = new List<int>();

            var dropItemList = TemplateDataManager.DropManager.DropBoxSet.GetDropItemList(3001, DropItemBase.DropType.Weight);
            if (dropItemList == null)
            {
                Logger.LogErrorFormat("no drop box found");
                return;
            }

            ObscuredIntAttribute<PlayerAttribute> playerAttributes = GameController.Instance.ViewWrapper.MyGameModel.PlayerModel.PlayerSkillManager.SkillAttribute;

            List<DropItemBase> dropList = new List<DropItemBase>();
            // The bomb chance is BombPercent scaled down by the player's attribute. The bomb count
            // runs from MinBombNum to MaxBombNum inclusive.
            if (MyUtils.IsHappenPercent((int)(config.BombPercent * MyUtils.GetDecreasePercent(playerAttributes[PlayerAttribute.DecreaseBombProbabilityPercent]))))
            {
                TemplateDataManager.DropManager.RandomDropWeight(config.BombDropBagId, UnityEngine.Random.Range(config.MinBombNum, config.MaxBombNum + 1), ref dropList);
            }

            bool special = false;
            if (_newItemCollectedForThisGame < MaxNewItemForEveryGame && MyUtils.IsHappenPercent(_newProbPercent))
            {
                var newList = GameSettings.Instance.PlayerSaveData.ItemCollectionData.GetNewItemListForLevel(config.EquivalentLevel, BackgroundSceneController.Current.SceneId);
                if (newList.Count > 0)
                {
                    _specialItemList.Add(MyUtils.RandomOne(newList));

                    special = true;
                }
                // The chance resets after any attempt, even when no new item was available for the
                // level.
                _newProbPercent = 0;
            }
            else
            {
                // On a miss, or once the per-game new-item cap is reached, the chance climbs by 5
                // per wave up to NewItemPercent.
                _newProbPercent = Mathf.Clamp(_newProbPercent + 5, 0, config.NewItemPercent);
            }

            // Newbies get guaranteed gun boxes. With 2 left, one is forced from wave 6. With 1
            // left, one is forced from wave 10.
            bool needGenNewbieBox = GameSettings.Instance.PlayerSaveData.MyRecordData.IsNewBie() &&
                ((_levelCountFromStart >= 6 && _leftGunBoxCount >= 2) ||
                 (_levelCountFromStart >= 10 && _leftGunBoxCount >= 1));

            // Otherwise the chance grows by 1 per wave up to the configured maximum, scaled up by
            // the supply attribute.
            if (needGenNewbieBox || (_leftGunBoxCount > 0 && MyUtils.IsHappenPercent((int)(_gunBoxProbabilityPercent * MyUtils.GetIncreasePercent(playerAttributes[PlayerAttribute.SupplyPackageProbabilityPercent])))))
            {
                Logger.LogFormat("drop gun box happen, prob={0}", _gunBoxProbabilityPercent);
                _specialItemList.Add(GameConfig.Instance.TimeModeConfig.GunPackId);
                _gunBoxProbabilityPercent = 0;
                _leftGunBoxCount--;
            }
            else
            {
                Logger.LogFormat("drop gun box not happen, prob={0}", _gunBoxProbabilityPercent);
                _gunBoxProbabilityPercent = Mathf.Clamp(
                    _gunBoxProbabilityPercent + 1,
                    0,
                    GameConfig.Instance.TimeModeConfig.MaxGunPackDropProbabilityPercent);
            }

            if (MyUtils.IsHappenPercent((int)(_packProbPercent * MyUtils.GetIncreasePercent(playerAttributes[PlayerAttribute.SupplyPackageProbabilityPercent]))))
            {
                TemplateDataManager.DropManager.RandomDropWeight(config.PackageDropBagId, 1, ref dropList);
                _packProbPercent = 0;
            }
            else
            {
                // Regular waves raise the package chance by 10 per miss, faster than furious waves
                // do.
                _packProbPercent = Mathf.Clamp(_packProbPercent + 10, 0, config.MaxPackageProbabilityPercent);
            }

            foreach (var dropItem in dropList)
            {
                _specialItemList.Add(dropItem.GetDropItemId());
            }

            result.AddRange(_specialItemList);
            for (int i = 0; i < _throwNum - _specialItemList.Count; i++)
            {
                int id = MyUtils.WeightRandomOne(_itemFinalDropWeight).GetDropItemId();
                if (id == 140)
                {
                    _magicLampCountForThisGame++;
                    RemoveItem(140, _itemFinalDropWeight);
                }
                result.Add(id);
            }

            // shuffle result
            MyUtils.Shuffle(result);

            Logger.LogFormat("start time level, count={0}", generateInfo.TotalCount);
            ItemGenerator.Instance.GenerateWave(generateInfo, result);
        }

        public override void StartGame()
        {
            // The first wave comes one second after start.
            _nextWaveTime = 1;

            ResetGame();
        }

        private void ResetGame()
        {
            ItemGenerator.Instance.LastDestroyItemPos = Vector3.zero;

            // This is a per-game budget for combo coins.
            CurrentLeftCoinToGen = 500;

            ResetComboInfo();
            _newProbPercent = 0;
            _packProbPercent = 0;
            // Two gun boxes are available per game, and another two after a reborn.
            _leftGunBoxCount = 2;
            _gunBoxProbabilityPercent = 0;

            _levelCountFromStart = 0;

            _magicLampCountForThisGame = 0;

            ItemGenerator.Instance.ClearUp();

            ClearAllEffect();
        }

        public override void Reborn()
        {
            base.Reborn();
            // Reborn resets the drop counters and the coin budget but keeps the current wave
            // timer.
            ResetGame();
        }

        public override void FinishGame()
        {
            base.FinishGame();
        }

        public override void OnItemNumChange(int num)
        {
            _currentItemNum = num;
        }

        public override void OnWaveGenerateFinish(WaveTemplateData wave)
        {
            Logger.LogFormat("time wave generate finish");
        }

        public override void OnDropGroundCountEvent(GlobalEvent e, GlobalEventArgs args)
        {
            // nothing
        }


        public override void OnBomb()
        {
            // A bomb pushes the next wave back by one second.
            _nextWaveTime += 1;

            ClearAllEffect();
        }

        protected override void OnComboStop(ComboModel m, int count)
        {
            if (count > 1)
            {
                // Dividing by count gives the mean position, so LastDestroyItemPos is treated as a
                // running sum of destroyed positions. It is zeroed at the end of this method.
                Vector3 pos = ItemGenerator.Instance.LastDestroyItemPos/count;

                GameController.Instance.MyGameViewer.OnCombo(pos, count, count*10);

                // Combos of 2 or 3 give 1 coin, and from 4 up they give count - 2. A combo of 6
                // gives 4 coins.
                int genCoinCount = 1;
                if (count >= 4)
                {
                    genCoinCount = count - 2;
                }

                // Only a positive budget is checked, so the last payout can overshoot. One coin
                // left and a payout of 4 leaves -3.
                if (CurrentLeftCoinToGen > 0)
                {
                    GameController.Instance.MyGameViewer.OnGenerateCoin(pos, genCoinCount, false);
                    CurrentLeftCoinToGen -= genCoinCount;
                }

                // The combo-of-combos counter gets the coin count even when the budget allowed no
                // coins.
                _combosComboModel.AddCombo(genCoinCount);
            }

            ItemGenerator.Instance.LastDestroyItemPos = Vector3.zero;
        }
    }
}
