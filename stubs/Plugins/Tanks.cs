// Stand-in for the parts of the Tanks sample project the game uses, written from the game's callers; also the empty
// namespaces the scripts only name in using-directives (SimpleLib, Utils.UtilsTools, Common).
using System;
using UnityEngine;

namespace Tanks.Utilities
{
    public class Singleton<T> : MonoBehaviour where T : Singleton<T>
    {
        public static T s_Instance { get; protected set; }

        protected virtual void Awake()
        {
            s_Instance = (T)this;
        }
    }
}

namespace Tanks.Effects
{
    [Serializable]
    public class ExplosionSettings
    {
        public float explosionRadius, physicsRadius, physicsForce, shakeMagnitude;
    }

    public class PhysicsAffected : MonoBehaviour
    {
        public void ApplyForce(float force, Vector3 position, float radius)
        {
        }
    }

    public class DamageOutlineFlash : MonoBehaviour
    {
    }
}

namespace Tanks.CameraControl
{
    public class ScreenShakeController : Tanks.Utilities.Singleton<ScreenShakeController>
    {
        public void DoShake(Vector3 position, float magnitude, float duration)
        {
        }
    }
}

namespace Tanks.UI
{
    // Shows one tank model as its child, replacing the one shown before.
    public class TankRotator : Tanks.Utilities.Singleton<TankRotator>
    {
        GameObject m_Model;

        public GameObject ChangeTankModel(GameObject prefab)
        {
            if (m_Model != null)
            {
                Destroy(m_Model);
            }
            m_Model = Instantiate(prefab, transform);
            return m_Model;
        }
    }

    public class RenderTextureConsumer : MonoBehaviour
    {
        public void UpdateSize()
        {
        }
    }
}

namespace Tanks.LifeCycle
{
    internal class Placeholder
    {
    }
}

namespace Tanks.Lighting
{
    internal class Placeholder
    {
    }
}

namespace Tanks.Utils
{
    internal class Placeholder
    {
    }
}

namespace SimpleLib
{
    internal class Placeholder
    {
    }
}

namespace Utils.UtilsTools
{
    internal class Placeholder
    {
    }
}

namespace Common
{
    internal class Placeholder
    {
    }
}
