// Stand-in for cakeslice's Outline effect: marks its object's renderer for outlining in a color of the outline
// effect's palette (by index); nothing is drawn.
using UnityEngine;

namespace cakeslice
{
    public class Outline : MonoBehaviour
    {
        public int color;
    }
}
