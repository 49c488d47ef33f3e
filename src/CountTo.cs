/*
 * Animates a Text counting up from 1 to a target, one step per frame, once countTo has been
 * called.
 */
using UnityEngine;
using UnityEngine.UI;
public class CountTo : MonoBehaviour {
    public Text text;
    public int target = 100;
    public int step = 1;
    private int start = 1;
    private bool startRun;
    /// <summary>
    /// 计数
    /// </summary>
    /// <param name="target"></param>
    public void countTo(int target)
    {
        this.target = target;
        startRun = true;
    }

	// Update is called once per frame
	void Update () {
        if (startRun == true)
        {
            // Example: target 10 with step 3 shows 1, 4, 7, then 10, and stops. start is never
            // reset, so a later call carries on from where the last count ended.
            if (start < target)
            {
                text.text = start.ToString();
                start += step;
            }
            else
            {
                text.text = target.ToString();
                startRun = false;
            }
        }      
	}
}
