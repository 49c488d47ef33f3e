/*
 * End-of-match results panel for the royale mode, with return, play-again and two share buttons. A
 * share click hides the UI, waits for the frame to finish rendering and captures the screen. It
 * then makes a 100 by 100 thumbnail, passes both PNGs to an Android plugin and shows the UI again.
 */
using BelvoTix;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using RangerNet;

/// <summary>
/// 大逃杀游戏结束后，数据显示面板
/// </summary>
public class RoyaleGameEndDataPanel : MonoBehaviourBase
{

    public Text txtTitle;
    public Text txtName;
    public Text txtJuxian;
    public Text txtDes;
    public Text txtRank;
    public Text txtKill;
    public Text txtGetGold;
    public Text txtGetStar;
    public Button btnCancel;
    public Button btnAgain;
    public Button btnShare1;
    public Button btnShare2;

    public GameObject uiPanel;

    private AndroidJavaClass unity;
    private AndroidJavaObject pluginObject;
    /// <summary>
    /// Java class whose static GetInstance is called with this object's name to get the plugin used
    /// for sharing.
    /// </summary>
    private string className = "com.belvotix.tankbattle2.MyPluginClass";


    // Use this for initialization
    void Start()
    {
        txtTitle.text = GameData.getText("23");

        btnCancel.transform.GetComponentInChildren<Text>().text = GameData.getText("118");
        btnAgain.transform.GetComponentInChildren<Text>().text = GameData.getText("119");
        // Play again is offered only when the custom room event is Battle.
        if (GlobalManager.CustomRoomEvent != CustomRoomEvent.Battle)
        {
            btnAgain.gameObject.SetActive(false);
        }
    }

    public void ButtonReturnClick()
    {
        GlobalManager.loadScene("Main");
        this.playSoundEffect("sound-ui-opera");
    }

    public void ButtonAgainClick()
    {
        GlobalManager.loadScene("Loading");
        this.playSoundEffect("sound-ui-opera");

    }

    /// <summary>
    /// 分享按钮回调
    /// </summary>
    /// <param name="type"></param>
    public void OnShareButtonClick(int type)
    {
        uiPanel.SetActive(false);
        Rect rect = new Rect(0, 0, Screen.width, Screen.height);
        // Type 1 shares to WXScene.WXSceneSession and type 2 to WXScene.WXSceneTimeline; other
        // values start no capture.
        if (type == 1)
            StartCoroutine(CaptureByRect(rect, WXScene.WXSceneSession));
        else if (type == 2)
            StartCoroutine(CaptureByRect(rect, WXScene.WXSceneTimeline));

    }

    IEnumerator CaptureByRect(Rect mRect, WXScene scene)
    {

        // Waiting for the end of the frame lets the frame without the UI panel finish rendering
        // before ReadPixels copies it.
        yield return new WaitForEndOfFrame();
        Texture2D mTexture = new Texture2D((int)mRect.width, (int)mRect.height, TextureFormat.RGB24, false);
        mTexture.ReadPixels(mRect, 0, 0);
        mTexture.Apply();

        byte[] originBytes = mTexture.EncodeToPNG();
        Texture2D thumbTexture = ScaleTexture(mTexture, 100, 100);
        byte[] thumbBytes = thumbTexture.EncodeToPNG();
        // Both textures are destroyed once encoded, since only the PNG bytes are passed on.
        Destroy(mTexture);
        Destroy(thumbTexture);

        pluginObject = new AndroidJavaClass(className).CallStatic<AndroidJavaObject>("GetInstance", gameObject.name);
        pluginObject.Call("ShareImage", (int)scene, originBytes, thumbBytes);

        uiPanel.SetActive(true);

    }

    Texture2D ScaleTexture(Texture2D source, int targetWidth, int targetHeight)
    {
        Texture2D result = new Texture2D(targetWidth, targetHeight, source.format, true);
        Color[] rpixels = result.GetPixels(0);
        // Each factor reduces to one over the target size, giving normalized sample steps. With a
        // 100 by 100 target, pixel index 250 is column 50, row 2, sampled at u 0.5 and v 0.02.
        float incX = ((float)1 / source.width) * ((float)source.width / targetWidth);
        float incY = ((float)1 / source.height) * ((float)source.height / targetHeight);
        for (int px = 0; px < rpixels.Length; px++)
        {
            rpixels[px] = source.GetPixelBilinear(incX * ((float)px % targetWidth), incY * Mathf.Floor(px / targetWidth));
        }
        result.SetPixels(rpixels, 0);
        result.Apply();
        return result;
    }



}
