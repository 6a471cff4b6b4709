/*
 * Carries the text, icon path and timing values that the achievement floating window reads once it
 * opens.
 */
using UnityEngine;


namespace Assets.Code.Views.AchieveFloatingWindow
{
    /// <summary>
    /// 成就悬浮框需要上下文
    /// </summary>
    public class AchieveFloatingWindowContext
    {
        public string Content;
        public string IconPath;
        public float FloatingSpeed;
        public float WaitTimeOut;

        public float DelayStart;
    }

}
