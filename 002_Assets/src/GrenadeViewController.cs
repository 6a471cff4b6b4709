/*
 * Throws a grenade toward the point where the screen centre meets the item plane. Once the grenade
 * passes that plane's depth, it spawns a pooled blast, damages each distinct, not yet destroyed
 * "Item" in range once, plays a sound, shakes the camera and destroys itself. Start loads the
 * blast prefab and template data before calling ApplyForce, so Data is set before Update can
 * trigger PlayExplose. Subclasses may replace both Start and PlayExplose.
 */
using System.Collections.Generic;
using Assets.Code.Models.Grenade;
using Assets.Code.Utils;
using Code.TemplateData;
using Code.TemplateData.DataManager;
using UnityEngine;

    public class GrenadeViewController : MonoBehaviour
    {
        public Rigidbody Body;
        public GrenadeTemplateData Data;
        public int GrenadeId;
        public AudioClip BlastAudioClip;
        protected GameObject _blastPrefab;
        /// <summary>
        /// Set before PlayExplose runs, so the explosion happens at most once per instance.
        /// </summary>
        private bool _isExploded;
        private void Awake()
        {

        }

        /// <summary>
        /// Holds the controllers already damaged in the current explosion. Several cast hits can
        /// resolve to the same controller, and the set limits each one to a single Damage call.
        /// </summary>
        protected HashSet<HittedController> _hittedObjectSet = new HashSet<HittedController>();
        protected virtual void Start()
        {

            if (_blastPrefab == null)
            {
                _blastPrefab = ResourceCache.Load<GameObject>("Prefabs/EffectPrefabs/blast1");
            }
            Body = GetComponent<Rigidbody>();
            Data = TemplateDataManager.GrenadeDataManager.Get(GrenadeId);
            SphereCollider collider = GetComponent<SphereCollider>();
            // The collider radius is Attr2 divided by 100, so an Attr2 of 300 gives a radius of 3.
            collider.radius = Data.Attribute[GrenadeAttribute.Attr2] / 100;
            ApplyForce();
        }

        protected void ApplyForce()
        {
            // The target is where the screen-centre ray meets the plane at the item depth.
            // Subtracting the grenade's position gives the throw direction.
            var force = MyUtils.GetWorldPositionOnPlane(Camera.main,
                new Vector3(Screen.width / 2, Screen.height / 2), ItemGenerator.Instance.ItemGenerateZ) -
                transform.position;
            force.Normalize();
            // Normalizing before scaling by 40 keeps the impulse the same size whatever the
            // distance. The random torque adds a small spin.
            Body.AddForce(force * 40, ForceMode.Impulse);
            Body.AddTorque(Random.insideUnitSphere * 1f, ForceMode.Impulse);
        }
        protected void Update()
        {
            // The grenade explodes once it has travelled past the item depth along z.
            if (transform.position.z > ItemGenerator.Instance.ItemGenerateZ)
            {
                if (!_isExploded)
                {
                    _isExploded = true;
                    PlayExplose();
                }
            }

        }

        protected virtual void PlayExplose()
        {
            Transform blast = PathologicalGames.PoolManager.Pools["Particles"].Spawn(_blastPrefab);
            blast.transform.localScale = Vector3.one;
            blast.transform.position = transform.position;

            // Sweeps a sphere of radius Attr2/10 (300 gives 30) for 10 units along world forward.
            // Attr1 is the damage passed to each hit.
            var rays = Physics.SphereCastAll(transform.position, Data.Attribute[GrenadeAttribute.Attr2] / 10, Vector3.forward, 10);
            _hittedObjectSet.Clear();
            foreach (RaycastHit ray in rays)
            {
                if (ray.transform.gameObject.CompareTag("Item"))
                {

                    HittedController hitController = ray.transform.GetComponent<HittedController>();
                    if (hitController != null && !_hittedObjectSet.Contains(hitController))
                    {
                        // Already destroyed items are skipped and never added to the set.
                        if (hitController.IsDestroy)
                        {
                            continue;
                        }
                        _hittedObjectSet.Add(hitController);
                        hitController.Damage(Data.Attribute[GrenadeAttribute.Attr1], ray.point);
                    }
                }
            }
            SoundManager.Instance.PlaySingleSfxOneShot(BlastAudioClip);
            Com.LuisPedroFonseca.ProCamera2D.ProCamera2DShake.Instance.ShakeUsingPreset("GrenadeShake");
            // DestroyImmediate removes the grenade within this call.
            DestroyImmediate(gameObject);
        }
    }
