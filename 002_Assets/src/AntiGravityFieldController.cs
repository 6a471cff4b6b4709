/*
 * Pulls rigidbodies of untagged-parentless "Item" objects that enter this trigger toward the
 * object's position with their gravity switched off, and destroys the field after LifeTime
 * seconds. OnTriggerEnter adds a body to the set and damps it; FixedUpdate pushes every tracked
 * body each physics step and drops destroyed ones. OnTriggerExit and OnDestroy turn gravity back
 * on for the bodies they release.
 */
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;

public class AntiGravityFieldController : MonoBehaviour
{
    public float LifeTime = 10f;
    public float KFactor = 10f;
    
    private HashSet<Rigidbody> _rigidBodySet = new HashSet<Rigidbody>();
    /// <summary>
    /// Collects bodies found destroyed during the FixedUpdate loop, because the set cannot be
    /// changed while foreach enumerates it.
    /// </summary>
    private List<Rigidbody> _destroyList = new List<Rigidbody>();
    
    
    private void Start()
    {
    }

    void FixedUpdate()
    {
        foreach (var body in _rigidBodySet)
        {
            if (body == null)
            {
                _destroyList.Add(body);
                continue;
            }
            // Force grows with distance from the centre, like a spring: a body 2 units away with
            // KFactor 10 gets a force of 20 toward the centre.
            var force = (transform.position - body.position);

            body.AddForce(force * KFactor);
            // Gravity is re-disabled every step, not only on entry.
            body.useGravity = false;
        }

        if (_destroyList.Count > 0)
        {
            foreach (var rigidbody in _destroyList)
            {
                _rigidBodySet.Remove(rigidbody);
            }
            _destroyList.Clear();
        }

        LifeTime -= Time.fixedDeltaTime;
        if (LifeTime <= 0)
        {
            Object.Destroy(gameObject);
        }
    }

    private void OnDestroy()
    {
        foreach (var body in _rigidBodySet)
        {
            if (body == null)
                continue;
            BodyLeave(body);
        }
    }

    void BodyLeave(Rigidbody body)
    {
        body.useGravity = true;
    }

    void BodyEnter(Rigidbody body)
    {
        body.useGravity = false;
        // The entering body keeps only 20% of its velocity, so fast objects do not fly straight
        // through the field.
        body.velocity *= 0.2f;
    }
    
    private void OnTriggerEnter(Collider other)
    {
        // Only root objects tagged "Item" are tracked; child colliders are ignored.
        if (other.transform.parent != null)
            return;

        if (!other.gameObject.CompareTag("Item"))
            return;

        var body = other.gameObject.GetComponent<Rigidbody>();
        _rigidBodySet.Add(body);
        BodyEnter(body);
    }

    private void OnTriggerExit(Collider other)
    {
        if (other.transform.parent != null)
            return;

        if (!other.gameObject.CompareTag("Item"))
            return;

        var body = other.gameObject.GetComponent<Rigidbody>();
        _rigidBodySet.Remove(body);
        body.useGravity = true;
    }
}
