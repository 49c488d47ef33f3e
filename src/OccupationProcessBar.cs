/*
 * Fills an image from 0 to 1 over the given time after StartProcess, and hides it when StopProcess
 * names the point it was started for.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 据点占领进度条
/// </summary>
public class OccupationProcessBar : MonoBehaviour
{
    public Image processImage;
    private ResourcePoint resourcePoint;
    private float startTime;
    private float processTime;

    public void StartProcess(float time, ResourcePoint resourcePoint)
    {
        this.resourcePoint = resourcePoint;
        startTime = Time.time;
        processTime = time;
        processImage.fillAmount = 0;
        gameObject.SetActive(true);
    }

    public void StopProcess(ResourcePoint resourcePoint)
    {
        // A stop for a different point is ignored, so a bar restarted for another point stays up.
        if (resourcePoint == this.resourcePoint)
        {
            gameObject.SetActive(false);
        }
    }

    void Update()
    {
        processImage.fillAmount = Mathf.Clamp01((Time.time - startTime) / processTime);
    }
}
