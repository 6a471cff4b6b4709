/*
 * Shows a combo label whose font material and sound effect are picked by the combo count. Set
 * stores the count, applies the matching material, replaces the text and then plays a one-shot
 * sound. The material and the sound are both indexed by that same stored count.
 */
using UnityEngine;
using TMPro;

namespace Assets.Code.Views
{
    public class ComboViewController : MonoBehaviour
    {
        public Material[] MaterialsForCombo;
        private int _comboCount;
        public TextMeshProUGUI TextMesh;

        public AudioClip[] SoundEffect;
        void Awake()
        {
            TextMesh = GetComponent<TextMeshProUGUI>();
        }

        public void Set(string text,int comboCount)
        {
            _comboCount = comboCount;
            SetMaterial();
            TextMesh.text = text;
            PlaySound();
        }

        private void SetMaterial()
        {
            if (MaterialsForCombo.Length == 0)
            {
                return;
            }

            // Counts past the end reuse the last entry: a count of 7 with three materials picks
            // index 2. An empty array returns early above, so this index is never negative.
            var idx = Mathf.Min(_comboCount, MaterialsForCombo.Length - 1);
            if (MaterialsForCombo[idx] != null)
            {
                TextMesh.fontMaterial = MaterialsForCombo[idx];
            }
        }

        private void PlaySound()
        {
            if (SoundEffect.Length == 0)
            {
                return;
            }
            var idx = Mathf.Min(_comboCount, SoundEffect.Length - 1);
            SoundManager.Instance.PlaySingleSfxOneShot(SoundEffect[idx],1);
        }
    }
}
