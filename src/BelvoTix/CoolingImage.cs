/*
 * Draws a cooldown overlay by draining a filled Image in steps. Set coolingTime, then call Show.
 * Update lowers fillAmount by intervalTime / coolingTime about every 0.2 seconds and hides the
 * object once the fill reaches zero.
 */
using UnityEngine;
using UnityEngine.UI;

namespace BelvoTix
{
    public class CoolingImage : MonoBehaviour
    {
        [System.NonSerialized]public float coolingTime;

        private bool isStart;

        private float intervalTime = 0.2f;

        private float excuteTime = 0f;

        private Image image;

        private float rate;

        public void Awake()
        {
            image = gameObject.GetComponent<Image>();
        }

        public void Show()
        {
            // For example, coolingTime 2 gives a rate of 0.1, so about ten steps of at least 0.2
            // seconds each empty the image.
            rate = intervalTime / coolingTime;
            image.fillAmount = 1;
            isStart = true;
            gameObject.SetActive(true);
        }

        // Update is called once per frame
        void Update()
        {
            // A step happens only after more than intervalTime has passed since the last one, so
            // step length depends on frame timing and is never below 0.2 seconds.
            if (isStart && (Time.time - excuteTime) > intervalTime)
            {
                image.fillAmount -= rate;
                excuteTime = Time.time;
                if (image.fillAmount <= 0)
                {
                    isStart = false;
                    gameObject.SetActive(false);
                }
            }
        }

    }
}
