/*
 * Fills the flag picker with one FlagImage per sprite in Resources Graphics/Flags and gives each
 * one a reference back to this panel so a click can close it. The close button label is localized
 * with text 15.
 */
using UnityEngine;
using UnityEngine.UI;

namespace BelvoTix
{
    public class FlagPanel : MonoBehaviour
    {
        public GameObject flagImagePrefabs;
        public GameObject content;

        public Button btnClose;

        void Start()
        {
            // User Image
            //添加按钮到面板上
            Sprite[] userImage = Resources.LoadAll<Sprite>("Graphics/Flags");
            foreach (Sprite sprite in userImage)
            {
                GameObject go = Instantiate(flagImagePrefabs, content.transform);

                FlagImage fb = go.GetComponent<FlagImage>();
                fb.flagImage.sprite = sprite;
                fb.flagPanel = gameObject;
            }

            btnClose.transform.Find("Text").GetComponent<Text>().text = GameData.getText("15");

        }

        void Update()
        {

        }
    }
}
