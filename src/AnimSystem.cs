using UnityEngine;

/// <summary>
/// UGUI move; nothing waits for the motion, so the end position is set at once.
/// </summary>
public static class AnimSystem
{
    public static void UguiMove(GameObject go, Vector3 from, Vector3 to, float time, float delay = 0, InterpType interpType = InterpType.Default, bool ignoreTimeScale = false)
    {
        go.GetComponent<RectTransform>().anchoredPosition = to;
    }
}
