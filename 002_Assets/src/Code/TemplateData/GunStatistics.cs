/*
 * Gathers the mean and spread of four gun properties over a set of gun rows. Each gun feeds four
 * Statis accumulators, and GetByNormalizedX turns a count of standard deviations into a property
 * value. Attack looks bullets up through TemplateDataManager, so Load must have run first.
 */
using System;
using System.Collections.Generic;
using Assets.Code.Gun;
using Code.Gun.Bullet;

namespace Code.TemplateData
{
    /// <summary>
    /// 一组数值的均值和标准差
    /// </summary>
    public class Statis
    {
        private int _count;
        private double _sum;
        private double _squareSum;

        public void Add(double value)
        {
            _count++;
            _sum += value;
            _squareSum += value * value;
        }

        /// <summary>
        /// 标准化的x对应的值: 均值 + x * 标准差
        /// </summary>
        public double GetByNormalizedX(double x)
        {
            if (_count == 0)
            {
                return 0;
            }
            var mean = _sum / _count;
            // Uses the population variance, the mean of the squares minus the square of the mean,
            // and Max clamps a tiny negative result caused by rounding. For example, values 2 and
            // 4 give mean 3 and variance 20/2 - 9 = 1, so x = 1 returns 4.
            var variance = Math.Max(0, _squareSum / _count - mean * mean);
            return mean + x * Math.Sqrt(variance);
        }
    }

    /// <summary>
    /// 所有枪械的属性统计, 界面用来把属性换算成进度条
    /// </summary>
    public class GunStatistics
    {
        public Statis AtkStatis = new Statis();
        public Statis SpdStatis = new Statis();
        public Statis StableStatis = new Statis();
        public Statis ReloadTimeStatis = new Statis();

        public GunStatistics(IEnumerable<GunTemplateData> guns)
        {
            foreach (var gun in guns)
            {
                var bullet = TemplateDataManager.BulletDataManager.Get(gun.BulletId);
                if (bullet != null)
                {
                    // A gun whose bullet is not found adds nothing here, so AtkStatis can count
                    // fewer guns than the other three.
                    AtkStatis.Add(bullet.Attribute[BulletAttribute.Damage] * bullet.Attribute[BulletAttribute.AmmunitionCost]);
                }
                SpdStatis.Add(gun.Attribute[GunAttribute.RoundPerMin]);
                StableStatis.Add(gun.GetStableValue());
                ReloadTimeStatis.Add(gun.Attribute[GunAttribute.ReloadTime]);
            }
        }
    }
}
