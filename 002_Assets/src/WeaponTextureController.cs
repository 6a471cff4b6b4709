/*
 * Sets how one weapon model looks on the share screen. It swaps the main texture on the collected
 * renderers between normal, gold and black, can replace the mesh with a gold mesh, or rebuilds the
 * model from a normal or gold prefab. Awake collects the renderers once, either the object's own
 * renderer or, if it has none, those of all its children.
 */
using Assets.Code.Utils;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class WeaponTextureController : MonoBehaviour
{
    public Texture NormalTexture;
    public Texture GoldTexture;
    public Texture BlackTexture;
    public Mesh GoldMesh;

    public GameObject NormalPrefab;
    public GameObject GoldPrefab;

    private WeaponTextureType _type = WeaponTextureType.Normal;

    public List<Renderer> MyRenderers = new List<Renderer>();
    // Use this for initialization
    void Awake()
    {
        // If the object has its own renderer, only that one is appended to the list and child
        // renderers are ignored.
        Renderer renderer = GetComponent<Renderer>();
        if (renderer != null)
        {
            MyRenderers.Add(renderer);
        }
        else
        {
            // This replaces the whole list, including any renderers set in the inspector.
            MyRenderers = GetComponentsInChildren<Renderer>().ToList();
        }
    }

    public virtual void SetTexture(WeaponTextureType type)
    {
        // Normal is the default; if the chosen texture is null, the materials keep their current
        // texture.
        Texture tex = NormalTexture;
        _type = type;
        switch (type)
        {
            case WeaponTextureType.Black:
                tex = BlackTexture;
                break;
            case WeaponTextureType.Gold:
                tex = GoldTexture;
                break;
            case WeaponTextureType.Normal:
                break;
        }

        if (type == WeaponTextureType.Gold && GoldMesh != null)
        {
            MeshFilter gold = GetComponent<MeshFilter>();
            if (gold == null)
            {
                // With no MeshFilter, the object is expected to carry a SkinnedMeshRenderer
                // instead.
                GetComponent<SkinnedMeshRenderer>().sharedMesh = GoldMesh;
            }
            else
            {
                gold.sharedMesh = GoldMesh;
            }

        }
        foreach (var render in MyRenderers)
        {
            if (tex != null)
            {
                // Renderer.material gives this renderer its own material instance, so other
                // objects that share the material keep their texture.
                render.material.SetTexture("_MainTex", tex);
            }
        }
    }
    public void LoadGunModel(WeaponTextureType type = WeaponTextureType.Normal)
    {
        MyUtils.DestroyChild(transform);
        GameObject prefab = NormalPrefab;
        if (type == WeaponTextureType.Gold)
        {
            prefab = GoldPrefab;
        }
        GameObject obj = GameObject.Instantiate(prefab, transform);
        // The scale always comes from NormalPrefab, even when the gold prefab is spawned.
        obj.transform.localScale = NormalPrefab.transform.localScale;
        obj.transform.localRotation = Quaternion.identity;
        obj.transform.localPosition = Vector3.zero;
        // Only the root object of the new model is moved to the ShareUI layer.
        obj.layer = LayerMask.NameToLayer("ShareUI");
        cakeslice.Outline outline = obj.AddComponent<cakeslice.Outline>();
        // Outline color 0 picks the first color index of the outline effect.
        outline.color = 0;
    }
}
