using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Code.Core;
using Assets.Code.Models;
using Assets.Code.Utils;
using Assets.Code.Views.FloatingWindow;
using CodeStage.AntiCheat.ObscuredTypes;
using Code.Item;
using Code.Settings;
using Code.Settings.Equipment;
using Code.TemplateData;
using Code.Views.Emotion;
using HotpotHeroServer.GameLogic.Settings.DropBag;
using SmartLocalization;
using UnityEngine;

namespace Code.Models
{
    /// <summary>
    /// Skeet mode splits each level into bursts of items thrown from tagged spawn points. A level
    /// ends once every queued burst has been generated and no items are left.
    /// </summary>
    public class SkeetLevelModel : NormalLevelModel
    {
        private Action<Rigidbody, int> _oldDelegate;

        public override void Init()
        {
            base.Init();
            // The previous delegate is kept so OnDestroy can restore it. Without that, the
            // generator would keep calling into this destroyed model.
            _oldDelegate = ItemGenerator.Instance.ItemGeneratePosVelDelegate;
            ItemGenerator.Instance.ItemGeneratePosVelDelegate = ItemGenerateDelegate;
            _currentLevel = 1;
            var poses = GameObject.FindGameObjectsWithTag("ItemGeneratePoint");
            foreach (var pos in poses)
            {
                var giInfo = pos.GetComponent<ItemGenerateInfo>();
                if (giInfo == null)
                {
                    Logger.LogWarningFormat("ItemGenerateInfo not found in gameobject:{0}", pos.name);
                    continue;
                }
                // Points are keyed by GameObject name, so a duplicate name overwrites the earlier
                // point.
                _itemGenerateInfos[pos.name] = giInfo;
            }
            
            // Centre of the screen, two thirds of the way up. On 1920x1080 this is (960, 720).
            _awardScorePos = new Vector3(Screen.width / 2, Screen.height * 2 / 3);
        }

        private Dictionary<string, ItemGenerateInfo> _itemGenerateInfos = new Dictionary<string, ItemGenerateInfo>();
        private ItemGenerateInfo GetRandomGenerate()
        {
            if (_itemGenerateInfoList == null)
            {
                // The list is built once from the points collected in Init and reused afterwards.
                _itemGenerateInfoList = _itemGenerateInfos.Values.ToList();
            }

            return MyUtils.RandomOne(_itemGenerateInfoList);
        }

        public override void OnDestroy()
        {
            ItemGenerator.Instance.ItemGeneratePosVelDelegate = _oldDelegate;
            base.OnDestroy();
        }

        private void ItemGenerateDelegate(Rigidbody item, int genPoint)
        {
            Vector3 generatePos = Vector3.zero;
            
            //just random one
            var positions = _currentWaveData.Positions;
            // Wave positions are matched by their ToString() against spawn GameObject names. An
            // unmatched name falls back to a random point.
            var name = positions[UnityEngine.Random.Range(0, positions.Length)].ToString();
            ItemGenerateInfo giInfo = _itemGenerateInfos.GetOrDefault(name);
            if (giInfo == null)
            {
                Logger.LogErrorFormat("gen pos name not found, pos={0}, use random one", name);
                giInfo = GetRandomGenerate();
            }
            
            generatePos = giInfo.transform.position;
            // Speed grows with level but is capped. Example: Speed 10 with factor 1.3 gives 13,
            // and a MaxSpeed of 12 caps it at 12.
            var speed = Mathf.Min(giInfo.Speed * _speedFactor, giInfo.MaxSpeed);
            // Each Euler axis is drawn independently between the two bounds, then applied to the
            // spawn point's forward direction.
            Quaternion quat = Quaternion.Euler(
                UnityEngine.Random.Range(giInfo.RandomDirectionRotation1.x, giInfo.RandomDirectionRotation2.x),
                UnityEngine.Random.Range(giInfo.RandomDirectionRotation1.y, giInfo.RandomDirectionRotation2.y),
                UnityEngine.Random.Range(giInfo.RandomDirectionRotation1.z, giInfo.RandomDirectionRotation2.z));
            Vector3 direction = quat * giInfo.transform.forward * speed;
            
            //re enable gravity
            var gravity = item.GetComponent<CustomGravity>();
            if (gravity != null)
            {
                gravity.enabled = true;
            }

            // All constraints are cleared so the velocity and spin set below act on every axis.
            item.constraints = RigidbodyConstraints.None;
            
            item.transform.position = generatePos;
            item.velocity = direction;

            item.angularVelocity = UnityEngine.Random.insideUnitSphere * speed;
        }

        private void GenerateNextWave()
        {
            if (_nextWaveGenerateInfoToGenerate == null)
            {
                Logger.LogErrorFormat("_nextWaveGenerateInfoToGenerate is null, fail to generate next wave");
                return;
            }
            //random one in this wave
            _itemList.Clear();
            for(int i = 0; i < _nextWaveGenerateInfoToGenerate.TotalCount; i++)
            {
                var itemId = MyUtils.WeightRandomOne(_itemFinalDropWeight).GetDropItemId();
                // After item 140 is picked once, it is removed from the weights, so it appears at
                // most once until StartLevel rebuilds the list.
                if (itemId == 140)
                {
                    _magicLampCountForThisGame++;
                    RemoveItem(140, _itemFinalDropWeight);
                }
                _itemList.Add(itemId);
            }
            
            ItemGenerator.Instance.GenerateWave(_nextWaveGenerateInfoToGenerate, _itemList);
            _currentWaveGenerateInfo = _nextWaveGenerateInfoToGenerate;
            // Clearing this stops Update's countdown until StartNextWave queues another burst.
            _nextWaveGenerateInfoToGenerate = null;
        }

        private void StartNextWave()
        {
            if (_waitWavesToGenerate.Count == 0)
            {
                Logger.LogErrorFormat("no next wave to generate");
                return;
            }
            _nextWaveGenerateInfoToGenerate = _waitWavesToGenerate.Dequeue();
            // Milliseconds to seconds, for example 1500 becomes 1.5. _isGenerating stays true
            // until OnWaveGenerateFinish, which holds back CheckGenerateFinish.
            _timeToGenerateNextWave = _nextWaveGenerateInfoToGenerate.Data.WaitTimeMs / 1000f;
            _isGenerating = true;
        }
        
        private WaveGenerateInfo _currentWaveGenerateInfo;
        private WaveGenerateInfo _nextWaveGenerateInfoToGenerate;

        public int HitCount
        {
            get { return (int)_hitCount; }
        }

        public int DropCount
        {
            get { return (int)_dropCount; }
        }

        private ItemGenPositionInfoSkeetMode _currentGenPositionInfo;
        
        private SkeetWaveConfig _currentWaveData;
        public SkeetWaveConfig CurrentWaveData
        {
            get { return _currentWaveData; }
        }

        private void CheckGenerateFinish()
        {
            // Waves advance only when nothing is being generated and no items are left. Once
            // Reborn sets _isReborning, this stays blocked until StartLevel clears it.
            if(!_isReborning && !_isGenerating)
            {
                //while all items drop out in this wave, don't care hitting or not
                if (_leftItemCount == 0)
                {
                    if (_waitWavesToGenerate.Count == 0)
                    {
                        OnLevelFinish();
                    }
                    else
                    {
                        //now level finish, go next level
                        StartNextWave();
                    }
                }
            }
        }

        private void OnLevelFinish()
        {
            Logger.LogFormat("current level finish, check the result: {0}/{1}", _hitCount, _hitCount + _dropCount);
            // With no hits and no drops there is nothing to judge, so no finish is raised.
            if (_hitCount + _dropCount == 0)
            {
                return;
            }
            InvokeLevelFinish();
        }

        public override void GoNextLevel()
        {
            _currentLevel++;
            // Each level adds 0.1, so level 4 throws at 1.3x base speed.
            _speedFactor += 0.1f;
            Logger.LogFormat("start next level={0}", _currentLevel);
            StartLevel();
        }

        private List<int> _itemList = new List<int>();

        private List<ItemGenerateInfo> _itemGenerateInfoList;

        private float _speedFactor = 1f;

        private ObscuredInt _hitCount,_dropCount;

        private int _continuousTotalHitCount;
        private int _continuousFromLastAwardHitCount;
        private int _continuousTotalNotHitCount;

        private bool _isReborning;
        private bool _isGenerating;
        public override void StartLevel()
        {
            _hitCount = _dropCount = 0;
            _isReborning = false;
            CurrentWave = _currentLevel;
            
            var dataManager = TemplateDataManager.SkeetModeWaveTemplateDataManager;
            
            //try to get current level data, or one of the configured random levels, or any random level data
            var waveData = dataManager.Get(CurrentLevel)
                ?? dataManager.Get(MyUtils.RandomOne(GameConfig.Instance.SkeetModeConfig.RandomLevels))
                //random level
                ?? dataManager.GetRandomOne();
            
            
            //check item
            var normalItemIdList = GameSettings.Instance.PlayerSaveData.ItemCollectionData.GetOwnedItemListForLevel(waveData.EquivalentLevel, HitItemTemplate.HitItemType.Normal);
            if (normalItemIdList.Count == 0)
            {
                Logger.LogErrorFormat("no normal item get for this level, please check config, level={0}",
                    waveData.EquivalentLevel);
                return;
            }
            
            var dropList = TemplateDataManager.DropManager.DropBoxSet.GetDropItemList(waveData.ItemDropBoxId,
                DropItemBase.DropType.Weight);

            if (dropList == null)
            {
                Logger.LogErrorFormat("no drop box found, dropbox={0}", 3001);
                return;
            }

            var normalItemIdSet = new HashSet<int>(normalItemIdList);
            if (_itemFinalDropWeight == null)
            {
                _itemFinalDropWeight = new List<DropItemBase>();
            }
            else
            {
                _itemFinalDropWeight.Clear();
            }

            foreach (var dropItem in dropList)
            {
                if (normalItemIdSet.Contains(dropItem.GetDropItemId()))
                {
                    _itemFinalDropWeight.Add(dropItem);
                }
            }

            // Once the per-game count reaches the cap, item 140 is left out of this level's
            // weights.
            if (_magicLampCountForThisGame >= MaxMagicLampForEveryGame)
            {
                RemoveItem(140, _itemFinalDropWeight);
            }
            
            //add all waves to waitlist
            _waitWavesToGenerate.Clear();
            
            int itemCountLeft = waveData.ItemCount;
            
            Logger.LogFormat("add a new wave, total item count={0}", itemCountLeft);
            
            while (itemCountLeft > 0)
            {
                //get burst level
                int burstCount = Mathf.Min(UnityEngine.Random.Range(waveData.MinBurstCount, waveData.MaxBurstCount + 1), itemCountLeft);
                
                //add a template, for this level test
                var info = new WaveGenerateInfo();
                // Each burst is its own wave with one item per generation step. WaitTimeMs is the
                // delay before the burst starts.
                info.Data = new WaveTemplateData()
                {
                    LevelId = _currentLevel,
                    GenerateIntervalMs = waveData.ItemIntervalMs,
                    WaitTimeMs = waveData.WaveIntervalMs,
                    MinBurst = 1,
                    MaxBurst = 1,
                    Position = waveData.Positions,
                };
                info.TotalCount = burstCount;
                _waitWavesToGenerate.Enqueue(info);
                Logger.LogFormat("add a new wave, wave count={0}", _waitWavesToGenerate.Count);

                itemCountLeft -= burstCount;
            }

            _currentWaveData = waveData;
            
            FloatingWindowController.SimpleFloatPrompt(string.Format(LanguageManager.Instance.GetTextValue("Game_stage") + " {0} " + LanguageManager.Instance.GetTextValue("Game_start") + "!\n<size=32>" + LanguageManager.Instance.GetTextValue("Game_mode3prompt") + "</size>", CurrentWave, CurrentWaveData.PassHitCount),
                FloatingWindowType.Transparent,0);

            StartNextWave();
        }

        public override void Update()
        {
            if (GameController.Instance.State == GameState.Running)
            {
                if (_nextWaveGenerateInfoToGenerate != null)
                {
                    // Unscaled time keeps the countdown independent of Time.timeScale. It only
                    // counts while the game is running, but combo and fever still update every
                    // frame.
                    _timeToGenerateNextWave -= Time.unscaledDeltaTime;
                    if (_timeToGenerateNextWave <= 0)
                    {
                        GenerateNextWave();
                    }
                }
            }
            
            _destroyComboModel.Update();
            FeverModel.Update();
        }

        public override void StartGame()
        {
            _hitCount = _dropCount = 0;
            _currentLevel = 1;
            CurrentWave = _currentLevel;
            _newItemCollectedForThisGame = 0;
            _magicLampCountForThisGame = 0;
            _waitWavesToGenerate.Clear();
            
            _leftGunBoxCount = 2;
            _gunBoxProbabilityPercent = 0;
            _levelCountFromStart = 0;

            _speedFactor = 1;
            ItemGenerator.Instance.LastDestroyItemPos = Vector3.zero;
            ItemGenerator.Instance.ClearUp();

            _continuousTotalHitCount = 0;
            _continuousFromLastAwardHitCount = 0;
            
            CurrentLeftCoinToGen = 1000;

            StartLevel();
            FeverModel.Restart();
            ResetComboInfo();
            ClearAllEffect();
        }

        public override void Reborn()
        {
            _isReborning = true;
            base.Reborn();
        }

        public override void FinishGame()
        {
            base.FinishGame();
            
        }

        public override void OnItemNumChange(int num)
        {
            _leftItemCount = num;
            CheckGenerateFinish();
        }

        public override void OnWaveGenerateFinish(WaveTemplateData wave)
        {
            _isGenerating = false;
            CheckGenerateFinish();
        }

        public override void OnDestroyCountEvent(GlobalEvent e, GlobalEventArgs args)
        {
            // The counter moves before CalcLastHit so _isLastHit includes this hit, and the streak
            // update runs after the base handler.
            _hitCount++;
            CalcLastHit();
            base.OnDestroyCountEvent(e, args);
            ContinuousHit();
        }

        public override void OnDropGroundCountEvent(GlobalEvent e, GlobalEventArgs args)
        {
            _dropCount++;
            CalcLastHit();
            base.OnDropGroundCountEvent(e,args);
            ContinuousHit(false);
        }

        private bool _isLastHit;
        private void CalcLastHit()
        {
            // True only on the 10th hit-or-drop of a level. It suppresses the emotion popups on
            // that event.
            _isLastHit = _hitCount + _dropCount == 10;
        }

        private void ContinuousHit(bool isHit = true)
        {
            if (isHit)
            {
                _continuousTotalHitCount++;
                _continuousFromLastAwardHitCount++;
                // Example: an interval of 5 with base 10 awards 5*10 = 50 on the 5th straight hit
                // and 10*10 = 100 on the 10th. The award goes through AddScore, so fever, bonus
                // and double score apply to it.
                if (_continuousFromLastAwardHitCount >= GameConfig.Instance.SkeetModeConfig.SerialAwardInterval)
                {
                    var score = _continuousTotalHitCount * GameConfig.Instance.SkeetModeConfig.SerialAwardBaseScore;
                    GameController.Instance.ViewWrapper.MyGameModel.PlayerModel.AddScore(score);
                    GameController.Instance.ViewWrapper.MyViewController.OnAddScore(_awardScorePos, string.Format(LanguageManager.Instance.GetTextValue("Game_continueprompt") + "\r\n+{0}",score), true);
                    _continuousFromLastAwardHitCount = 0;
                    if(!_isLastHit)
                        EmotionController.Instance.Play(EmotionController.EmotionType.Good,3,true);
                }

                _continuousTotalNotHitCount = 0;
            }
            else
            {
                _continuousTotalHitCount = 0;
                _continuousFromLastAwardHitCount = 0;
                // A miss resets both hit streaks. From the 3rd straight miss on, every further
                // miss plays the Bad emotion.
                if (++_continuousTotalNotHitCount >= 3)
                {
                    if (!_isLastHit)
                        EmotionController.Instance.Play(EmotionController.EmotionType.Bad,3,true);
                }
            }
        }

        private Vector3 _awardScorePos = default(Vector3);

        protected override void OnComboStop(ComboModel m,int count)
        {
            
            if (count > 1)
            {
                // The stored position is divided by the combo count and zeroed after every combo
                // stop.
                Vector3 pos = ItemGenerator.Instance.LastDestroyItemPos / count;
                // The combo shows count*50, so a 4-hit combo shows 200.
                GameController.Instance.MyGameViewer.OnCombo(pos, count, count * 50);
                // The first hit is not counted: a 4-hit combo gives 3 to fever and 3 coins.
                int delta = count - 1;
                //feaverbar
                FeverModel.AddCombo(delta);

                #region Coin

                // Only a positive budget is checked, so the last combo can push it below zero.
                // StartGame resets it to 1000.
                if (CurrentLeftCoinToGen > 0)
                {
                    GameController.Instance.MyGameViewer.OnGenerateCoin(pos, delta, false);

                    CurrentLeftCoinToGen -= delta;
                }
                #endregion
                
                Logger.LogFormat("combo, count={0}", count);
                if(!_isLastHit)
                    EmotionController.Instance.Play(EmotionController.EmotionType.Good,3,true);
            }

            ItemGenerator.Instance.LastDestroyItemPos = Vector3.zero;
        }
    }
}
