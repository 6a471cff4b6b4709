using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Code.Core;
using Assets.Code.Models;
using Assets.Code.Utils;
using Code.Settings;
using Code.TemplateData;
using HotpotHeroServer.GameLogic.Settings.DropBag;
using UnityEngine;

namespace Code.Models
{
         /// <summary>
         /// Runs one normal-mode game. It builds each level's item list, queues and times its
         /// waves, tracks destroy combos and combos-of-combos, and times the special effects. Init
         /// must run before StartGame, Reborn or FinishGame, because ResetComboInfo reads
         /// _comboScores.
         /// </summary>
         public class NormalLevelModel
    {
        protected int _newItemCollectedForThisGame;
        protected int _magicLampCountForThisGame;
        /// <summary>
        /// These are per-game caps. They are counted against _newItemCollectedForThisGame and
        /// _magicLampCountForThisGame, which only StartGame resets.
        /// </summary>
        public int MaxNewItemForEveryGame = 2;
        public int MaxMagicLampForEveryGame = 2;
        public SpecialEffect FuriouSpecialEffect = new SpecialEffect();
        public SpecialEffect DoubleScoreEffect = new SpecialEffect();
        public SpecialEffect IceEffect = new SpecialEffect();

        private float _playTime;

        protected int _currentLevel = 1;
        protected int _currentWave;
        private int _currentLeftCoinToGen;
        private FeverModel _feverModel;
        private int _extraItemNum;

        protected int _gunBoxProbabilityPercent;
        protected int _levelCountFromStart;
        protected float _timeToGenerateNextWave;
        private List<WaveGenerateInfo> _levelWaveList = new List<WaveGenerateInfo>();
        private List<int> _currentLevelItemList = new List<int>();
        protected List<int> _specialItemList = new List<int>();
        private List<DropItemBase> _tmpDropList = new List<DropItemBase>();
        protected List<DropItemBase> _itemFinalDropWeight = new List<DropItemBase>();
        /// <summary>
        /// Gun boxes still allowed. StartGame and Reborn reset this to 2.
        /// </summary>
        protected int _leftGunBoxCount = 2;
        private HashSet<WaveTemplateData> _generatingWaves = new HashSet<WaveTemplateData>();
        private ItemGenerateExtraInfo _itemExtraInfo = new ItemGenerateExtraInfo();
        protected Queue<WaveGenerateInfo> _waitWavesToGenerate = new Queue<WaveGenerateInfo>();

        public event Action OnDataChanged;
        public AudioClip[] FeverClips;

        /// <summary>
        /// OnDataChanged fires on every set, even when the value is unchanged.
        /// </summary>
        public int CurrentWave
        {
            set
            {
                _currentWave = value;
                if (OnDataChanged != null)
                {
                    OnDataChanged();
                }
            }
            get { return _currentWave; }
        }

        public bool IsInFeverState()
        {
            return FeverModel.State == FeverModel.FeverState.Fever || FuriouSpecialEffect.IsOn;
        }

        public int CurrentLeftCoinToGen
        {
            set { _currentLeftCoinToGen = value; }
            get { return _currentLeftCoinToGen; }
        }

        public float SpecialEffectLeftTime = 0;

        public virtual void Init()
        {
            _destroyComboModel.OnComboStopEvent += OnComboStop;

            _combosComboModel.OnComboCountChangeEvent += CombosComboModelOnComboCountChangeEvent;
            _combosComboModel.OnComboStopEvent += CombosComboModelOnComboStopEvent;

            FeverModel.Init();
            FeverModel.OnFeverStateChange += OnFeverStateChange;
            FeverModel.OnFeverComboCountChange += OnFeverComboChange;
            GameController.Instance.MyGameViewer.MyGameModel.PlayerModel.FeverModel = FeverModel;
            _comboScores = new List<CombosComboScore>
            {
                new CombosComboScore {AddScore = 50, ComboCount = 3, ComboStopTime = 8},
                new CombosComboScore {AddScore = 100, ComboCount = 4, ComboStopTime = 6},
                new CombosComboScore {AddScore = 150, ComboCount = 5, ComboStopTime = 5},
                new CombosComboScore {AddScore = 200, ComboCount = 5, ComboStopTime = 5},
                new CombosComboScore {AddScore = 200, ComboCount = 6, ComboStopTime = 5}
            };
        }

        protected virtual void OnComboStop(ComboModel m, int count)
        {
            if (count > 1)
            {
                // Dividing by count treats LastDestroyItemPos as a sum of positions, which gives
                // the mean combo position. It is zeroed below so the next combo starts from
                // nothing.
                var pos = ItemGenerator.Instance.LastDestroyItemPos / count;
                //给coin
                GameController.Instance.MyGameViewer.OnCombo(pos, count, count*10);
                // A combo of 3 feeds 2 into fever and spends 2 coins.
                var destCount = count - 1;
                FeverModel.AddCombo(destCount);
                if (CurrentLeftCoinToGen > 0)
                {
                    GameController.Instance.MyGameViewer.OnGenerateCoin(pos
                        , destCount, false);
                    // There is no clamp, so this can go below zero. No coins are then given until
                    // StartLevel adds the next level's CoinCount.
                    CurrentLeftCoinToGen -= destCount;
                }

                Logger.LogFormat("combo, count={0}", count);
            }
            ItemGenerator.Instance.LastDestroyItemPos = Vector3.zero;
        }
        protected virtual void CombosComboModelOnComboStopEvent(ComboModel comboModel, int i)
        {
            _currentComboScoreIndex = 0;
            _lastCombosComboCount = 0;
        }

        /// <summary>
        /// Fallback timer. If no wave is pushed for NextWaveStartTime seconds, Update forces the
        /// next wave or the next level.
        /// </summary>
        private float _countDownForNextWave = NextWaveStartTime;
        protected List<CombosComboScore> _comboScores;
        protected int _currentComboScoreIndex;
        protected int _lastCombosComboCount;
        private const float NextWaveStartTime = 10f;

        protected virtual void CombosComboModelOnComboCountChangeEvent(ComboModel comboModel, int count)
        {
            // Past the end of the table, the last entry repeats. Every further 6 combos then give
            // 200.
            var index = _currentComboScoreIndex;
            if (index >= _comboScores.Count)
            {
                index = _comboScores.Count - 1;
            }
            var score = _comboScores[index];

            //有多余的combo
            var extra = count - _lastCombosComboCount;
            // Only the combos gained since the last award count. With the table above, awards come
            // at counts 3, 7, 12, 17 and 23. At most one award is given per event.
            if (extra >= score.ComboCount)
            {
                Logger.LogFormat("combo's combo! index={0}, score={1}", _currentComboScoreIndex
                    , score.AddScore);
                _lastCombosComboCount += score.ComboCount;
                _currentComboScoreIndex++;

                GameController.Instance.MyGameViewer.OnCombosCombo(ItemGenerator.Instance.LastDestroyItemPos, _currentComboScoreIndex, score.AddScore); //给结算，屏幕上显示， +n分
                // Later tiers shorten the window before the combos combo stops.
                _combosComboModel.ComboStopTime = score.ComboStopTime;
            }

            InvokeCombosComboCountChangeEvent(count);
        }

        public event Action<int> OnCombosComboCountChangeEvent;
        public event Action OnLevelFinishEvent;
        private LevelTemplateData _currentLevelData;

        protected void InvokeCombosComboCountChangeEvent(int count)
        {
            if (OnCombosComboCountChangeEvent != null)
            {
                OnCombosComboCountChangeEvent(count);
            }
        }

        protected ComboModel _destroyComboModel = new DestroyComboModel();
        protected ComboModel _combosComboModel = new ComboModel();

        protected virtual FeverModel CreateFeverModel()
        {
            return new FeverModel();
        }

        protected void SpecialEffectUpdate()
        {
            if (SpecialEffectLeftTime > 0)
            {
                SpecialEffectLeftTime -= Time.deltaTime;
                if (SpecialEffectLeftTime <= 0)
                {
                    ClearAllEffect();
                }
            }
        }

        public virtual void Update()
        {
            if (GameController.Instance.State == GameState.Running)
            {
                _playTime += Time.deltaTime;
                if (_waitWavesToGenerate.Count > 0)
                {
                    // The wave timers use unscaled time, so Time.timeScale does not slow them.
                    // _playTime above does follow the scale.
                    _timeToGenerateNextWave -= Time.unscaledDeltaTime;
                    if (_timeToGenerateNextWave <= 0)
                    {
                        GenerateNextWave();
                    }
                }

                _countDownForNextWave -= Time.unscaledDeltaTime;
                if (_countDownForNextWave <= 0)
                {
                    DirectlyGoNextWave();
                    _countDownForNextWave = NextWaveStartTime;
                }
            }

            // Combos, fever and effect timers keep ticking even when the game is not Running.
            _destroyComboModel.Update();
            _combosComboModel.Update();
            FeverModel.Update();
            SpecialEffectUpdate();
        }

        public virtual void OnDestroy()
        {
        }

        /// <summary>
        /// StartLevel runs before FeverModel.Restart and ResetComboInfo. The first wave's fever
        /// extras and speed-up therefore use the fever state from before the restart.
        /// </summary>
        public virtual void StartGame()
        {
            ItemGenerator.Instance.LastDestroyItemPos = Vector3.zero;
            ItemGenerator.Instance.ClearUp();
            _playTime = 0;
            _currentLevel = 1;
            _newItemCollectedForThisGame = 0;
            _magicLampCountForThisGame = 0;
            _currentLeftCoinToGen = 0;
            _extraItemNum = 0;
            _waitWavesToGenerate.Clear();
            _leftGunBoxCount = 2;
            _gunBoxProbabilityPercent = 0;
            _levelCountFromStart = 0;
            _itemExtraInfo.ExtraHp = 0;
            StartLevel();
            FeverModel.Restart();
            ResetComboInfo();
            ClearAllEffect();
        }

        protected void ResetComboInfo()
        {
            _destroyComboModel.ComboStopTime = 0.4f;
            _destroyComboModel.Reset();
            _currentComboScoreIndex = 0;
            _lastCombosComboCount = 0;
            _combosComboModel.ComboStopTime = _comboScores[0].ComboStopTime;
            _combosComboModel.Reset();
        }

        /// <summary>
        /// Keeps _currentLevel, the per-game caps and _gunBoxProbabilityPercent. It restarts only
        /// the newbie gun box schedule and the current level.
        /// </summary>
        public virtual void Reborn()
        {
            ItemGenerator.Instance.ClearUp();
            ItemGenerator.Instance.enabled = true;
            _waitWavesToGenerate.Clear();
            _levelCountFromStart = 0;
            _leftGunBoxCount = 2;
            ResetComboInfo();
            ClearAllEffect();
            StartLevel();
        }

        public virtual void FinishGame()
        {
            _waitWavesToGenerate.Clear();
            FeverModel.StopCombo();
            ResetComboInfo();
            ClearAllEffect();
        }

        /// <summary>
        /// Builds the item list and the wave list for _currentLevel, then queues wave 1. Each early
        /// return leaves no wave queued.
        /// </summary>
        public virtual void StartLevel()
        {
            _levelCountFromStart++;
            _currentLevelData = TemplateDataManager.LevelTemplateDataManager.Get(_currentLevel);
            
            var realLevel = _currentLevel;
            var levelConfig = GameConfig.Instance.LevelConfig;
            // Levels past the configured ones reuse a random top level. Each such level adds 1 to
            // _extraItemNum, so later waves get bigger random bonuses.
            if (_currentLevelData == null)
            {
                realLevel = levelConfig.TopLevelRandomRange.RandomOne();
                _currentLevelData = TemplateDataManager.LevelTemplateDataManager.Get(realLevel);
                if (_currentLevelData == null)
                {
                    Logger.LogErrorFormat("no level found, please check the LevelConfig, reallevel={0}, reallevel={1}", realLevel, _currentLevel);
                    return;

                }
                _extraItemNum++;
                Logger.LogFormat("real level is={0}, current level={1}", realLevel, _currentLevel);

            }

            // Coins carry over, so leftover coins from earlier levels add up. This happens before
            // the wave check, so coins are added even if that check returns.
            CurrentLeftCoinToGen += _currentLevelData.CoinCount;
            var waveData = TemplateDataManager.WaveDataManager.Get(realLevel);
            if (waveData == null)
            {
                Logger.LogFormat("no level found={0}", realLevel);
                return;
            }

            _currentLevelItemList.Clear();
            // Owned items are looked up by _currentLevel, while the waves use realLevel.
            var ownedItemListForLevel = GameSettings.Instance.PlayerSaveData.ItemCollectionData.GetOwnedItemListForLevel(_currentLevel, HitItemTemplate.HitItemType.Normal);
            if (ownedItemListForLevel.Count == 0)
            {
                Logger.LogErrorFormat("no normal item get for this level, please check config, level={0}", _currentLevel);
                return;
            }
            
            //获取dropbox
            var dropList = TemplateDataManager.DropManager.DropBoxSet.GetDropItemList(_currentLevelData.ItemDropBox, DropItemBase.DropType.Weight);
            if (dropList == null)
            {
                Logger.LogErrorFormat("no drop box found, level={0}, dropbox={1}", _currentLevel, _currentLevelData.ItemDropBox);
                return;
            }

            //随机得到本关使用的掉落物品(限制物品的种类)
            var hash = new HashSet<int>(ownedItemListForLevel);
            _itemFinalDropWeight = new List<DropItemBase>();
            foreach (var itemBase in dropList)
            {
                if (hash.Contains(itemBase.GetDropItemId()))
                {
                    _itemFinalDropWeight.Add(itemBase);
                }
            }
            if (_itemFinalDropWeight.Count > GameConfig.Instance.MaxItemGenreForLevel)
            {
                _itemFinalDropWeight.Shuffle();
                _itemFinalDropWeight.RemoveRange(GameConfig.Instance.MaxItemGenreForLevel, _itemFinalDropWeight.Count-GameConfig.Instance.MaxItemGenreForLevel);
            }
            // After the per-game cap for item 140 is reached, one entry of it is removed from the
            // weights for this level.
            if (_magicLampCountForThisGame >= MaxMagicLampForEveryGame)
            {
                RemoveItem(140, _itemFinalDropWeight);
            }

            //首先按照正常计算，生成物品
            _levelWaveList.Clear();
            var finalCount = 0;
            foreach (var wave in waveData)
            {
                // Integer Random.Range excludes its upper bound. Example: ItemCount 10,
                // ItemRandomCount 3 and _extraItemNum 2 give 10 plus 0–2 plus 0–1.
                var itemCount = wave.ItemCount + UnityEngine.Random.Range(0, wave.ItemRandomCount) + UnityEngine.Random.Range(0, _extraItemNum);
                finalCount += itemCount;
                _levelWaveList.Add(new WaveGenerateInfo
                {
                    TotalCount = itemCount,
                    Data = wave
                });
            }

            //根据属性，生成奖励
            var attr = GameController.Instance.ViewWrapper.MyGameModel.PlayerModel.PlayerSkillManager.SkillAttribute;
            _specialItemList.Clear();
            _tmpDropList.Clear();
            //炸弹
            if (_currentLevelData.BombProbPercent > 0 && _currentLevelData.BombDropBag != 0 &&
                MyUtils.IsHappenPercent((int) (_currentLevelData.BombProbPercent*
                                               MyUtils.GetDecreasePercent(
                                                   (int) attr[PlayerAttribute.DecreaseBombProbabilityPercent]))))
            {
                TemplateDataManager.DropManager.RandomDropWeight
                    (_currentLevelData.BombDropBag,
                        UnityEngine.Random.Range(_currentLevelData.MinBombNum, _currentLevelData.MaxBombNum),
                        ref _tmpDropList);
            }

            //补给
            if (_currentLevelData.SupplyDrogBag > 0 && _currentLevelData.SupplyDrogBag != 0 &&
                MyUtils.IsHappenPercent((int) (_currentLevelData.SupplyProbPercent*
                                               MyUtils.GetIncreasePercent(
                                                   (int) attr[PlayerAttribute.SupplyPackageProbabilityPercent]))))
            {
                TemplateDataManager.DropManager.RandomDropWeight
                    (_currentLevelData.SupplyDrogBag,
                        UnityEngine.Random.Range(_currentLevelData.MinSupplyNum, _currentLevelData.MaxSupplyNum),
                        ref _tmpDropList);
            }

            foreach (var dropItemBase in _tmpDropList)
            {
                _specialItemList.Add(dropItemBase.GetDropItemId());
            }
            
            // Newbies are guaranteed gun boxes. The first comes at the 3rd level since start while
            // 2 remain, the second at the 8th level while 1 remains.
            var needGenNewbieBox = GameSettings.Instance.PlayerSaveData.MyRecordData.IsNewBie() &&
                                   ((_levelCountFromStart >= 3 && _leftGunBoxCount >= 2)
                                    || (_levelCountFromStart >= 8 && _leftGunBoxCount >= 1));

            //枪包
            if (needGenNewbieBox || (_leftGunBoxCount > 0 && MyUtils.IsHappenPercent((int) (_gunBoxProbabilityPercent*
                                                                                            MyUtils.GetIncreasePercent(
                                                                                                (int) attr[
                                                                                                    PlayerAttribute
                                                                                                        .SupplyPackageProbabilityPercent])))))
            {
                Logger.LogFormat("drop gun box");
                _specialItemList.Add(GameConfig.Instance.TimeModeConfig.GunPackId);
                _gunBoxProbabilityPercent = 0;
                _leftGunBoxCount--;
            }
            else
            {
                // The chance rises by 5 per level without a box, up to the configured max, and
                // drops back to 0 when a box is given. Example: 0, 5, 10 and so on.
                _gunBoxProbabilityPercent = Mathf.Clamp(_gunBoxProbabilityPercent+5, 0,
                    GameConfig.Instance.TimeModeConfig.MaxGunPackDropProbabilityPercent);
            }

            var hasNewItem = false; 
            //新物品
            if (_newItemCollectedForThisGame < MaxNewItemForEveryGame && _currentLevelData.NewItemProbPercent > 0 &&
                MyUtils.IsHappenPercent(_currentLevelData.NewItemProbPercent))
            {
                var ownNewItemListForLevel = GameSettings.Instance.PlayerSaveData.ItemCollectionData.GetNewItemListForLevel(_currentLevel, BackgroundSceneController.Current.SceneId);
                if (ownNewItemListForLevel.Count > 0)
                {
                    _specialItemList.Add(ownNewItemListForLevel.RandomOne());
                    hasNewItem = true;
                }
            }

            //生成掉落物品
            var normalItemCount = finalCount - _specialItemList.Count;
            
            for (var i = 0; i < normalItemCount; i++)
            {
                var itemId = _itemFinalDropWeight.WeightRandomOne().GetDropItemId();
                // Each draw of 140 counts toward the per-game cap and removes one weight entry.
                // This can stop further draws of it within this level.
                if (itemId == 140)
                {
                    _magicLampCountForThisGame++;
                    RemoveItem(140, _itemFinalDropWeight);
                }
                _currentLevelItemList.Add(itemId);
            }
            _currentLevelItemList.AddRange(_specialItemList);
            // The shuffle spreads the special items through the normal ones.
            _currentLevelItemList.Shuffle();
            Logger.LogInfoFormat("generate itemlist for level:{0}, total count={1}, special item={2}, hasnew={3}", _currentLevel, finalCount, _tmpDropList.Count, hasNewItem);

            //增加extra hp
            if (_currentLevel > levelConfig.StartExtraHpLevel)
            {
                // Example: StartExtraHpLevel 5, ExtraHpForEachLevel 10 and MaxExtraHp 50 give 30
                // at level 8, and 70 capped to 50 at level 12.
                var extraHp = (_currentLevel - levelConfig.StartExtraHpLevel)*levelConfig.ExtraHpForEachLevel;
                _itemExtraInfo.ExtraHp = Mathf.Min(extraHp, levelConfig.MaxExtraHp);
            }
            CurrentWave = 1;
            _generatingNum = 0;
            // Wave ids count from 1, so GetNextWave(0) is the first wave. The push sets the timer
            // from the wave interval, and the next line overrides it, so the first wave always
            // starts after 2 seconds.
            PushNextGenerateWave(GetNextWave(0), _levelWaveList[0].Data.GenerateIntervalMs / 1000f);
            _timeToGenerateNextWave = 2;

            Logger.LogFormat("start level={0}", _currentLevel);
        }

        /// <summary>
        /// Removes only the last matching entry.
        /// </summary>
        protected void RemoveItem(int itemId, List<DropItemBase> list)
        {
            for (var i = list.Count-1; i >= 0; i--)
            {
                if (list[i].GetDropItemId() == itemId)
                {
                    list.RemoveAt(i);
                    break;
                }
            }
        }

        public float TimeToGenerateNextWave
        {
            set
            {
                Logger.LogFormat("set generate wave time={0}", value);
                _timeToGenerateNextWave = value;
            }
            get { return _timeToGenerateNextWave; }
        }

        public int CurrentLevel
        {
            get { return _currentLevel; }
        }

        public FeverModel FeverModel
        {
            // Created lazily through the virtual factory, so subclasses can supply their own
            // model. It is also usable before Init.
            get { return _feverModel ?? (_feverModel = CreateFeverModel()); }
        }

        private bool _generateFinish;
        private int _generatingNum;
        protected int _leftItemCount;

        public virtual void OnItemNumChange(int num)
        {
            Logger.LogFormat("item num changed, item num ={0}, generatenum={1}", num, _generatingWaves.Count);
            _leftItemCount = num;
            CheckGenerateFinish();
        }

        /// <summary>
        /// Runs when the field is empty and no wave is still generating. KillFinish waves start
        /// here, Directly waves start in OnWaveGenerateFinish, and other timings wait for the
        /// fallback countdown. The no-miss check runs each time the field clears.
        /// </summary>
        private void CheckGenerateFinish()
        {
            if (_leftItemCount == 0 && _generatingWaves.Count == 0)
            {
                Logger.LogFormat("current wave item cleared, id={0}", CurrentWave);
                var nextWave = GetNextWave(_currentWave);
                if (nextWave != null)
                {
                    if (nextWave.Data.StartTiming == WaveTemplateData.Timing.KillFinish)
                    {
                        PushNextGenerateWave(nextWave, nextWave.Data.WaitTimeMs/1000f);
                        Logger.LogFormat("will start next wave, id={0}, wait time={1}s", nextWave, _timeToGenerateNextWave);
                    }
                }
                else if (_generatingWaves.Count == 0)
                {
                    GoNextLevel();
                }

                CheckBulletMiss();
                
            }
        }

        private bool _missed;
        private bool _itemMissed;
        private int _bulletUsedCount;

        /// <summary>
        /// The bonus needs at least one bullet fired, every bullet to have hit, and no item to have
        /// reached the ground since the last wave started.
        /// </summary>
        private void CheckBulletMiss()
        {
            if (_missed || _itemMissed || _bulletUsedCount == 0)
            {
                return;
            }
            
            GlobalNofitier.Instance.Send(GlobalEvent.DailyClassicNoMissEvent,
                new GlobalEventArgs {Arg0 = (int)GameController.Instance.LevelType, });
            GameController.Instance.MyGameViewer.OnBonus(new Vector3(Screen.width/2f, Screen.height/2f),
                1,
                50,
                string.Format(SmartLocalization.LanguageManager.Instance.GetTextValue("Game_nomiss"), 50),
                false);
        }

        public virtual void GoNextLevel()
        {
            _currentLevel++;
            Logger.LogFormat("go next level={0}", _currentLevel);
            StartLevel();
        }

        public virtual void OnWaveGenerateFinish(WaveTemplateData wave)
        {
            Logger.LogFormat("levelcontroller, wave generate finish, id={0}", wave.WaveId);
            _generateFinish = true;
            _generatingWaves.Remove(wave);

            var nextWave = GetNextWave(wave.WaveId);
            if (nextWave != null)
            {
                if (nextWave.Data.StartTiming == WaveTemplateData.Timing.Directly)
                {
                    PushNextGenerateWave(nextWave, nextWave.Data.WaitTimeMs/1000f);
                    Logger.LogFormat("will start next wave, id={0}, wait time={1}s", CurrentWave, _timeToGenerateNextWave);
                }
            }

            CheckGenerateFinish();
        }

        public void ResetNextWaveTime()
        {
            _countDownForNextWave = NextWaveStartTime;
        }

        private void DirectlyGoNextWave()
        {
            var nextWave = GetNextWave(_currentWave);
            if (nextWave != null)
            {
                PushNextGenerateWave(nextWave, nextWave.Data.WaitTimeMs / 1000f);
                Logger.LogFormat("will start next wave, id={0}, wait time={1}s", nextWave, _timeToGenerateNextWave);
            }
            else
            {
                GoNextLevel();
            }
        }

        /// <summary>
        /// This relies on WaveIds running 1..n in list order, since CurrentWave, which holds a
        /// WaveId, is used as the list index. It returns null after the last wave.
        /// </summary>
        private WaveGenerateInfo GetNextWave(int currentWaveId)
        {
            var nextId = currentWaveId + 1;
            if (nextId - 1 >= _levelWaveList.Count)
            {
                return null;
            }
            return _levelWaveList[nextId - 1];
        }

        /// <summary>
        /// Only one wave waits at a time. Pushing replaces any wave already pending.
        /// </summary>
        private void PushNextGenerateWave(WaveGenerateInfo wave, float time)
        {
            _waitWavesToGenerate.Clear();
            //到这里根据fever的设置来修改掉落数量等
            var percent = UnityEngine.Random.Range(
                0, FeverModel.GetLevelExtraItemNumPercent());
            // Fever extras are added to the wave. Example: TotalCount 20 and a 30 percent roll
            // give 6 extra. TotalCount is changed in place, so pushing the same wave twice adds
            // extras twice.
            var extraItemNum = (int)(wave.TotalCount * percent / 100f);
            wave.TotalCount += (extraItemNum);
            Logger.LogFormat("wave{2}:{3} total :{0}, extra={1}", wave.TotalCount, extraItemNum, wave.Data.LevelId
                , wave.Data.WaveId);

            //把额外物品加到列表
            for (var i = 0; i < extraItemNum; i++)
            {
                // Extra items are appended unshuffled to the shared level list.
                var itemId = _itemFinalDropWeight.WeightRandomOne().GetDropItemId();
                if (itemId == 140)
                {
                    _magicLampCountForThisGame++;
                    RemoveItem(140, _itemFinalDropWeight);
                }
                _currentLevelItemList.Add(itemId);
                
            }
            _waitWavesToGenerate.Enqueue(wave);
            // Fever speed-up shortens the wait. Example: 3 s with a 50 percent speed-up gives 2 s.
            _timeToGenerateNextWave = (time) / (100+FeverModel.GetLevelSpeedUpPercent()) * 100f;
            ResetNextWaveTime();
        }

        private void GenerateNextWave()
        {
            if (_waitWavesToGenerate.Count == 0)
            {
                return;
            }
            var wave = _waitWavesToGenerate.Dequeue();
            if (wave == null)
            {
                return;
            }
            CurrentWave = wave.Data.WaveId;
            _generateFinish = false;
            _generatingWaves.Add(wave.Data);
            ItemGenerator.Instance.GenerateWave(wave, _currentLevelItemList, _itemExtraInfo);
            // Each new wave starts a fresh no-miss check.
            ResetMissCheck();
        }

        public void OnItemCollected(int id, int count, bool isNew)
        {
            if (isNew)
            {
                _newItemCollectedForThisGame++;
                Logger.LogInfoFormat("new item got, id={0}", id);
            }
        }

        private void OnFeverStateChange(FeverModel o, FeverModel.FeverState destination, FeverModel.FeverTrigger trigger)
        {
            Logger.LogFormat("fever state change, state={0}", destination);
            // Attributes are recalculated on every fever state change.
            GameController.Instance.MyGameViewer.MyGameModel.PlayerModel.RecalculateAttribute();
            
            _args.EventId = GlobalEvent.GameStateFuriousEvent;
            _args.Arg0 = destination == FeverModel.FeverState.Fever ? 1 : 0;
            if (GameController.Instance.ViewWrapper.CurrentGun)
            {
                GameController.Instance.ViewWrapper.CurrentGun.CheckEvent(GlobalEvent.GameStateFuriousEvent, _args);
            }

            if (destination == FeverModel.FeverState.Fever)
            {
                //准备fever状态
                SoundManager.Instance.PlayFeverSfx(FeverClips);
                SoundManager.Instance.FadeFeverSfx(1, 0.5f);
                SoundManager.Instance.AudioFever.TransitionTo(0.1f);
            }
            else
            {
                if (trigger == FeverModel.FeverTrigger.TimeUp)
                {
                    SoundManager.Instance.FadeFeverSfx(0, 1);
                }
                else
                {
                    SoundManager.Instance.FadeFeverSfx(0, 0.3f);
                }
                SoundManager.Instance.AudioNormal.TransitionTo(0.1f);
            }
        }

        private void OnFeverComboChange(FeverModel o, int count)
        {
            Logger.LogFormat("fever combo change, count={0}, state={1}", count, o.State);
        }

        public virtual void OnDestroyCountEvent(GlobalEvent e, GlobalEventArgs args)
        {
            // Arg1 == 2 breaks every combo. Any other value counts as one destroy.
            if (args.Arg1 == 2)
            {
                FeverModel.StopCombo();
                _destroyComboModel.StopCombo();
                _combosComboModel.StopCombo();
            }
            else
            {
                _destroyComboModel.AddCombo(1);                
            }
            
        }

        public virtual void OnDropGroundCountEvent(GlobalEvent e, GlobalEventArgs args)
        {
            FeverModel.StopCombo();
            _destroyComboModel.StopCombo();
            _combosComboModel.StopCombo();
            // An item reaching the ground breaks every combo and rules out the no-miss bonus for
            // this wave.
            _itemMissed = true;
        }

        public virtual void OnBomb()
        {
            ClearAllEffect();
            // Delays a pending wave by 3 seconds.
            TimeToGenerateNextWave += 3;
        }

        private GlobalEventArgs _args = new GlobalEventArgs();

        /// <summary>
        /// All effects share SpecialEffectLeftTime. Turning any effect on replaces the remaining
        /// time, and when it runs out every effect is cleared together.
        /// </summary>
        public void SetFurious(bool isOn, float duration = 0)
        {
            _args.EventId = GlobalEvent.GameStateFuriousEvent;
            _args.Arg0 = isOn ? 1 : 0;
            if (GameController.Instance.ViewWrapper.CurrentGun)
            {
                GameController.Instance.ViewWrapper.CurrentGun.CheckEvent(GlobalEvent.GameStateFuriousEvent, _args);
            }
            FuriouSpecialEffect.IsOn = isOn;
            if (isOn)
            {
                SpecialEffectLeftTime = duration;
            }
        }

        public void SetDoubleScore(bool isOn, float duration = 0)
        {
            DoubleScoreEffect.IsOn = isOn;
            if (isOn)
            {
                SpecialEffectLeftTime = duration;
            }
        }

        public void SetIce(bool isOn, float duration = 0)
        {
            IceEffect.IsOn = isOn;
            if (isOn)
            {
                SpecialEffectLeftTime = duration;
            }
        }

        /// <summary>
        /// Leaves SpecialEffectLeftTime untouched. Any remaining time still counts down and clears
        /// the effects again when it expires.
        /// </summary>
        public void ClearAllEffect()
        {
            SetFurious(false, 0);
            SetDoubleScore(false, 0);
            SetIce(false, 0);
        }

        public void OnBulletDestroy(Gun.Bullet.Bullet bullet)
        {
            _bulletUsedCount++;
            // One bullet with no hits marks the whole wave as missed.
            if (bullet.HitCount == 0)
            {
                _missed = true;
            }
        }

        private void ResetMissCheck()
        {
            _missed = false;
            _itemMissed = false;
            _bulletUsedCount = 0;
        }

        public void InvokeLevelFinish()
        {
            if (OnLevelFinishEvent != null)
            {
                OnLevelFinishEvent();
            }
        }
    }
}
