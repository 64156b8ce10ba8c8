/*
 * Receives drag and pointer-up events for a shop panel; on each drag it converts the pointer's
 * screen position into content's local space, using the enter camera or else the press camera.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class ShopScrollRect : MonoBehaviour, IDragHandler, IPointerUpHandler
{
    #region Inspector

    public RectTransform content;

    #endregion Inspector

    #region EventSystems

    public void OnDrag( PointerEventData eventData )
    {
        Vector2 localPoint;
        RectTransformUtility.ScreenPointToLocalPointInRectangle( content, eventData.position, eventData.enterEventCamera ?? eventData.pressEventCamera, out localPoint );
    }

    public void OnPointerUp( PointerEventData eventData ) { }

    #endregion EventSystems
}
