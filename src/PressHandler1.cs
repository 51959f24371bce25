/*
 * Raises OnPress as soon as a pointer goes down on this object, rather than on release.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;


public class PressHandler1 : MonoBehaviour, IPointerDownHandler
{
    [System.Serializable]
    public class ButtonPressEvent : UnityEvent { }
    public ButtonPressEvent OnPress = new ButtonPressEvent();


    public void OnPointerDown(PointerEventData eventData)
    {
        OnPress.Invoke();
    }
}
