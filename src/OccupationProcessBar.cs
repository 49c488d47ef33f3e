using UnityEngine;

/// <summary>
/// 据点占领进度条
/// </summary>
public class OccupationProcessBar : MonoBehaviour
{
    public void StartProcess(float time, ResourcePoint resourcePoint)
    {
    }

    public void StopProcess(ResourcePoint resourcePoint)
    {
    }
}
