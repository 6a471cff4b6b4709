using UnityEngine;

namespace Assets.Code.Gun
{
    /// <summary>
    /// A gun's spread: the standing spread plus what the shots add, which fades out over the cool down
    /// (CoolDownTime left of MaxCoolDownTime).
    /// </summary>
    public struct AccuracyInfo
    {
        public float SpreadBase;
        public float MaxCoolDownTime;
        public float CoolDownTime;

        private float _addedSpread;

        public void AddSpread(float spread)
        {
            _addedSpread = GetAddedSpread() + spread;
        }

        public float GetTotalSpread()
        {
            return SpreadBase + GetAddedSpread();
        }

        private float GetAddedSpread()
        {
            if (CoolDownTime <= 0 || MaxCoolDownTime <= 0)
            {
                return 0;
            }
            return _addedSpread * Mathf.Clamp01(CoolDownTime / MaxCoolDownTime);
        }

        public void Update()
        {
            if (CoolDownTime > 0)
            {
                CoolDownTime -= Time.deltaTime;
                if (CoolDownTime <= 0)
                {
                    CoolDownTime = 0;
                    _addedSpread = 0;
                }
            }
        }
    }
}
