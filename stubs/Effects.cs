// Stand-ins for the character's animation IK (Final IK) and blood decal effect: plain components,
// as no animation or rendering runs here.
using UnityEngine;

namespace RootMotion.FinalIK
{
    public class LookAtIK : MonoBehaviour { }
    public class GrounderFBBIK : MonoBehaviour { }
}

namespace DZ_TPCEffectSystem
{
    public class BloodUVPaintAutoRestore : MonoBehaviour { }
}
