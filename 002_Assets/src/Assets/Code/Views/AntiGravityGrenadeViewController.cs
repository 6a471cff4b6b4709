using Code.Gun.Bullet;
using PathologicalGames;
using UnityEngine;

namespace Assets.Code.Views
{
    public class AntiGravityGrenadeViewController : GrenadeViewController
    {
        public GameObject FieldPrefab;
        public int MinHoleNum = 1;
        public int MaxHoleNum = 10;
        public float MinHoleRadius = 1.0f;
        public float MaxHoleRadius = 3.0f;

        public float MinScreenHeightPercent = 0.2f;
        public float MaxScreenHeightPercent = 0.8f;

        public float MinScreenWidthPercent = 0.2f;
        public float MaxScreenWidthPercent = 0.8f;

        public float MinLifeTimeS = 5.0f;
        public float MaxLifeTimeS = 8.0f;

        protected override void Start()
        {
            base.Start();
        }

        /// <summary>
        /// Spawns the blast, scatters a random number of anti-gravity fields, then destroys the
        /// grenade.
        /// </summary>
        protected override void PlayExplose()
        {
            //爆炸粒子
            var o = PoolManager.Pools["Particles"].Spawn(_blastPrefab);
            o.transform.localScale = Vector3.one;
            o.transform.position = transform.position;

            // The integer Random.Range excludes its upper bound, so +1 makes MaxHoleNum reachable;
            // the defaults give 1 to 10.
            var holeNum = Random.Range(MinHoleNum, MaxHoleNum + 1);

            var yMin = ItemGenerator.Instance.GroundHeight;
            //幸运礼包和聚能陀螺不应该出现在桌面一上  
            var yMax = ItemGenerator.Instance.TopYGeneratePoint.y;
            var xMin = ItemGenerator.Instance.LeftHalfYGeneratePoint.x;
            var xMax = ItemGenerator.Instance.RightHalfYGeneratePoint.x;

            for (int i = 0; i < holeNum; i++)
            {
                // Percent of the generation area. With yMin 0 and yMax 10, the defaults place cy
                // between 2 and 8.
                var cy = Mathf.Lerp(yMin, yMax, Random.Range(MinScreenHeightPercent, MaxScreenHeightPercent));

                var cx = Mathf.Lerp(xMin, xMax, Random.Range(MinScreenWidthPercent, MaxScreenWidthPercent));

                var holeGo = GameObject.Instantiate(FieldPrefab, new Vector3(cx, cy, ItemGenerator.Instance.ItemGenerateZ), Quaternion.identity);

                var controller = holeGo.GetComponent<AntiGravityFieldController>();

                controller.LifeTime = Random.Range(MinLifeTimeS, MaxLifeTimeS);
                controller.Radius = Random.Range(MinHoleRadius, MaxHoleRadius);

                //检测间隔
                controller.Interval = Data.Attribute[Models.Grenade.GrenadeAttribute.Attr1] / 1000.0f;
                //伤害
                controller.Damage = Data.Attribute[Models.Grenade.GrenadeAttribute.Attr2];
            }

            SoundManager.Instance.PlaySingleSfxOneShot(BlastAudioClip);

            //清除
            GameObject.Destroy(this.gameObject);
        }
    }
}
