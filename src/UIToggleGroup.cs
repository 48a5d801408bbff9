using UnityEngine;
using UnityEngine.UI;

public class UIToggleGroup : MonoBehaviour
{
    public Toggle[] toggles;

    /// <summary>
    /// Turns the toggle at index on and every other one off.
    /// </summary>
    public void IsOn(int index)
    {
        for (int i = 0; i < toggles.Length; i++)
        {
            toggles[i].isOn = i == index;
        }
    }
}
