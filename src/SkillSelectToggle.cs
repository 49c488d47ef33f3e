/*
 * A press-and-hold toggle. Pointer down tints the background, enlarges the icon by a tenth and
 * calls onSelected with Tag. Pointer up restores the tint and icon scale and calls onRelease.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class SkillSelectToggle : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
{

    public int Tag;

    private Image _image;

    private bool _isSelected;

    public Image icon;

    public Action<int> onSelected;

    public Action onRelease;

    // Use this for initialization
    void Start()
    {
        // Start must run before the first pointer event, since both handlers use _image.
        _image = GetComponent<Image>();
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        _image.color = ColorUtils.hexToColor("DBE2AEFF");
        _isSelected = true;
        icon.transform.localScale = new Vector3(1.1f, 1.1f);
        if (onSelected != null)
        {
            onSelected(Tag);
        }
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        _image.color = ColorUtils.hexToColor("0x3D3C2500");
        _isSelected = false;
        icon.transform.localScale = Vector3.one;
        if (onRelease != null)
        {
            onRelease();
        }
    }
}
