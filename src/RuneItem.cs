/*
 * One rune slot that reports clicks with its Index through onRuneClicked and shows one of three
 * looks set by SetData.
 */
using UnityEngine;
using UnityEngine.UI;

public class RuneItem : MonoBehaviour
{

    public Image runeImage;

    public Image lockImage;

    public Image emptyImage;

    /// <summary>
    /// 符文被点击
    /// </summary>
    public System.Action<int> onRuneClicked;

    public int Index;

    public void onRuneItemClicked()
    {
        if (onRuneClicked != null)
            onRuneClicked(Index);
    }

    /// <summary>
    /// Locked shows only the lock image. Unlocked with an image path loads that sprite from
    /// Resources and shows it. Unlocked with a null or empty path shows the empty-slot image.
    /// </summary>
    public void SetData(bool isUnlocked, string runeImagePath)
    {
        if (isUnlocked)
        {
            lockImage.gameObject.SetActive(false);
            if (!string.IsNullOrEmpty(runeImagePath))
            {
                emptyImage.gameObject.SetActive(false);
                runeImage.gameObject.SetActive(true);
                runeImage.sprite = Resources.Load<Sprite>(runeImagePath);
            }
            else
            {
                runeImage.gameObject.SetActive(false);
                emptyImage.gameObject.SetActive(true);
            }
        }
        else
        {
            lockImage.gameObject.SetActive(true);
            runeImage.gameObject.SetActive(false);
            emptyImage.gameObject.SetActive(false);
        }
    }
}
