/*
 * Fades a full-screen black image. Start fades in when the scene opens, and FadeTo fades out and
 * then loads the named scene.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class SceneFader : MonoBehaviour
{

    public Image img;
    public AnimationCurve curve;

    void Start()
    {
        StartCoroutine(FadeIn() );
    }

    public void FadeTo(string scene)
    {
        StartCoroutine(FadeOut(scene));
    }

    IEnumerator FadeIn()
    {
        // Time runs from 1 down to 0 and the curve maps it to alpha, one step per frame; FadeOut
        // runs the same curve from 0 up to 1.
        float t = 1f;
        while (t > 0f)
        {
            t -= Time.deltaTime;
            float alpha = curve.Evaluate(t);

            img.color = new Color(0, 0, 0, alpha);
            yield return 0;
        }
    }


    IEnumerator FadeOut(string scene)
    {
        float t = 0f;
        while (t < 1f)
        {
            t += Time.deltaTime;
            float alpha = curve.Evaluate(t);

            img.color = new Color(0, 0, 0, alpha);
            yield return 0;
        }
        SceneManager.LoadScene(scene);
    }
}
