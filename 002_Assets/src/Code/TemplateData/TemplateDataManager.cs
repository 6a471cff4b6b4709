/*
 * Creates one manager per template table and publishes each one through a static property, so the
 * rest of the game reads a table as TemplateDataManager.X once Load has run. Until then every
 * property is null. Load builds each manager anew and replaces the old one, so references kept
 * from an earlier load keep the old data. Tables are read in a fixed order, and a parse failure
 * stops Load at that point. Earlier properties then hold new managers, while later ones keep their
 * previous values.
 */
using Assets.Code.TemplateData;
using Code.TemplateData.DataManager;
using HotpotHeroServer.GameLogic.Settings.DropBag;

namespace Code.TemplateData
{
    /// <summary>
    /// 所有模板表, 表格在 Resources/Templates/ 下
    /// </summary>
    public static class TemplateDataManager
    {
        /// <summary>
        /// The setters are private, so Load is the only place where these references change.
        /// </summary>
        public static ItemTemplateManager ItemTemplateManager { get; private set; }
        public static GunDataManager GunDataManager { get; private set; }
        public static BulletDataManager BulletDataManager { get; private set; }
        public static GrenadeDataManager GrenadeDataManager { get; private set; }
        public static LevelTemplateDataManager LevelTemplateDataManager { get; private set; }
        public static WaveDataManager WaveDataManager { get; private set; }
        public static TimeModeWaveTemplateDataManager TimeModeWaveTemplateDataManager { get; private set; }
        public static SkeetModeWaveTemplateDataManager SkeetModeWaveTemplateDataManager { get; private set; }
        public static DropManager DropManager { get; private set; }
        public static HitItemTemplateDataManager HitItemTemplateDataManager { get; private set; }
        public static AttributeLevelDataManager AttributeLevelDataManager { get; private set; }
        public static LoginGiftTemplateManager LoginGiftTemplateManager { get; private set; }
        public static MyAchievementTemplateManager MyAchievementTemplateManager { get; private set; }
        public static TaskInfoTemplateManager TaskInfoTemplateManager { get; private set; }
        public static PlayerSkillDataManager PlayerSkillDataManager { get; private set; }
        public static SkillPackGetLevelDataManager SkillPackGetLevelDataManager { get; private set; }
        public static ProductTemplateDataManager ProductTemplateDataManager { get; private set; }
        public static ShopDataManager ShopDataManager { get; private set; }

        /// <summary>
        /// 读取所有表, 再次调用时重新读取
        /// </summary>
        public static void Load()
        {
            ItemTemplateManager = new ItemTemplateManager();
            ItemTemplateManager.Load("ItemInfo");

            GunDataManager = new GunDataManager();
            GunDataManager.Load("Gun");

            // GunStatistics reads BulletDataManager, so it must be built only after this line has
            // run.
            BulletDataManager = new BulletDataManager();
            BulletDataManager.Load("Bullet");

            GrenadeDataManager = new GrenadeDataManager();
            GrenadeDataManager.Load("Grenade");

            LevelTemplateDataManager = new LevelTemplateDataManager();
            LevelTemplateDataManager.Load("Level");

            WaveDataManager = new WaveDataManager();
            WaveDataManager.Load("Wave");

            TimeModeWaveTemplateDataManager = new TimeModeWaveTemplateDataManager();
            TimeModeWaveTemplateDataManager.Load("TimeModeWave");

            SkeetModeWaveTemplateDataManager = new SkeetModeWaveTemplateDataManager();
            SkeetModeWaveTemplateDataManager.Load("SkeetModeWave");

            // DropManager loads differently: its table goes into the DropBoxSet member rather than
            // through a Load on the manager itself.
            DropManager = new DropManager();
            DropManager.DropBoxSet.Load("DropBox");

            HitItemTemplateDataManager = new HitItemTemplateDataManager();
            HitItemTemplateDataManager.Load("HitItem");

            AttributeLevelDataManager = new AttributeLevelDataManager();
            AttributeLevelDataManager.Load("AttributeLevel");

            LoginGiftTemplateManager = new LoginGiftTemplateManager();
            LoginGiftTemplateManager.Load("LoginGift");

            MyAchievementTemplateManager = new MyAchievementTemplateManager();
            MyAchievementTemplateManager.Load("Achievement");

            TaskInfoTemplateManager = new TaskInfoTemplateManager();
            TaskInfoTemplateManager.Load("TaskInfo");

            PlayerSkillDataManager = new PlayerSkillDataManager();
            PlayerSkillDataManager.Load("PlayerSkill");

            // Loading does not call CheckUnlockConditions, so IsUnlock stays false on every level
            // until that method is called separately.
            SkillPackGetLevelDataManager = new SkillPackGetLevelDataManager();
            SkillPackGetLevelDataManager.Load("SkillPackGetLevel");

            ProductTemplateDataManager = new ProductTemplateDataManager();
            ProductTemplateDataManager.Load("Product");

            ShopDataManager = new ShopDataManager();
            ShopDataManager.Load("Shop");
        }
    }
}
