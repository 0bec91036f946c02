// Stand-in for Unity Standard Assets' Water script: a water surface component; nothing is rendered, so it holds no state.
using UnityEngine;

namespace UnityStandardAssets.Water
{
    public class Water : MonoBehaviour
    {
    }
}
