using Assets.Code.Utils;
using System.Collections.Generic;
using UnityEngine;

namespace Assets.Code.Views.WeaponShare
{
    class WeaponShareModelSwitchController : WeaponTextureController
    {
        public override void SetTexture(WeaponTextureType type)
        {
            if (type == WeaponTextureType.Gold)
            {
                // Gold without GoldPrefab changes nothing.
                if (GoldPrefab != null)
                {
                    LoadGunModel(type);
                }
            }
            else
            {
                // Rebuild the renderer list from the current children before texturing.
                var allRenderers = GetComponentsInChildren<Renderer>();
                MyRenderers.Clear();
                MyRenderers.AddRange(allRenderers);
                base.SetTexture(type);
            }

        }
    }

}
