/*
 * Moves a tip label upward from three quarters of the screen height and destroys it once it passes
 * seven eighths.
 */
using System.Collections;
using System.Collections.Generic;
using BelvoTix;
using UnityEngine;
using UnityEngine.UI;


public class Tips : MonoBehaviour
{   
    public string content;
    private float maxHeight;
    private bool isTransparent = false;
    private Text text;
    private bool isMove = true;
    // Use this for initialization
    void Start()
    {
        // These use integer division. On a 1000-pixel-tall screen the start height is 750 and the
        // limit is 875, so at 1.5 units per frame the tip rises for about 84 frames, and the time
        // taken varies with the frame rate.
        maxHeight = Screen.height / 8 * 7;
        transform.position = new Vector2(Screen.width / 2, Screen.height / 4 * 3);
        text = GetComponentInChildren<Text>();
    }

    // Update is called once per frame
    void Update()
    {
        if(isMove)
        {
            transform.position += new Vector3(0, 1.5f);
            if (transform.position.y > maxHeight)
            {
                isTransparent = true;
                isMove = false;
                Destroy(gameObject);
            }
        }
        if (isTransparent)
        {
            float alpha = text.color.a;
            alpha = alpha - 0.02f;
            text.color = new Color(50f / 255f, 50f / 255f, 50f / 255f, alpha);
        }
    }

    IEnumerator wait(float time)
    {
        yield return new WaitForSeconds(time);
    }
}
