/*
 * Pans and zooms an orthographic camera over a background sprite, using mouse drag, the scroll
 * wheel, a one-finger drag or a two-finger pinch. Update only changes the fields x, y and size.
 * LateUpdate then writes size to the camera, clamps x and y through rePositon so the view stays
 * inside the background, and places the camera at z -10. UI panels set NeedCameraMove to false to
 * freeze input handling, while LateUpdate keeps applying the stored values.
 */
using UnityEngine;
using UnityEngine.EventSystems;
public class CameraManager : MonoBehaviour
{
    /// <summary>
    /// x and y hold the target camera centre in world units; Start seeds them from the transform.
    /// </summary>
    private float x;
    private float y;
    public GameObject bg;
    private Vector2 oldPosition1;
    private Vector2 oldPosition2;
    /// <summary>
    /// Set to true when a drag or pinch moves the camera, and cleared in LateUpdate when the left
    /// mouse button is released.
    /// </summary>
    public bool isMove;
    [System.NonSerialized]
    public float size = 5.5f;
    [System.NonSerialized]
    public float minSize = 2.5f;
    [System.NonSerialized]
    public float maxSize = 7.0f;
    /// <summary>
    ///是否需要移动摄像机
    /// </summary>
    public bool NeedCameraMove = true;
    // Use this for initialization
    void Start()
    {
        x = transform.position.x;
        y = transform.position.y;
    }
    // Update is called once per frame
    void Update()
    {
        //判断是否需要处理摄像机移动
        if (!NeedCameraMove)
            return;
        // Desktop drag works only while the left button is held and the pointer is not over a UI
        // element.
        if ((Application.platform == RuntimePlatform.WindowsEditor ||
               Application.platform == RuntimePlatform.OSXEditor ||
                Application.platform == RuntimePlatform.WindowsPlayer ||
                 Application.platform == RuntimePlatform.OSXPlayer) && Input.GetMouseButton(0))
        {

            bool isPointerOverGameObject = false;
            if (Application.platform == RuntimePlatform.WindowsEditor ||
                 Application.platform == RuntimePlatform.OSXEditor ||
                  Application.platform == RuntimePlatform.WindowsPlayer ||
                  Application.platform == RuntimePlatform.OSXPlayer)
                isPointerOverGameObject = !EventSystem.current.IsPointerOverGameObject();
            else
                isPointerOverGameObject = !EventSystem.current.IsPointerOverGameObject(Input.GetTouch(0).fingerId);
            if (isPointerOverGameObject)
            {

                if (Input.GetAxis("Mouse X") != 0 || Input.GetAxis("Mouse Y") != 0)
                {
                    // The two screen corners give the visible world rectangle, so width and height
                    // are the view's size in world units.
                    Vector3 fivePoint1 = gameObject.GetComponent<Camera>().ScreenToWorldPoint(new Vector3(0, 0));//获取屏幕左下角5米远的点的世界坐标；  
                    Vector3 fivePoint2 = gameObject.GetComponent<Camera>().ScreenToWorldPoint(new Vector3(Screen.width, Screen.height));//获取屏幕右上角5米远的点的世界坐标；  
                    float width = fivePoint2.x - fivePoint1.x;//根据屏幕坐标计算视角  
                    float height = fivePoint2.y - fivePoint1.y;
                    float spriteWidth = bg.GetComponent<SpriteRenderer>().bounds.size.x;
                    float spriteHeight = bg.GetComponent<SpriteRenderer>().bounds.size.y;
                    // Half the background size minus half the view size gives how far the centre
                    // may move. Example: a background 40 wide and a view 20 wide give bgWidth 10,
                    // so x stays within -10..10 and the view edge never passes the sprite edge.
                    float bgWidth = spriteWidth / 2.0f - width / 2.0f;
                    float bgHeight = spriteHeight / 2.0f - height / 2.0f;
                    // The camera moves opposite to the mouse so the scene follows the drag, and
                    // scaling by size makes panning faster when zoomed out. Example: Mouse X 2 at
                    // size 5.5 changes x by -0.275.
                    x -= Input.GetAxis("Mouse X") * 0.025f * size;
                    y -= Input.GetAxis("Mouse Y") * 0.025f * size;
                    // Any axis movement sets isMove here.
                    if (Input.GetAxis("Mouse X") != 0 || Input.GetAxis("Mouse Y") != 0)
                    {
                        isMove = true;
                    }
                    if (x < -bgWidth)
                    {
                        x = -bgWidth;
                    }
                    if (x > bgWidth)
                    {
                        x = bgWidth;
                    }
                    if (y < -bgHeight)
                    {
                        y = -bgHeight;
                    }
                    if (y > bgHeight)
                    {
                        y = bgHeight;
                    }
                }
            }
        }
        //鼠标滚动放大缩小摄像机  
        if (Input.GetAxis("Mouse ScrollWheel") < 0 && size <= maxSize)
        {
            size = Mathf.Clamp(size + 0.4f, minSize, maxSize);
        }
        if (Input.GetAxis("Mouse ScrollWheel") > 0 && size >= minSize)
        {
            size = Mathf.Clamp(size - 0.4f, minSize, maxSize);
        }
        /// <summary>
        /// 增加了对手机的支持，判断拖动屏幕通过改变摄像机的X和Y值，完成摄像机的摆动，与鼠标类似
        /// </summary>
        if (Input.touchCount == 1)
        {
            Touch touch = Input.GetTouch(0);
            if (touch.phase == TouchPhase.Moved)
            {
                bool isPointerOverGameObject = false;
                if (Application.platform == RuntimePlatform.WindowsEditor ||
                     Application.platform == RuntimePlatform.OSXEditor ||
                      Application.platform == RuntimePlatform.WindowsPlayer ||
                      Application.platform == RuntimePlatform.OSXPlayer)
                    isPointerOverGameObject = !EventSystem.current.IsPointerOverGameObject();
                else
                    isPointerOverGameObject = !EventSystem.current.IsPointerOverGameObject(Input.GetTouch(0).fingerId);
                if (isPointerOverGameObject)
                {
                   if (Input.GetAxis("Mouse X") != 0 || Input.GetAxis("Mouse Y") != 0)
                    {
                        isMove = true;
                        x -= Input.GetAxis("Mouse X") * 0.025f * size;
                        y -= Input.GetAxis("Mouse Y") * 0.025f * size;
                        rePositon(x, y);
                    }
                }
            }
        }
        // Pinch zoom needs both of the first two touches to be moving in the same frame.
        if (Input.touchCount > 1)
        {
            // 如果有两个触点 则开始计算 

            Touch touchOne = Input.GetTouch(0);

            if (touchOne.phase == TouchPhase.Moved)
            {
                Touch touchTwo = Input.GetTouch(1);

                if (touchTwo.phase == TouchPhase.Moved)
                {

                    isMove = true;

                    // 保存触点位置 
                    Vector2 newPosition1 = Input.GetTouch(0).position;
                    Vector2 newPosition2 = Input.GetTouch(1).position;

                    // oldPosition1 and oldPosition2 start at zero, so the first pinch frame
                    // compares against a distance of zero and reads as spreading, zooming in one
                    // step.
                    if (isEnlarge(oldPosition1, oldPosition2, newPosition1, newPosition2))
                    {
                        //放大 
                        if (size > minSize)
                        {
                            size -= 0.4f;
                        }
                    }
                    else
                    {
                        //缩小 
                        if (size < maxSize)
                        {
                            size += 0.4f;
                        }
                    }
                    // 备份上一次触点位置，用于对比 
                    oldPosition1 = newPosition1;
                    oldPosition2 = newPosition2;
                }
            }
        }
    }
    /// <summary>
    /// 重新定位摄像机的位置
    /// </summary>
    /// <param name="newX"></param>
    /// <param name="newY"></param>
    void rePositon(float newX, float newY)
    {
        // Clamps the given centre to the background bounds for the current view and stores it in x
        // and y. When the view is larger than the background, bgWidth or bgHeight is negative, and
        // the two checks always leave the value at that negative bound: with bgWidth -3, x becomes
        // 3 and then -3.
        Vector3 fivePoint1 = gameObject.GetComponent<Camera>().ScreenToWorldPoint(new Vector3(0, 0));//获取屏幕左下角5米远的点的世界坐标；  
        Vector3 fivePoint2 = gameObject.GetComponent<Camera>().ScreenToWorldPoint(new Vector3(Screen.width, Screen.height));//获取屏幕右上角5米远的点的世界坐标；  
        float width = fivePoint2.x - fivePoint1.x;//根据屏幕坐标计算视角  
        float height = fivePoint2.y - fivePoint1.y;
        float spriteWidth = bg.GetComponent<SpriteRenderer>().bounds.size.x;
        float spriteHeight = bg.GetComponent<SpriteRenderer>().bounds.size.y;
        float bgWidth = spriteWidth / 2.0f - width / 2.0f;
        float bgHeight = spriteHeight / 2.0f - height / 2.0f;
        if (newX < -bgWidth)
        {
            newX = -bgWidth;
        }
        if (newX > bgWidth)
        {
            newX = bgWidth;
        }
        if (newY < -bgHeight)
        {
            newY = -bgHeight;
        }
        if (newY > bgHeight)
        {
            newY = bgHeight;
        }
        x = newX;
        y = newY;
    }
    /// <summary>
    /// 判断是不是放大视野
    /// </summary>
    /// <param name="oP1"></param>
    /// <param name="oP2"></param>
    /// <param name="nP1"></param>
    /// <param name="nP2"></param>
    /// <returns></returns>
    bool isEnlarge(Vector2 oP1, Vector2 oP2, Vector2 nP1, Vector2 nP2)
    { //函数传入上一次触点的位置与本次触点的位置计算出用户的手势 
        // A larger distance between the touches now than last time means spreading. Equal
        // distances return false, which zooms out.
        float leng1 = Mathf.Sqrt((oP1.x - oP2.x) * (oP1.x - oP2.x) + (oP1.y - oP2.y) * (oP1.y - oP2.y));
        float leng2 = Mathf.Sqrt((nP1.x - nP2.x) * (nP1.x - nP2.x) + (nP1.y - nP2.y) * (nP1.y - nP2.y));
        if (leng1 < leng2)
        { //放大手势 
            return true;
        }
        else
        { //缩小手势 
            return false;
        }
    }

    /// <summary>
    /// 实时重新定位摄像机的大小和位置
    /// </summary>
    void LateUpdate()
    {
        // Size is applied before rePositon so the bounds come from the new zoom; the clamping in
        // Update used the previous frame's view.
        Camera camera = gameObject.GetComponent<Camera>();
        camera.orthographicSize = size;
        rePositon(x, y);
        // Keeps the camera on a fixed z of -10, whatever z the transform had before.
        Vector3 posi = new Vector3(x, y, -10);
        transform.position = posi;
        if (Input.GetMouseButtonUp(0))
        {
            isMove = false;
        }
    }
}
