using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class ShakeTests
    {
        [Fact]
        public void ShakingThePhoneRaisesOneShakeEvent()
        {
            // Boot on SplashWindow only, without the start flow; the shake detector needs no save
            // data.
            Host.Boot("SplashWindow");
            var shakes = 0;
            var manager = new GameObject("Accelerometer").AddComponent<AccelerometerManager>();
            manager.OnShakeEvent += () => shakes++;
            Host.Frames(5);
            Assert.Equal(0, shakes);
            Input.HostAcceleration(new Vector3(3f, -1f, 0f));
            Host.Frames(2);
            // The jolt and the return to the resting reading together must count as one shake, not
            // two.
            Input.HostAcceleration(new Vector3(0f, -1f, 0f));
            Host.Frames(30);
            Assert.Equal(1, shakes);
        }
    }
}
