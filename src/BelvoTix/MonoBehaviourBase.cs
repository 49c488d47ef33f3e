/*
 * Shared base for scripts that play sounds and show UI messages. The sound helpers look up the
 * object tagged Sound or Music on every call, put a clip on its AudioSource and play it, replacing
 * any clip already playing there; they do nothing when the tagged object is absent. The message
 * helpers load prefabs from Resources and parent them under the object named UI, doing nothing if
 * it is missing. The confirm dialog is created once per component and then reused, and kill
 * announcements take their sounds from the clips array.
 */
using UnityEngine;
using UnityEngine.UI;
namespace BelvoTix
{
    public class MonoBehaviourBase : MonoBehaviour
    {

        public const float MAX_SIZE = 25;
        public const float MIN_SIZE = 18;

        /// <summary>
        /// ShowKillTips indexes these by category: 0 ShutDown, 1 FirstBlood, 2 DoubleKill, 3
        /// TripleKill, 4 Unstoppable. The array needs at least five entries, or those cases throw.
        /// </summary>
        public AudioClip[] clips;

        /// <summary>
        /// The first ShowConifrmPanel call on this instance creates the dialog, and later calls
        /// reuse it.
        /// </summary>
        private ConfirmPanel confirmPanel;

        /// <summary>
        /// 播放声音
        /// </summary>
        /// <param name="soundName"></param>
        public void playSoundEffect(string soundName)
        {
            GameObject SoundGameObject = GameObject.FindGameObjectWithTag("Sound");
            if (SoundGameObject != null)
            {
                AudioSource soundSource = SoundGameObject.GetComponent<AudioSource>();
                // The clip is loaded from the Resources path Sounds/ plus soundName on every call.
                AudioClip clip = Resources.Load<AudioClip>("Sounds/" + soundName);
                soundSource.clip = clip;
                soundSource.Play();
            }
        }
        /// <summary>
        /// 播放声音：{重载的方法}
        /// </summary>
        /// <param name="clip"></param>
        public void playSoundEffect(AudioClip clip)
        {
            GameObject SoundGameObject = GameObject.FindGameObjectWithTag("Sound");
            if (SoundGameObject != null)
            {
                AudioSource soundSource = SoundGameObject.GetComponent<AudioSource>();
                soundSource.clip = clip;
                soundSource.Play();
            }
        }

        /// <summary>
        /// 播放音效
        /// </summary>
        /// <param name="source"></param>
        /// <param name="clip"></param>
        public void playSoundEffect(AudioSource source, AudioClip clip)
        {
            // This overload plays on the given source, so unlike the others it does not depend on
            // the Sound tag.
            source.clip = clip;
            source.Play();
        }
        /// <summary>
        ///播放背景音乐
        /// </summary>
        public void playBackGroundMusic(AudioClip clip)
        {
            GameObject musicObject = GameObject.FindGameObjectWithTag("Music");
            if (musicObject != null)
            {
                AudioSource source = musicObject.GetComponent<AudioSource>();
                source.clip = clip;
                source.Play();
            }
        }

        /// <summary>
        /// 停止播放背景音乐
        /// </summary>
        public void stopBackGroundMusic()
        {
            GameObject musicObject = GameObject.FindGameObjectWithTag("Music");
            if (musicObject != null)
            {
                AudioSource source = musicObject.GetComponent<AudioSource>();
                source.Stop();
            }
        }


        public void ShowTips(string text)
        {
            // Removes one existing object tagged Tips before creating the new one.
            GameObject tips_present = GameObject.FindGameObjectWithTag("Tips");
            if (tips_present != null)
            {
                Destroy(tips_present);
            }

            GameObject canvas = GameObject.Find("UI");
            if (canvas != null)
            {
                Object prefab = Resources.Load("Prefabs/Tips");
                GameObject tipsBtn = Instantiate(prefab, Vector3.zero, Quaternion.identity) as GameObject;
                // Passing false keeps the prefab's local layout under the canvas instead of its
                // world position.
                tipsBtn.transform.SetParent(canvas.transform, false);
                tipsBtn.GetComponentInChildren<Text>().text = text;
            }
        }

        public void ShowConifrmPanel(string content, ConfirmHandleDelegate okEventHanel, ConfirmHandleDelegate cancelEventHanel, bool canClose)
        {
            GameObject ui = GameObject.Find("UI");
            if (ui != null)
            {
                if (confirmPanel == null)
                {
                    GameObject confirmPrefab = Resources.Load<GameObject>("Prefabs/ConfirmWindow");
                    GameObject go = Instantiate<GameObject>(confirmPrefab);
                    go.transform.SetParent(ui.transform, false);
                    // Zero offsets make the dialog's rect match its anchors.
                    go.GetComponent<RectTransform>().offsetMax = new Vector2(0, 0);
                    go.GetComponent<RectTransform>().offsetMin = new Vector2(0, 0);
                    go.transform.localScale = new Vector2(1, 1);
                    confirmPanel = go.GetComponent<ConfirmPanel>();
                }
                // The content and both handlers are set on every call, so a reused dialog drops
                // the handlers from the previous call.
                confirmPanel.txtContent.text = content;
                confirmPanel.okEventHandel = okEventHanel;
                confirmPanel.cancelEventHandel = cancelEventHanel;
                // canClose only shows or hides the cancel button.
                if (canClose)
                {
                    confirmPanel.btnCancel.gameObject.SetActive(true);
                }
                else
                {
                    confirmPanel.btnCancel.gameObject.SetActive(false);
                }
                confirmPanel.Show();
            }         
        }

        public void ShowKillTips(string attackName,string tartgetName, KillCategory killCategory)
        {
            GameObject canvas = GameObject.Find("UI");
            if (canvas != null)
            {
                Object prefab = Resources.Load("Prefabs/KillTips");
                GameObject tipsBtn = Instantiate(prefab, Vector3.zero, Quaternion.identity) as GameObject;
                tipsBtn.transform.SetParent(canvas.transform, false);
                // The label text comes from key "45" for every category; the category only chooses
                // which sound plays.
                string killCategoryString = GameData.getText("45");
                switch (killCategory)
                {
                    case KillCategory.ShutDown:
                        if (clips[0] != null)
                        {
                            playSoundEffect(clips[0]);
                        }
                        break;
                    case KillCategory.FirstBlood:
                        if (clips[1] != null)
                        {
                            playSoundEffect(clips[1]);
                        }
                        break;
                    case KillCategory.DoubleKill:
                        if (clips[2] != null)
                        {
                            playSoundEffect(clips[2]);
                        }
                        break;
                    case KillCategory.TripleKill:
                        if (clips[3] != null)
                        {
                            playSoundEffect(clips[3]);
                        }
                        break;
                    case KillCategory.Unstoppable:
                        if (clips[4] != null)
                        {
                            playSoundEffect(clips[4]);
                        }
                        break;
                    default:
                        break;
                }
                // The placeholders appear in the order attacker, label, target, so {2} is the
                // label, wrapped in a cyan colour tag.
                tipsBtn.GetComponentInChildren<Text>().text = string.Format("{0} <color=#00ffffff>{2}</color> {1}", attackName, tartgetName,killCategoryString);
                // Each announcement removes itself after 2.7 seconds, and nothing clears earlier
                // ones first, so several can be on screen at once.
                Destroy(tipsBtn.gameObject, 2.7f);
            }
        }

        private string getKillCategoryString(KillCategory killCategory)
        {
            // Returns the enum name for the five listed categories and an empty string for any
            // other value.
            switch (killCategory)
            {
                case KillCategory.ShutDown:                  
                    return killCategory.ToString();
                case KillCategory.FirstBlood:                
                    return killCategory.ToString();
                case KillCategory.DoubleKill:                  
                    return killCategory.ToString();
                case KillCategory.TripleKill:                
                    return killCategory.ToString();
                case KillCategory.Unstoppable:                  
                    return killCategory.ToString();                                 
                default:
                    break;
            }
            return string.Empty;
        }

    }

}
