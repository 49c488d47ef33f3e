/*
 * Points a marker at an off-screen target. Update hides it by zero scale while the player or
 * target is missing or the target projects inside the screen. Otherwise it turns the marker toward
 * the target's ground direction and places it on an ellipse or rectangle inset 50 pixels from the
 * screen edges. SetTarget keeps the candidate nearest the player only when it lies beyond range.
 */
using UnityEngine;
using System.Collections.Generic;

public class Beacon : MonoBehaviour {
    [System.NonSerialized]
    public Transform player;
    [System.NonSerialized]
    public Transform target;
    [System.NonSerialized]
    List<GameObject> targetList = new List<GameObject>();
    public float range = 5;
    public BeaconMoveType beaconMoveType;
    float width;
    float height;


    public void SetTarget()
    {
        if (targetList.Count > 0)
        {
            // Sorts the list in place, nearest first. Player must be set whenever the list has
            // entries, and an empty list leaves target unchanged.
            targetList.Sort(delegate(GameObject a, GameObject b)
            {
                float A = Vector3.Distance(a.transform.position, player.position);
                float B = Vector3.Distance(b.transform.position, player.position);
                return A.CompareTo(B);
            });

            float distance = Vector3.Distance(targetList[0].transform.position, player.position);


            // With range 5, a nearest candidate at 3 units clears target, which hides the beacon,
            // while one at 8 units becomes target.
            if (distance > range)
                target = targetList[0].transform;
            else
                target = null;

        }
    }


    void Start()
    {
        // Screen.width is an int, so the halving truncates before the 50-pixel margin is taken
        // off: 1920x1080 gives width 910 and height 490.
        width = Screen.width / 2 - 50;
        height = Screen.height / 2 - 50;
    }

    // Update is called once per frame
    void Update()
    {
        if (player == null || target == null)
        {
            transform.localScale = Vector3.zero;
            return;
        }
        transform.localScale = Vector3.one;
        Vector2 viewPort = Camera.main.WorldToScreenPoint(target.position);
        if (viewPort.x < 0 || viewPort.x > Screen.width || viewPort.y > Screen.height || viewPort.y < 0)
        {

            Vector3 fromVector = (target.position - player.position).normalized;
            fromVector.y = 0;
            // This normalizes to about (0.866, 0, 0.5). An angle of 0 to it places the beacon at
            // top centre, and 180 places it at bottom centre.
            Vector3 toVector = new Vector3(Mathf.Sin(Mathf.PI / 3) * 2, 0, 1).normalized;


            float dot = Vector3.Dot(fromVector, toVector);
            float angleBetween = Mathf.Acos(dot) * Mathf.Rad2Deg;
            Vector3 cross = Vector3.Cross(fromVector, toVector);


            // Acos gives NaN when rounding pushes dot past ±1, and such frames keep the last
            // rotation and position.
            if (!float.IsNaN(angleBetween))
            {
                transform.rotation = Quaternion.Euler(new Vector3(0, 0, angleBetween * (cross.y > 0 ? 1 : -1)));
                Vector3 targetpos = Vector3.zero;



                if (angleBetween == 0)
                    targetpos = new Vector3(0, height, 0);
                else if (angleBetween == 180)
                    targetpos = new Vector3(0, -height, 0);
                else
                {
                    //斜率  
                    float k = Mathf.Tan(angleBetween * Mathf.Deg2Rad);
                    k = Mathf.Abs(k);

                    switch (beaconMoveType)
                    {
                        //椭圆轨迹
                        case BeaconMoveType.Rllipse:

                            // The ray x = k·y meets the ellipse whose half-axes are width and
                            // height; with 910 and 490 and k = 1 this is about (431, 431). An
                            // angle above 90 flips y into the lower half, and a positive cross.y
                            // flips x to the left.
                            targetpos.y = (width * height) / Mathf.Sqrt((width * width + height * height * k * k));
                            targetpos.x = targetpos.y * k;

                            if (angleBetween > 90)
                                targetpos.y = -targetpos.y;

                            if (cross.y > 0)
                                targetpos.x = -targetpos.x;
                            break;
                        //正常轨迹
                        case BeaconMoveType.Normal:
                            // The point lies on the top edge while height·k stays within width,
                            // else on the side edge at y = width/k. With 910 and 490, k = 1 gives
                            // (490, 490), and k ≈ 5.67 (80°) gives (910, about 160).
                            targetpos.x = height * k;

                            if (targetpos.x > -width && targetpos.x < width)
                                targetpos.y = height;
                            else
                            {
                                targetpos.x = width;

                                if (k != 0)
                                    targetpos.y = targetpos.x / k;
                            }

                            if (angleBetween > 90)
                                targetpos.y = -targetpos.y;

                            if (cross.y > 0)
                                targetpos.x = -targetpos.x;

                            break;
                    }
                }
                transform.localPosition = targetpos;
            }
        }
        else
            transform.localScale = Vector3.zero;
    }
}
