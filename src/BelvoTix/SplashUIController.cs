/*
 * Drives the splash screen. On Start it makes sure the sound and music objects exist, restores or
 * generates the player name and flag, and initializes user data. On first launch it also records
 * the system language. It then picks the logo, sets the label texts, applies mixer volumes from
 * saved settings and initializes ads. UI buttons later call the public methods to reroll the name,
 * open the flag panel or the privacy page, or move on to the training or main scene once the
 * privacy toggle is on.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using UnityEngine.Audio;
using UnityEngine.Advertisements;

namespace BelvoTix
{
    public class SplashUIController : MonoBehaviourBase
    {

        private const string PrivacyPolicyEnglish = "http://privacy.example/privacy/en.html";
        private const string PrivacyPolicyChinese = "http://privacy.example/privacy/cn.html";

        public AudioClip bgmClip;
        public GameObject soundSprite;
        public GameObject musicSprite;
        public GameObject flagPanel;
        public GameObject logoImage;
        public Button btnFlag;
        public SceneFader sceneFader;
        public InputField inputField;
        public Button btnStart;
        public Toggle toglePrivacy;
        public Button btnPrivacy;

        [SerializeField]
        protected AudioMixer m_AudioMixer;                               // Reference to the main mixer in the project.
        [SerializeField]
        protected string m_MusicVolume = "MusicVolume";                     // Reference to the exposed volume parameter from the main mixer for music.
        [SerializeField]
        protected string m_SfxVolume = "SFXVolume";                         // Reference to the exposed volume parameter from the main mixer for sound effects.
        [SerializeField]
        protected string m_MasterVolume = "MasterVolume";                   // Reference to the exposed volume parameter from the main mixer for overall volume.

        protected virtual void Start()
        {

            // Sound and music objects are looked up by tag, so a new one is instantiated only when
            // no tagged object exists yet. Returning to this scene then adds no second copy while
            // the earlier one is still present.
            var sound = GameObject.FindGameObjectWithTag("Sound");
            if (sound == null)
            {
                Instantiate(soundSprite);
            }

            var music = GameObject.FindGameObjectWithTag("Music");
            if (music == null)
            {
                Instantiate(musicSprite);
            }

            // The name is read from PlayerPrefs first. A generated name is written back at once,
            // so the same one appears on the next launch even if the player never presses start.
            string name;
            if (PlayerPrefs.HasKey(GlobalManager.playerNamePrefKey))
            {
                name = PlayerPrefs.GetString(GlobalManager.playerNamePrefKey);
                inputField.text = name;
            }
            else
            {
                inputField.text = NameUtils.getRandomChineseName("All");
                PlayerPrefs.SetString(GlobalManager.playerNamePrefKey, inputField.text);
            }

            // User data must be initialized before getUserData below reads it.
            GameData.initUserData();


            var userData = GlobalManager.getUserData();
            // IsStart of 0 marks the first launch. The system language is stored as the player's
            // language, and IsStart is set to 1 and saved, so later launches keep whatever
            // language is stored.
            if (userData.IsStart == 0)
            {
                var language = LanguageUtils.GetSystemLanguage();
                userData.Language = (int)language;
                userData.IsStart = 1;
                GlobalManager.saveUserData(userData);

                this.toglePrivacy.isOn = true;
            }
            else
            {
                this.toglePrivacy.isOn = true;
            }
           
            // The stored language decides the logo: English gets the English logo, and every other
            // language gets the Chinese one.
            GlobalManager.language = (Language)userData.Language;
            if (GlobalManager.language == Language.English)
            {
                logoImage.GetComponent<Image>().sprite = Resources.Load<Sprite>("Graphics/ui-logo-en");
            }
            else
            {
                logoImage.GetComponent<Image>().sprite = Resources.Load<Sprite>("Graphics/ui-logo-chinese");
            }
            playBackGroundMusic(bgmClip);
            // InitAudio runs after the music starts and sets the mixer groups from the saved
            // IsMusic and IsSound flags.
            InitAudio();
              
            // Keeps the device screen from dimming or locking while the game runs.
            Screen.sleepTimeout = SleepTimeout.NeverSleep;
            // Button and toggle captions come from text IDs, each written into a child named Text
            // or Label.
            btnStart.transform.Find("Text").GetComponent<Text>().text = GameData.getText("21");
            toglePrivacy.transform.Find("Label").GetComponent<Text>().text = GameData.getText("90");
            btnPrivacy.transform.Find("Text").GetComponent<Text>().text = GameData.getText("91");

			// Ads are initialized with the Android game ID on Android and in the macOS editor, and
			// with the iOS ID on iPhone. On any other platform they are not initialized.
			if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.OSXEditor) {
							
				Advertisement.Initialize ("YOUR_ANDROID_GAME_ID");
							} else {
                if (Application.platform == RuntimePlatform.IPhonePlayer)
                {
                   
                    Advertisement.Initialize("YOUR_IOS_GAME_ID");
                }
							}


            // The flag sprite is loaded from Graphics/Flags by the stored image name. With none
            // stored, the default flag is shown and its name saved.
            if (PlayerPrefs.HasKey(GlobalManager.playerImagePrefKey))
            {
                var imageName = PlayerPrefs.GetString(GlobalManager.playerImagePrefKey);
                btnFlag.GetComponent<Image>().sprite = Resources.Load<Sprite>("Graphics/Flags/" + imageName);
            }
            else
            {
                btnFlag.GetComponent<Image>().sprite = Resources.Load<Sprite>("Graphics/Flags/Olimpic-Movement");
                PlayerPrefs.SetString(GlobalManager.playerImagePrefKey, "Olimpic-Movement");
            }
        }

        /// <summary>
        /// A flag of 0 means off and any other value means on. -80 dB is the mixer's floor and
        /// silences a group; enabled music plays at 0 dB and enabled effects slightly lower at -2
        /// dB.
        /// </summary>
        public void InitAudio()
        {
            var userData = GlobalManager.getUserData();
            if (userData.IsMusic == 0)
            {
                this.m_AudioMixer.SetFloat(this.m_MusicVolume, -80f);
            }
            else
            {
                this.m_AudioMixer.SetFloat(this.m_MusicVolume, 0f);
            }

            if (userData.IsSound == 0)
            {
                this.m_AudioMixer.SetFloat(this.m_SfxVolume, -80f);
            }
            else
            {
                this.m_AudioMixer.SetFloat(this.m_SfxVolume, -2f);
            }
        }

        protected virtual void Update()
        {

        }

        /// <summary>
        /// Nothing advances unless the privacy toggle is on; otherwise a tip is shown instead. The
        /// click sound plays in either case.
        /// </summary>
        public void ProgressToNextScene()
        {
            if (this.toglePrivacy.isOn)
            {
                var userData = GlobalManager.getUserData();
                // The trimmed name is written to user data and PlayerPrefs only when it differs
                // from the stored one. For example, typing "Li " when "Li" is stored writes
                // nothing.
                if (userData.Name != inputField.text.Trim())
                {
                    userData.Name = inputField.text.Trim();
                    GlobalManager.saveUserData(userData);
                    PlayerPrefs.SetString(GlobalManager.playerNamePrefKey, userData.Name);
                }

                // MainGuided of 0 routes the player through the Loading scene into Training, with
                // the target scene name and mode set for the loader. Once MainGuided is 1, the
                // start button fades straight to Main.
                if (userData.MainGuided == 0)
                {
                    GlobalManager.loadingSceneName = "Training";
                    sceneFader.FadeTo("Loading");
                    GlobalManager.modeCategory = ModeCategory.Training;
                    userData.MainGuided = 1;
                }
                else
                {
                    sceneFader.FadeTo("Main");
                }
            }
            else
            {
              ShowTips(GameData.getText("92"));
            }
            playSoundEffect("sound-ui-opera");
        }

       
        /// <summary>
        /// Rerolls the name field only; the new name is stored later by ProgressToNextScene.
        /// </summary>
        public void ChangeName()
        {
            inputField.text = NameUtils.getRandomChineseName("All");
            playSoundEffect("sound-ui-opera");
        }

        public void ShowFlagPanel()
        {
            flagPanel.GetComponent<UIPanelBase>().Show();
            playSoundEffect("sound-ui-opera");
        }

        /// <summary>
        /// Both simplified and traditional Chinese open the Chinese page, and any other language
        /// opens the English one.
        /// </summary>
        public void PrivacyPolicyClick()
        {
            if (GlobalManager.language == Language.ChineseSimplified || GlobalManager.language == Language.ChineseTraditional)
            {
                Application.OpenURL(SplashUIController.PrivacyPolicyChinese);
            }
            else
            {
                Application.OpenURL(SplashUIController.PrivacyPolicyEnglish);
            }
        }
    }
}
