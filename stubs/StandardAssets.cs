// Stand-in for Unity's Standard Assets: the image-effect base class (PostEffectsBase) and the
// basic water (WaterBasic), with the members the scripts use.
using UnityEngine;

namespace UnityStandardAssets.ImageEffects
{
    public class PostEffectsBase : MonoBehaviour
    {
        protected Material CheckShaderAndCreateMaterial(Shader s, Material m2Create)
        {
            if (s == null) return null;
            if (m2Create != null && m2Create.shader == s) return m2Create;
            return new Material(s);
        }
    }
}

public class WaterBasic : MonoBehaviour
{
    public float speedFactor = 1;
}
