using System.Collections.Generic;
using Assets.Code.Gun.SpecialSkill;
using Assets.Code.Utils;
using Code.TemplateData;
using Newtonsoft.Json;
using UnityEngine;

namespace Code.Settings
{
	/// <summary>
	/// The game's tuning, read from the shipped Configs/GameConfig.json on first use (with the nickname list).
	/// Some values are switched by the game while it runs (aim method, auto aim, unlimited ammo).
	/// </summary>
	public class GameConfig
	{
		public enum AimMethodType
		{
			RayCastOnAutoPlane,
			RayCastOnPlane,
			RayCastOnObject,
			PositionOnGenerateZPlane,
			EqualizeAim,
		}

		public const string Build = "1";

		private const string ConfigFile = "GameConfig.json";

		private static GameConfig _instance;

		public static GameConfig Instance
		{
			get
			{
				if (_instance == null)
				{
					_instance = Load();
				}
				return _instance;
			}
		}

		// aim
		public AimMethodType AimMethod;
		public float SphereCastRadius;
		public bool AutoAimAngle;
		public bool AutoAimInDistance;
		public bool PredictAim;
		// radians of spread per accuracy unit: angle = accuracy / AnglePerAccuracy
		public float AnglePerAccuracy;

		// ammo
		public bool UnlimitedClip;
		public bool UnlimitedAmmo;

		// recoil: gun kick back per force, camera shake per recoil and its top
		public float RecoilPerForce;
		public float CameraShakeStrengthPerRecoil;
		public float MaxScreenShakeStrength;
		public float ArrowHitMassMultiple;

		public bool DebugBreak;

		// item kinds in one level
		public int MaxItemGenreForLevel;

		// daily counts
		public int MaxRateLeftCount;
		public int MaxFreeRebornLeftCount;
		public int MaxCoinRebornLeftCount;

		public LevelConfig LevelConfig;
		public TimeModeConfig TimeModeConfig;
		public SkeetModeConfig SkeetModeConfig;
		public FeverConfig FeverConfig;
		public FeverConfig SkeetModeFeverConfig;
		public ScoreToRankConfig ScoreToRankConfig;
		public SceneConfig SceneConfig;
		public SpecialSkillConfig SpecialSkillConfig;

		[JsonIgnore]
		public NameSetting NameSetting;

		private static GameConfig Load()
		{
			var config = JsonConvert.DeserializeObject<GameConfig>(FileHelper.SimpleLoad(FileHelper.ResourceConfigPath + ConfigFile));
			config.NameSetting = new NameSetting();
			config.NameSetting.Load();
			return config;
		}
	}

	public class LevelConfig
	{
		// the classic levels played at random once the last level is passed
		public List<int> TopLevelRandomRange;
		// items get ExtraHpForEachLevel more hp for each level past StartExtraHpLevel, up to MaxExtraHp
		public int StartExtraHpLevel;
		public int ExtraHpForEachLevel;
		public int MaxExtraHp;
	}

	public class TimeModeConfig
	{
		public float PlayTimeS;
		// the gun supply box (a hit item), and the top of its drop chance that grows each wave without one
		public int GunPackId;
		public int MaxGunPackDropProbabilityPercent;
	}

	public class SkeetModeConfig
	{
		// the waves played at random once the last wave is passed
		public List<int> RandomLevels;
		// every SerialAwardInterval hits in a row score hits in a row * SerialAwardBaseScore
		public int SerialAwardInterval;
		public int SerialAwardBaseScore;
	}

	public class FeverConfig
	{
		// combos that start the fever; each fever raises it by the add, up to the max
		public int FeverNeedComboCount;
		public int FeverNeedComboCountAdd;
		public int FeverNeedComboCountMax;
		public float FeverTimeS;
		// at full combo heat: waves come faster and bring more items (percent)
		public float LevelSpeedUpPercent;
		public float LevelExtraItemPercent;
		public float FeverCoinBonusMultiple;
		public float FeverScoreBonusMultiple;
		// what the fever adds to the player's attributes while it lasts
		public IntAttribute<PlayerAttribute> FeverExtraAttribute;
	}

	/// <summary>
	/// The share of players a score beats, per mode: points of score and percent, straight between them.
	/// </summary>
	public class ScoreToRankConfig
	{
		public class ScoreRank
		{
			public int Score;
			public float Percent;
		}

		public Dictionary<PlayLevelType, List<ScoreRank>> Ranks;

		public float GetScoreRange(int score, PlayLevelType levelType)
		{
			List<ScoreRank> ranks;
			if (!Ranks.TryGetValue(levelType, out ranks) || ranks.Count == 0)
			{
				return 0;
			}
			if (score <= ranks[0].Score)
			{
				return ranks[0].Percent;
			}
			for (var i = 1; i < ranks.Count; i++)
			{
				var high = ranks[i];
				if (score < high.Score)
				{
					var low = ranks[i - 1];
					return Mathf.Lerp(low.Percent, high.Percent, (float)(score - low.Score) / (high.Score - low.Score));
				}
			}
			return ranks[ranks.Count - 1].Percent;
		}
	}

	/// <summary>
	/// The guns that each scene map shows.
	/// </summary>
	public class SceneConfig
	{
		public List<SceneGunConfig> Scenes;

		public SceneGunConfig Get(int sceneId)
		{
			foreach (var scene in Scenes)
			{
				if (scene.SceneId == sceneId)
				{
					return scene;
				}
			}
			return null;
		}
	}

	public class SceneGunConfig
	{
		public int SceneId;
		public List<int> GunIdList;
	}

	/// <summary>
	/// The guns' special skills: one configured prototype per skill id, its class named by "$type".
	/// </summary>
	public class SpecialSkillConfig
	{
		[JsonProperty(ItemTypeNameHandling = TypeNameHandling.Auto)]
		public Dictionary<SpecialSkillBase.Type, SpecialSkillBase> Skills;

		/// <summary>
		/// A new skill cloned from the prototype of that id, null for an id not configured.
		/// </summary>
		public SpecialSkillBase CreateById(int id)
		{
			SpecialSkillBase prototype;
			if (!Skills.TryGetValue((SpecialSkillBase.Type)id, out prototype))
			{
				return null;
			}
			return prototype.Clone();
		}
	}
}
