using System.Collections.Generic;
using Code.Gun.Bullet;
using UnityEngine;

/// <summary>
/// A bomb: broken while armed it blows up on the player (hurts, stops the combos); disarmed it breaks safely;
/// thrown by the player (ExplodeForPlayer) it blows up the items around it.
/// </summary>
public class BombItemController : HittedController
{
    public enum State
    {
        Armed,
        Disarmed,
        ExplodeForPlayer,
    }

    [HideInInspector]
    public State CurrentState = State.Armed;

    public int PlayerDamage = 1;
    public int ExplosiveDamage = 100;
    public float ExplosiveRadius = 2f;
    public float ExplosiveForce = 15f;

    private bool _broken;

    /// <summary>
    /// A hit disarms a bomb after its damage (Bullet.HitBody, LightingChainBullet), so the bomb breaks once the
    /// frame's hits are over: a disarm in the same hit counts.
    /// </summary>
    protected override void Break(Vector3 hitPoint)
    {
        _broken = true;
    }

    void LateUpdate()
    {
        if (_broken && !IsDestroy)
        {
            base.Break(transform.position);
        }
    }

    protected override int DestroyKind
    {
        get { return CurrentState == State.Armed ? 2 : 0; }
    }

    protected override void Reward(GameViewController viewer)
    {
        if (CurrentState != State.Armed)
        {
            base.Reward(viewer);
            return;
        }
        viewer.MyGameModel.PlayerModel.Damage(PlayerDamage);
        viewer.HurtByBomb();
    }

    protected override void OnBreak(Vector3 hitPoint)
    {
        if (CurrentState == State.ExplodeForPlayer)
        {
            GrenadeBullet.ExplosiveDamage(ExplosiveDamage, ExplosiveForce, transform.position, ExplosiveRadius,
                LayerMask.GetMask("Item"), new HashSet<HittedController> {this}, null);
        }
    }
}
