/*
 * Holds references to one selectable rune's image, count, description, and select and unequip
 * buttons.
 */
using UnityEngine;
using UnityEngine.UI;

public class RuneSelectItem : MonoBehaviour
{

    public Image runeImage;

    public Text countText;

    public Text descText;

    public Button selectButton;

    public Button unequipButton;
}
