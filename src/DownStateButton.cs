/*
 * Adds a pressed-down flag to AnimatedNumberButton that is set on pointer down and cleared on
 * pointer up or exit, changing only while the button is interactable.
 */
using UnityEngine.UI;
using UnityEngine;
using TMPro;
using UnityEngine.EventSystems;

public class DownStateButton : AnimatedNumberButton, IPointerEnterHandler
{
    private bool _pressed;

    public override void OnPointerDown(PointerEventData eventData)
    {
        base.OnPointerDown(eventData);
        if (interactable)
            _pressed = true;
    }

    public override void OnPointerUp(PointerEventData eventData)
    {
        base.OnPointerUp(eventData);
        if (interactable)
            _pressed = false;
    }

    public override void OnPointerExit(PointerEventData eventData)
    {
        base.OnPointerExit(eventData);
        if (interactable)
            _pressed = false;
    }

    public bool IsPressedDown()
    {
        return _pressed;
    }

    void OnDisable()
    {
        // Cleared here so a button disabled mid-press reads as released when it is enabled again.
        _pressed = false;
    }

}
