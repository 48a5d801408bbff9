// Stand-in for Unity's Standard Assets image effects (camera renderer effects): only their enabled flag.
using UnityEngine;

namespace UnityStandardAssets.ImageEffects
{
    public class BloomOptimized : MonoBehaviour
    {
    }

    public class BloomAndFlares : MonoBehaviour
    {
    }
}
