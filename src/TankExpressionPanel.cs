using UnityEngine;

public class TankExpressionPanel : MonoBehaviour
{

    [System.NonSerialized]
    public float showTime;

    // Update is called once per frame
    void Update()
    {
        if (Time.time - showTime > 5.0f)
        {
            this.gameObject.SetActive(false);
        }
    }
}
