using System;
using Assets.Code.Utils;
using Code.Gun;
using Code.Gun.Bullet;
using Code.Models;
using Code.Settings;
using Code.TemplateData;
using Com.LuisPedroFonseca.ProCamera2D;
using UnityEngine;
using Random = UnityEngine.Random;

namespace Assets.Code.Gun
{
	/// <summary>
	/// Bow fire is a draw-and-release: StartFire starts timing the draw, and EndFire shoots with
	/// the measured draw time, which sets arrow speed and shake strength.
	/// </summary>
	public class BowController : GunController
	{
		private Vector3 _aimOffset;

		public GameObject ArrowObject;

		private Action _beforeShakeCallback;

		/// <summary>
		/// 按下开火键开始 至 开火的总用时
		/// </summary>
		protected float DrawTimeS;

		protected float ArrowSpeedFactor;

		private float _startDrawTimeS;

		private Vector3 _gunUp = new Vector3(0, 1, -0.1f);

		private Vector3 _shakeRotation = new Vector3(0, 0, 1);

		public override void StartFire(Vector3 aimOffset,Action beforeShakeCallback=null)
		{
			_fire = true;
			GunViewer.BeginFire();
			GunSightController.SetVisible(true);
			// Real time is used so the draw duration is unaffected by Time.timeScale.
			_startDrawTimeS = Time.realtimeSinceStartup;
			_aimOffset = aimOffset;
			AimByMouse(Input.mousePosition);
			_beforeShakeCallback = beforeShakeCallback;
		}

		public override void EndFire()
		{
			// DrawTimeS must be set before Shoot, because CameraShake and FireBullet read it
			// during the shot.
			DrawTimeS = Time.realtimeSinceStartup - _startDrawTimeS;
			Shoot(AimPosition,_aimOffset,_beforeShakeCallback);
			base.EndFire();
			
		}

		public override void AimByMouse(Vector2 mousePosition, Vector2? aimOffset = null)
		{
			// The offset is added in screen space before the screen point is projected into the
			// world.
			if (aimOffset!=null)
			{
				mousePosition += aimOffset.Value;
			}

			Vector3 newAimPosition = mousePosition;

			if (UseRayCastAim)
			{
				if (GameConfig.Instance.AimMethod==GameConfig.AimMethodType.EqualizeAim)
				{
					newAimPosition = MyUtils.GetWorldPositionOnPlane(Camera.main,mousePosition,
						ItemGenerator.Instance.ItemGenerateZ);
				}
				else if(GameConfig.Instance.AimMethod==GameConfig.AimMethodType.RayCastOnAutoPlane)
				{
					RaycastHit? hit = null;
					newAimPosition = AdvancedAim(mousePosition,out hit);
					
					// If the raycast finds nothing, aim falls back to the item generation plane so
					// the sight still gets a world point.
					if (hit==null)
					{
						newAimPosition = MyUtils.GetWorldPositionOnPlane(Camera.main,mousePosition,
							ItemGenerator.Instance.ItemGenerateZ);
					}
				}
				else
				{
					RaycastHit? hit = null;
					newAimPosition = AdvancedAim(mousePosition,out hit);
				}
			}
			
			HittedController targetController = null;
			Vector3 gunTargetPos = newAimPosition;
			// Distance-based auto aim runs first. The angle-based pick below is tried only when
			// this one finds no target.
			if (GameConfig.Instance.AutoAimInDistance)
			{
				targetController = ItemGenerator.Instance.GetBestAim(newAimPosition);
				if (targetController != null)
				{
					gunTargetPos = targetController.transform.position;
				}
			}

			if (targetController == null && GameConfig.Instance.AutoAimAngle)
			{
				targetController = ItemGenerator.Instance.GetBestAim(this.transform.position, newAimPosition);
				if (targetController != null)
				{
					gunTargetPos = targetController.transform.position;
				}
			}

			GunSightController.MovePosition(gunTargetPos);
			
			// The up hint is tilted slightly off +Y, not pure Vector3.up.
			GunViewer.transform.LookAt(gunTargetPos,_gunUp);
			
		}

		

		protected override void CameraShake(Vector3 aimPosition)
		{
			// With screen shake turned off in the saved settings, no draw length is computed and
			// no shake starts.
			if (!GameSettings.Instance.PlayerSaveData.MyRecordData.IsShakeScreenOn)
			{
				return;
			}
			
			var attribute = Data.Attribute;
			// Draw length grows linearly with hold time and is clamped between the bow's min and
			// max. Example: 0.5 s held, full time 1000 ms, max 30 gives 15.
			float drawLength = Mathf.Clamp(DrawTimeS*1000 / attribute[GunAttribute.BowFullTimeMs]*attribute[GunAttribute.BowMaxDrawLength],attribute[GunAttribute.BowMinDrawLength],attribute[GunAttribute.BowMaxDrawLength]);
			
			//DrawTimeS越大，冲击力越大
			//Recoil摔落后坐力
			float randomCameraChangeMax = Mathf.Min(_currentAttribute[GunAttribute.Recoil]*GameConfig.Instance.CameraShakeStrengthPerRecoil * drawLength/attribute[GunAttribute.BowMaxDrawLength], 0.3f);
			        
			// Amplitude scales with recoil times the fraction of full draw, and is capped at 0.3
			// on each axis.
			var shake = ProCamera2DShake.Instance;
			shake.Shake (ScreenShakeDuration, Vector2.one * randomCameraChangeMax, vibrato: 7, randomness: .1f,rotation:_shakeRotation,rotationStrength:.045f);
		}

		protected override Vector3 FireBullet(Vector3 bestPos,Rigidbody target = null)
		{
			Arrow.Arrow bullet = new Arrow.Arrow(_bulletTemplateData, this);

			float totalSpread = (_accuracyInfo.GetTotalSpread()*GunController.UnitPerSpread);
			Vector3 gunFirePos = GunViewer.FireEffect.transform.position;
			Vector3 fireAimDir = bestPos-gunFirePos;
			if (GameConfig.Instance.PredictAim
			    && target!=null)
			{
				Logger.LogFormat("predict target position");
				float fireAimDis = fireAimDir.magnitude;
				var bulletSpeed = _bulletTemplateData.Attribute.GetPercentValue(BulletAttribute.Speed);
				// Flight time is capped at 0.2 s, so the lead stays short. Example: 20 units at
				// speed 50 gives 0.4 s, which is capped to 0.2 s.
				float timeS = fireAimDis/bulletSpeed;
				timeS = Mathf.Min(timeS,0.2f);
				Vector3 offset = Vector3.zero;
				if (target.useGravity)
				{
					// This is the fall under gravity over the flight time, g·t²/2.
					offset = Physics.gravity / 2f * timeS *timeS;
				}
				Vector3 predictPosition = target.velocity * timeS + offset + target.position ;
				fireAimDir = predictPosition - gunFirePos;
			}
			
			// Each Euler axis gets an independent random turn within ±rotationDeg.
			float rotationDeg = (totalSpread/GameConfig.Instance.AnglePerAccuracy) * Mathf.Rad2Deg;
			Quaternion offsetRot = Quaternion.Euler(Random.Range(-rotationDeg,rotationDeg), Random.Range(-rotationDeg,rotationDeg), Random.Range(-rotationDeg,rotationDeg));
			fireAimDir = offsetRot * fireAimDir;

			// Speed is stored as an int scaled by 100, so anything below hundredths is truncated.
			bullet.Data.Attribute[BulletAttribute.Speed] = (int) (CalcArrowSpeed(Data, _bulletTemplateData,DrawTimeS,ArrowSpeedFactor) * 100f);
			bullet.Fire(gunFirePos, fireAimDir);
			HitObjectCount += bullet.HitCount;

			GunViewer.OnBulletFired(this);

			// This returns the requested position, not the predicted or spread direction actually
			// fired.
			return bestPos;
		}

		internal override void RecalculateAttribute()
		{
			base.RecalculateAttribute();
			var attributes = _currentAttribute;
			// The int casts truncate both attributes before the formula is applied. This runs
			// after the base recalculation so it reads the fresh _currentAttribute.
			ArrowSpeedFactor = (int) attributes[GunAttribute.BowIBOSpeed] / 100f * Mathf.Sqrt((int) attributes[GunAttribute.BowPeakDrawWeight] * 0.02275f / 70f) / 30f;	
		}
		
		
		/// <summary>
		/// Draw length here uses the same clamp as CameraShake.
		/// </summary>
		public float CalcArrowSpeed(GunTemplateData bowData, BulletTemplateData arrowData, float drawTimeS, float arrowSpeedFactor)
		{
			float drawLength = Mathf.Clamp(drawTimeS*1000/ bowData.Attribute[GunAttribute.BowFullTimeMs]*bowData.Attribute[GunAttribute.BowMaxDrawLength],bowData.Attribute[GunAttribute.BowMinDrawLength],bowData.Attribute[GunAttribute.BowMaxDrawLength]);
			// Speed is linear in draw length and inversely proportional to the square root of
			// mass/1000. Example: mass 25 gives sqrt(0.025) ≈ 0.158, so the speed is factor × 6.32
			// × drawLength.
			float velocity = (arrowSpeedFactor * 1/ Mathf.Sqrt((arrowData.Attribute[BulletAttribute.Mass] / 1000f)) * (drawLength));
			Logger.LogFormat("speed for arrow={0}, weight={1}, drawlength={2}", velocity,
				arrowData.Attribute[BulletAttribute.Mass],
				drawLength);
			return velocity;
		}
	}
}
