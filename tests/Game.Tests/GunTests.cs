using System.Linq;
using Assets.Code.Core;
using Assets.Code.Gun;
using Assets.Code.Models;
using Code.Gun.Bullet;
using Code.Settings;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>Guns, grenades and special skills, equipped in the player's save and played in mode 1.</summary>
    public class GunTests
    {
        private const string Ammo = "UIRoot/BattleCanvas/StartPanel/AmmoPanel/LeftText";

        private static PlayerModel Player
        {
            get { return GameController.Instance.ViewWrapper.MyGameModel.PlayerModel; }
        }

        private static GunController Gun
        {
            get { return GameController.Instance.ViewWrapper.CurrentGun; }
        }

        private static int Reserve
        {
            get { return Player.CurrentAttribute[PlayerAttribute.AmmunitionCount]; }
        }

        private static void PlayWith(int gunId, int grenadeId = 0)
        {
            // The game is started once to create a save, the save is edited, and then the game is
            // started again on the same persistent folder so that it loads with these items
            // equipped.
            var persistent = Host.StartGame();
            var equipment = GameSettings.Instance.PlayerSaveData.EquipmentData;
            // Each item is unlocked before it is put in its slot, for the gun here and for the
            // grenade below.
            GameSettings.Instance.PlayerSaveData.ProductData.UnlockItem(gunId);
            equipment.Weapon1.ItemId = gunId;
            if (grenadeId != 0)
            {
                GameSettings.Instance.PlayerSaveData.ProductData.UnlockItem(grenadeId);
                equipment.WeaponGrenade.ItemId = grenadeId;
            }
            GameSettings.Save();
            Host.StartGame(persistent);
            // The mode button is started by shooting it with the equipped gun, so the touch is
            // held for that gun's draw time.
            Touch(Host.Find("Mode1"), DrawFrames(gunId));
            // Until the state is Running and the gun is Ready, a touch may not fire, so the tests
            // begin only after both hold.
            Host.FramesUntil(() => GameController.Instance.State == GameState.Running && Gun.State == GunController.GunState.Ready, "mode 1 did not start");
        }

        /// <summary>The bow is drawn before it lets go; the other guns fire on the touch.</summary>
        private static int DrawFrames(int gunId)
        {
            // 20 frames at the 30-frame step is two thirds of a simulated second of drawing.
            return gunId == 1005 ? 20 : 1;
        }

        /// <summary>A finger on the target for some frames, following it as it flies, then lifted.</summary>
        private static void Touch(GameObject target, int holdFrames)
        {
            for (var i = 0; i < holdFrames; i++)
            {
                // The screen point is worked out again on every frame because the target moves
                // while the finger follows it.
                var screen = Camera.main.WorldToScreenPoint(target.transform.position);
                Input.HostTouch(screen.x, screen.y);
                Host.Frames(1);
            }
            Input.HostRelease();
            Host.Frames(1);
        }

        private static void Fire()
        {
            // Screen y counts up from the bottom, so the touch lands in the middle of the screen,
            // 60% of the way up. It is held for one frame.
            Input.HostTouch(Screen.width / 2f, Screen.height * 0.6f);
            Host.Frames(1);
            Input.HostRelease();
            Host.Frames(1);
        }

        private static void FireWhenReady()
        {
            // Waiting for Ready keeps a touch from landing while the gun is still busy with its
            // last shot or a reload.
            Host.FramesUntil(() => Gun.State == GunController.GunState.Ready, "the gun did not get ready");
            Fire();
        }

        [Fact]
        public void ShotsSpendTheClipAndReloadingByButtonOrShakeRefillsItFromTheReserve()
        {
            PlayWith(1001);
            var reserve = Reserve;
            // The clip count is shown large, and the reserve is shown under it. Gun 1001 starts
            // with a full clip of 12.
            Assert.Equal("<size=36>12</size>\n/" + reserve, Host.Text(Ammo));
            for (var i = 0; i < 3; i++) FireWhenReady();
            Assert.Equal(9, Gun.GetClipCount());
            Assert.Equal("<size=36>9</size>\n/" + reserve, Host.Text(Ammo));
            // The bar shows the clip as a fraction of a full one: 9 / 12 = 0.75.
            Assert.Equal(0.75f, Host.Find(Ammo.Replace("LeftText", "AmmoBar/Fg")).GetComponent<UnityEngine.UI.Image>().fillAmount);
            Assert.NotNull(Host.Find("BulletShell/BulletShell(Clone)"));

            Host.Click("UIRoot/BattleCanvas/StartPanel/ReloadButton");
            // While the reload is under way the clip reads 0, and the reserve is not reduced until
            // the reload is done.
            Assert.Equal("<size=36>0</size>\n/" + reserve, Host.Text(Ammo));
            Host.FramesUntil(() => Gun.GetClipCount() == 12, "the reload button did not reload");
            // The reload takes from the reserve only the 3 rounds that were fired.
            Assert.Equal(reserve - 3, Reserve);

            FireWhenReady();
            // The shot above leaves 11 in the clip, and shaking only reloads once the gun is Ready
            // again.
            Host.FramesUntil(() => Gun.State == GunController.GunState.Ready, "the gun did not get ready");
            // This is one sharp sideways spike over a gravity-only reading, followed by a return
            // to rest: a shake.
            Input.HostAcceleration(new Vector3(3f, -1f, 0f));
            Host.Frames(2);
            Input.HostAcceleration(new Vector3(0f, -1f, 0f));
            Host.FramesUntil(() => Gun.GetClipCount() == 12, "shaking did not reload");
            // Three rounds went on the first reload and one on this one, so 4 in all.
            Assert.Equal(reserve - 4, Reserve);
            // The label takes one more frame to catch up with the new clip count.
            Host.Frames(1);
            Assert.Equal("<size=36>12</size>\n/" + (reserve - 4), Host.Text(Ammo));
        }

        [Fact]
        public void AnEmptyClipWithNoReserveDryFires()
        {
            PlayWith(1001);
            Player.UpdateAttributeBy(PlayerAttribute.AmmunitionCount, 0);
            Host.FramesUntil(() =>
            {
                if (Gun.State == GunController.GunState.Ready) Fire();
                return Gun.GetClipCount() == 0;
            }, "the clip did not empty");
            // One simulated second (30 frames) passes before the count, so the comparison starts
            // from a settled set of bullets.
            Host.Frames(30);
            var bullets = Object.FindObjectsOfType<BaseBulletController>().Length;
            Fire();
            Assert.Equal(0, Gun.GetClipCount());
            Assert.Equal(GunController.GunState.Ready, Gun.State);
            Assert.Equal(bullets, Object.FindObjectsOfType<BaseBulletController>().Length);
        }

        /// <summary>Shoots the items of the kind (normal ones by default) that fly until the condition holds; the bow is drawn before it lets go.</summary>
        private static void ShootItemsUntil(System.Func<bool> condition, string what, System.Func<Code.TemplateData.HitItemTemplate, bool> kind = null,
            bool fireWhenNoItem = false)
        {
            // When no kind is given, only Normal items are aimed at.
            kind = kind ?? (t => t.Type == Code.TemplateData.HitItemTemplate.HitItemType.Normal);
            // Each item is touched at most once, so an item that was missed is not chased again.
            var shot = new System.Collections.Generic.HashSet<HittedController>();
            Host.FramesUntil(() =>
            {
                // If the skill choice pops up it blocks play, so it is closed as soon as it shows.
                if (Host.Find("UIRoot/SkillSelectUI/BackgroundPanel/OkButton") != null) Host.Click("UIRoot/SkillSelectUI/BackgroundPanel/OkButton", 120);
                // An item qualifies if it has a template, is not destroyed, is above world y 2 and
                // is below the top of the screen. In other words it has been launched and can be
                // seen.
                var item = Object.FindObjectsOfType<HittedController>().FirstOrDefault(h => h.TemplateData != null && kind(h.TemplateData) && !h.IsDestroy && !shot.Contains(h)
                    && h.transform.position.y > 2f && Camera.main.WorldToScreenPoint(h.transform.position).y < Screen.height);
                if (item != null && Gun.State == GunController.GunState.Ready)
                {
                    shot.Add(item);
                    // The touch follows the flying item for the gun's draw time.
                    Touch(item.gameObject, DrawFrames(Gun.ItemId));
                }
                else if (fireWhenNoItem && Gun.State == GunController.GunState.Ready)
                {
                    // With fireWhenNoItem set, shots are spent even when nothing qualifies. This
                    // is how a clip is run dry.
                    Fire();
                }
                return condition();
            }, what);
        }

        [Theory]
        [InlineData(1003)]
        [InlineData(1004)]
        [InlineData(1005)]
        [InlineData(1006)]
        [InlineData(1007)]
        [InlineData(1008)]
        [InlineData(1009)]
        [InlineData(1010)]
        [InlineData(1013)]
        public void EachGunKindScoresOnTheItemsItShoots(int gunId)
        {
            PlayWith(gunId);
            // This shows the restarted save really has the gun equipped.
            Assert.Equal(gunId, Gun.ItemId);
            ShootItemsUntil(() => Player.Score > 0, "gun " + gunId + " scored nothing");
        }

        [Fact]
        public void AGunBoxGivesATemporaryGunThatGoesBackToTheOwnGunWhenItRunsDry()
        {
            PlayWith(1001);
            ShootItemsUntil(() => Host.Find("UIRoot/BattleCanvas/StartPanel/SwitchGunButton") != null, "no gun box was shot",
                t => t.Type == Code.TemplateData.HitItemTemplate.HitItemType.Normal || t.Id == 150);
            Host.Click("UIRoot/BattleCanvas/StartPanel/SwitchGunButton");
            Assert.NotEqual(1001, Gun.ItemId);
            Assert.True(Gun.IsTempGun);
            // Yellow ammo text marks the temporary gun.
            Assert.Equal(Color.yellow, Host.Find(Ammo).GetComponent<UnityEngine.UI.Text>().color);

            Player.UpdateAttributeBy(PlayerAttribute.AmmunitionCount, 0);
            ShootItemsUntil(() => Gun.ItemId == 1001, "the temporary gun was not given back when it ran dry", null, true);
            Assert.False(Gun.IsTempGun);

            // The list is copied before the restart so that the old weapons can still be checked
            // after it.
            var thrown = GameController.Instance.ThrowedWeapons.ToList();
            Assert.NotEmpty(thrown);
            Host.Click("UIRoot/BattleCanvas/StartPanel/PauseButton");
            Host.Click("UIRoot/BattleUI/PauseCanvas/RestartButton");
            Assert.All(thrown, gun => Assert.True(gun == null));
        }

        [Fact]
        public void TheBounceGunsButtonDetonatesItsBalls()
        {
            PlayWith(1006);
            FireWhenReady();
            FireWhenReady();
            // Each of the two shots leaves one ball.
            Assert.Equal(2, Object.FindObjectsOfType<BounceBulletController>().Length);
            Host.Click("UIRoot/BattleCanvas/StartPanel/GunModeSwitchButton", 20);
            Assert.Empty(Object.FindObjectsOfType<BounceBulletController>());
        }

        [Fact]
        public void TheSniperScopeSlowsTimeWhileTheFingerAimsInTheSkeetMode()
        {
            var persistent = Host.StartGame();
            // This value is set before the restart so that the loaded save carries it into mode 3.
            GameSettings.Instance.PlayerSaveData.MyRecordData.ClassicAccumulateScore = 6000;
            GameSettings.Instance.PlayerSaveData.ProductData.UnlockItem(1013);
            GameSettings.Instance.PlayerSaveData.EquipmentData.Weapon1.ItemId = 1013;
            GameSettings.Save();
            Host.StartGame(persistent);
            Host.Tap("Mode3");
            Host.FramesUntil(() => GameController.Instance.State == GameState.Running && Gun.State == GunController.GunState.Ready, "mode 3 did not start");

            Input.HostTouch(Screen.width / 2f, Screen.height * 0.6f);
            // The finger stays down for 3 frames, and during that time the scope shows and time
            // runs at half speed.
            Host.Frames(3);
            Assert.NotNull(Host.Find("UIRoot/BattleCanvas/TouchPad/SnipperPanel"));
            Assert.Equal(0.5f, Time.timeScale);
            Input.HostRelease();
            Host.Frames(2);
            Assert.Null(Host.Find("UIRoot/BattleCanvas/TouchPad/SnipperPanel"));
            // Lifting the finger takes the scope away and puts time back to normal speed.
            Assert.Equal(1f, Time.timeScale);
            Assert.Equal(4, Gun.GetClipCount());
        }

        [Theory]
        [InlineData(2001)]
        [InlineData(2002)]
        [InlineData(2003)]
        public void EachGrenadeKindDoesItsOwnThing(int grenadeId)
        {
            PlayWith(1001, grenadeId);
            int grenades = Player.CurrentAttribute[PlayerAttribute.GrenadeCount];
            // The grenade is thrown only once at least two live items are in the air.
            Host.FramesUntil(() => Object.FindObjectsOfType<HittedController>().Count(h => h.TemplateData != null && !h.IsDestroy) >= 2, "no items");
            // Only one frame is run, so the count is read right after the throw.
            Host.Click("UIRoot/BattleCanvas/StartPanel/GrenadeButton", 1);
            Assert.Equal(grenades - 1, (int)Player.CurrentAttribute[PlayerAttribute.GrenadeCount]);
            // The int is concatenated with "" to give the label's string form.
            Assert.Equal(grenades - 1 + "", Host.Text("UIRoot/BattleCanvas/StartPanel/GrenadeButton/GrenadeCount"));
            switch (grenadeId)
            {
                case 2001:
                    Host.FramesUntil(() => Player.Score > 0, "the blast broke nothing");
                    break;
                case 2002:
                    Host.FramesUntil(() => Time.timeScale < 1f, "the ice did not slow time");
                    // The comparison is made to 3 decimal places.
                    Assert.Equal(0.3f, Time.timeScale, 3);
                    Host.FramesUntil(() => Time.timeScale == 1f, "time did not come back after the ice");
                    break;
                default:
                    Host.FramesUntil(() => Object.FindObjectsOfType<AntiGravityFieldController>().Length > 0, "no anti-gravity field");
                    Host.FramesUntil(() => Player.Score > 0, "the field broke nothing");
                    break;
            }
        }

        [Fact]
        public void TheGravityGunsHitsSpeedUpItsReloadUntilTheNextReload()
        {
            PlayWith(1007);
            // The interval is read before any hit so there is something to compare with.
            var normal = Gun.ReloadInterval;
            ShootItemsUntil(() => Gun.ReloadInterval < normal, "hits did not speed up the reload");
            Host.Click("UIRoot/BattleCanvas/StartPanel/ReloadButton");
            Host.FramesUntil(() => Gun.GetClipCount() == Gun.GetMaxClipCount(), "no reload");
            // A full reload puts the interval back to its value before the hits.
            Assert.Equal(normal, Gun.ReloadInterval);
        }

        [Fact]
        public void TheMachineGunScoresHalfAgainInFever()
        {
            PlayWith(1014);
            var fever = LevelController.Instance.FeverModel;
            // Adding exactly the combo count that fever needs starts fever.
            fever.AddCombo(fever.FeverNeedComboCount);
            Assert.Equal(50, Gun.SkillManager.ExtraScorePercent);
            var before = Player.Score;
            ShootItemsUntil(() => Player.Score > before, "nothing scored in fever");
            Host.FramesUntil(() => fever.State == FeverModel.FeverState.Normal, "fever did not end");
            Assert.Equal(0, (int)Gun.SkillManager.ExtraScorePercent);
        }

        [Fact]
        public void InFeverTheBounceGunsShotsBreakBombsWithoutHurtingThePlayer()
        {
            PlayWith(1006);
            var fever = LevelController.Instance.FeverModel;
            fever.AddCombo(fever.FeverNeedComboCount);
            ItemGenerator.Instance.AddAdditionalItem(190, 1);
            var hp = Player.CurrentHp;
            var broken = false;
            // Boot clears the notifier singleton, so this listener does not carry over into later
            // tests.
            GlobalNofitier.Instance.OnEvent += (e, args) => broken |= e == GlobalEvent.DestroyCountEvent && args.Arg0 == 190;
            ShootItemsUntil(() => broken, "no bomb was broken", t => t.Type == Code.TemplateData.HitItemTemplate.HitItemType.Bomb);
            // Breaking the bomb leaves the player's HP as it was.
            Assert.Equal(hp, Player.CurrentHp);

            // a bomb caught by the blast of a ball that ends beside it
            ItemGenerator.Instance.AddAdditionalItem(190, 1);
            HittedController bomb = null;
            // The match is assigned inside the condition so that the launched bomb is held for the
            // steps below.
            Host.FramesUntil(() => (bomb = Object.FindObjectsOfType<BombItemController>().FirstOrDefault(b => !b.IsDestroy && b.transform.position.y > 2f)) != null, "no bomb was launched");
            FireWhenReady();
            var ball = Object.FindObjectsOfType<BounceBulletController>().First();
            // The ball is placed 3 units forward of the bomb along z, and then destroyed there so
            // that its blast is set off beside the bomb.
            ball.transform.position = bomb.transform.position + Vector3.forward * 3f;
            ball.DestroyMe();
            Host.FramesUntil(() => bomb.IsDestroy, "the blast did not break the bomb");
            Assert.Equal(hp, Player.CurrentHp);
        }

        [Fact]
        public void ASpecialSkillsEffectThatHappensAgainLastsFromTheLastTime()
        {
            // a buff added again after the last one of its kind was removed, before the next update
            var buffs = new Assets.Code.Core.Buff.BuffHelper();
            buffs.AddBuff(new Assets.Code.Core.Buff.BuffItem { Type = "DoubleCoinBuff", MaxDuration = 10 });
            buffs.UpdateBuffList(0.1f);
            // The removal and the new add both happen before the next update. The new buff's add
            // must not be undone by the removal.
            buffs.RemoveBuff("DoubleCoinBuff");
            var again = new Assets.Code.Core.Buff.BuffItem { Type = "DoubleCoinBuff", MaxDuration = 10 };
            var on = false;
            again.OnAddCallback += b => on = true;
            again.OnRemoveCallback += b => on = false;
            buffs.AddBuff(again);
            buffs.UpdateBuffList(0.1f);
            Assert.True(on);

            // a skill's prompt shown again before its time is over
            PlayWith(1001);
            GameController.Instance.MyGameViewer.OnSpecialEvent(Assets.Code.Gun.SpecialSkill.SpecialSkillBase.Type.OneShotKill, 3);
            // At 30 frames a second the prompt is raised at 0 s and again at 2 s. It is checked at
            // 4 s, when it is still shown, and at about 5.3 s, when it is gone.
            Host.Frames(60);
            GameController.Instance.MyGameViewer.OnSpecialEvent(Assets.Code.Gun.SpecialSkill.SpecialSkillBase.Type.OneShotKill, 3);
            Host.Frames(60);
            Assert.NotEmpty(Object.FindObjectsOfType<SpecialSkillItemController>());
            Host.Frames(40);
            Assert.Empty(Object.FindObjectsOfType<SpecialSkillItemController>());
        }

        [Fact]
        public void TheRiflesCombosAddAmmo()
        {
            PlayWith(1002);
            var last = Reserve;
            var added = false;
            Player.OnAttributeUpdate += (attribute, value) =>
            {
                if (attribute != PlayerAttribute.AmmunitionCount) return;
                // last follows every change, so a shot lowers the baseline, and only a rise above
                // the previous value counts as ammo being added.
                added |= value > last;
                last = value;
            };
            ShootItemsUntil(() => added, "combos added no ammo");
        }
    }
}
