/*
 * Runs a grenade projectile on Unity physics. Spawning gives the rigidbody its starting velocity
 * once, and FixedUpdate only counts down LifeTime. Contact with a wall or an Item-tagged object
 * calls the bullet data's HitBody, and the blast effects play if the bullet is marked destroyed by
 * then.
 */
using Assets.Code.Core;
using Assets.Code.Utils;
using Code.Gun.Bullet;
using Code.TemplateData;
using PathologicalGames;
using UnityEngine;
using Random = UnityEngine.Random;
using Assets.Code.Models;

namespace Code.Gun
{
	public class GrenadeBulletController : BaseBulletController
	{
		public AudioClip FireAudioClip;

		public float ExplosiveForce = 15;

		public GrenadeBulletController()
		{
			
		}

		public override void InitForSpawn()
		{
			base.InitForSpawn();
			// The velocity is set only once here, and after that the physics engine moves the
			// body.
			_body.velocity = Velocity;
			_particleScale = Vector3.one * BlastScale;
			if (FireAudioClip != null)
			{
				SoundManager.Instance.PlaySingleSfxOneShot(FireAudioClip, 1);
			}
		}

		protected override void FixedUpdate()
		{
			var delta = Time.fixedDeltaTime;
			if (!_destroyed)
			{
				LifeTime -= delta;
				if (LifeTime <= 0)
				{
					DestroyMe();
				}
			}
		}

		protected override void ResetColliderForSpeed(float bulletSpeed)
		{
			
		}

		protected override void OnCollisionEnter(Collision collision)
		{
			// Solid collisions are routed through the trigger handler, so both kinds of contact
			// take one path.
			OnTriggerEnter(collision.collider);
		}

		protected override void OnTriggerEnter(Collider other)
		{
			bool needDestroy = false;
			if (other.gameObject.layer == _wallLayer)
			{
                 BulletData.HitBody(_body, transform.position, out needDestroy);
			}
			else if (other.transform.root.gameObject.CompareTag("Item"))
			{
				BulletData.HitBody(_body, transform.position, out needDestroy);
			}

		    if (_destroyed)
		    {
				if (BlastParticle != null)
				{
					var pool = PoolManager.Pools["Particles"];
					Transform particle = pool.Spawn(BlastParticle, transform.position, Quaternion.identity);
					particle.localScale = _particleScale;
				}

		        SoundManager.Instance.PlaySingleSfxOneShot(ExplosiveAudio,
		            Mathf.Clamp(10f/Mathf.Abs(transform.position.z - Camera.main.transform.position.z), 0.2f, 1f));
		    }
        }

	}
}
