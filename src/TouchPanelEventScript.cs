using UnityEngine;
using UnityEngine.EventSystems;

public class TouchPanelEventScript : EventTrigger
{
    /// <summary>
    /// For call function when click on gui
    /// </summary>
    /// <param name="data"></param>
    public override void OnPointerDown(PointerEventData data)
    {
        // Any press on the panel is passed to the player as a touch.
        MapRegenaration.instance.player.TouchHandle();
    }
}
