/*
 * Drives a lightning path effect as a timed chain. StartChain turns manual mode off and seeds the
 * path with this object, and AddOnChain appends targets. EndChain, run after LightingTime seconds,
 * turns manual mode back on and empties the path.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Assets.Code.Gun
{
    public class LightingChainController : GunController
    {
        public DigitalRuby.ThunderAndLightning.LightningBoltPathScript LightingScript;
        public float LightingTime;

        public void StartChain()
        {
            LightingScript.ManualMode = false;
            LightingScript.LightningPath.List.Clear();
            LightingScript.LightningPath.List.Add(this.gameObject);

            // Invoke finds the method by name, so this string must match EndChain exactly or the
            // chain is never reset.
            Invoke("EndChain", LightingTime);
        }

        public void AddOnChain(GameObject go)
        {
            LightingScript.LightningPath.List.Add(go);
        }

        public void EndChain()
        {
            LightingScript.ManualMode = true;
            LightingScript.LightningPath.List.Clear();
        }

        public bool ChainContain(GameObject go)
        {
            return LightingScript.LightningPath.List.Contains(go);
        }
    }
}
