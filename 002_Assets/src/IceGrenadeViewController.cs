/*
 * A grenade variant that keeps the prefab's collider size. On explosion it damages nothing;
 * instead it changes the game's time scale from Attr1 and Attr2, plays its own audio source plus
 * the blast and freeze clips, lowers the master pitch, shakes the camera and destroys itself.
 */
using System;
using Assets.Code.Models.Grenade;
using Assets.Code.Utils;
using Code.TemplateData;
using Code.TemplateData.DataManager;
using PathologicalGames;
using UnityEngine;
public class IceGrenadeViewController : GrenadeViewController
{
    public AudioClip FreezeAudioClip;

    /// <summary>
    /// Repeats the base setup without resizing the SphereCollider.
    /// </summary>
    protected override void Start()
    {
        if (_blastPrefab == null)
        {
            _blastPrefab = ResourceCache.Load<GameObject>("Prefabs/EffectPrefabs/blast1");
        }
        Body = GetComponent<Rigidbody>();
        Data = TemplateDataManager.GrenadeDataManager.Get(GrenadeId);
        ApplyForce();
    }

    protected override void PlayExplose()
    {
        Transform blast = PoolManager.Pools["Particles"].Spawn(_blastPrefab);
        blast.transform.localScale = Vector3.one;
        blast.transform.position = transform.position;

        var audioSource = GetComponent<AudioSource>();
        if (audioSource != null)
        {
            audioSource.Play();
        }
        // Each attribute is divided by 1000f, so an Attr1 of 1500 passes 1.5 and an Attr2 of 2000
        // passes 2.0.
        GameController.Instance.ChangeTimeScale(Data.Attribute[GrenadeAttribute.Attr1] / 1000f, Data.Attribute[GrenadeAttribute.Attr2] / 1000f, global::Assets.Code.Models.TimeScaleType.All);
        

        SoundManager.Instance.PlaySingleSfxOneShot(BlastAudioClip);
        SoundManager.Instance.PlaySingleSfxOneShot(FreezeAudioClip);


        // The master pitch is set to 0.9 here; this class never sets it back.
        SoundManager.Instance.MasterAudioMixer.SetFloat("MasterPitch", 0.9f);
        Com.LuisPedroFonseca.ProCamera2D.ProCamera2DShake.Instance.ShakeUsingPreset("GrenadeShake");
        DestroyImmediate(gameObject);
    }
}
