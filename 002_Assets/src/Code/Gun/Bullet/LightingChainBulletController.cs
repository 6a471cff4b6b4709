/*
 * A lightning bullet that does not fly. It hits a body, then after each ChainInterval jumps to the
 * nearest unhit item or bomb within ChainRadius, until chainCount runs out or no body is left. The
 * lightning's path list starts with the object from SetStartChain and holds every object passed,
 * so it is also the set of bodies already hit.
 */
using System;
using Assets.Code.Utils;
using DigitalRuby.ThunderAndLightning;
using UnityEngine;

namespace Code.Gun.Bullet
{
    /// <summary>
    /// 闪电链：闪电从枪口打到第一个物品，再跳到附近的物品，直到跳完或穿透用完。
    /// </summary>
    public class LightingChainBulletController : BaseBulletController
    {
        public LightningBoltPathScript LightingScript;

        /// <summary>
        /// 闪电能跳到多远的物品
        /// </summary>
        public float ChainRadius = 3;

        /// <summary>
        /// 每跳一次的时间
        /// </summary>
        public float ChainInterval = 0.1f;

        private int _chainMask;

        protected override void Awake()
        {
            base.Awake();
            // Only bodies on the Item and Bomb layers can be chained to.
            _chainMask = LayerMask.GetMask("Item", "Bomb");
        }

        /// <summary>
        /// 闪电停在链的末端，不飞，只走寿命
        /// </summary>
        protected override void FixedUpdate()
        {
            if (!_destroyed)
            {
                LifeTime -= Time.fixedDeltaTime;
                if (LifeTime <= 0)
                {
                    DestroyMe();
                }
            }
        }

        public void SetStartChain(GameObject start)
        {
            // Clearing first drops any path left from an earlier use of this bullet, so the chain
            // starts at the given object.
            LightingScript.LightningPath.List.Clear();
            LightingScript.LightningPath.List.Add(start);
            LightingScript.ManualMode = false;
        }

        /// <summary>
        /// 闪电打到一个点（没有打到物品），打到后回调
        /// </summary>
        public void ChainToPoint(Vector3 point, Action onReached = null)
        {
            transform.position = point;
            // The bullet itself is moved to the point and becomes the path's end, so the bolt can
            // reach a spot with no body.
            LightingScript.LightningPath.List.Add(gameObject);
            if (onReached != null)
            {
                StartCoroutine(MyUtils.DelayTask(ChainInterval, onReached));
            }
        }

        /// <summary>
        /// 闪电打到一个物品，再跳到最近的还没打过的物品，最多再跳chainCount次
        /// </summary>
        public void ChainNextObject(Rigidbody body, Vector3 hitPoint, int chainCount)
        {
            if (_destroyed)
            {
                return;
            }

            transform.position = hitPoint;
            LightingScript.LightningPath.List.Add(body.gameObject);
            bool needDestroy;
            BulletData.HitBody(body, hitPoint, out needDestroy);

            // The search starts from the hit body's position. For example, chainCount 2 allows two
            // more jumps; the last call gets 0, finds no next body and ends the chain.
            var next = chainCount > 0 && !_destroyed ? FindNextBody(body.position) : null;
            if (next == null)
            {
                SetEnd();
                return;
            }

            StartCoroutine(MyUtils.DelayTask(ChainInterval, () =>
            {
                // The target may be destroyed during the delay. A destroyed Unity object compares
                // equal to null, and then the chain ends.
                if (next != null)
                {
                    ChainNextObject(next, next.position, chainCount - 1);
                }
                else
                {
                    SetEnd();
                }
            }));
        }

        public void SetEnd()
        {
            DestroyMe();
        }

        /// <summary>
        /// 闪电在子弹隐藏时消失
        /// </summary>
        public override void OnHide()
        {
            LightingScript.ManualMode = true;
            LightingScript.LightningPath.List.Clear();
            base.OnHide();
        }

        private Rigidbody FindNextBody(Vector3 position)
        {
            Rigidbody next = null;
            var nextDistance = float.MaxValue;
            foreach (var hit in Physics.SphereCastAll(position, ChainRadius, Vector3.forward, 0, _chainMask))
            {
                var body = hit.rigidbody;
                // Objects already on the path are skipped, so the chain never hits a body twice or
                // goes back.
                if (body == null || LightingScript.LightningPath.List.Contains(body.gameObject))
                {
                    continue;
                }
                var controller = body.GetComponent<HittedController>();
                if (controller == null || controller.IsDestroy)
                {
                    continue;
                }
                // The squared distance is enough to pick the nearest body and avoids a square
                // root.
                var distance = (body.position - position).sqrMagnitude;
                if (distance < nextDistance)
                {
                    next = body;
                    nextDistance = distance;
                }
            }
            return next;
        }
    }
}
