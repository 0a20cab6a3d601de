// Stand-in for the Unity Community Wiki "ColorPicker" script: no OnGUI drawing here; the host opens the picker and picks a
// colour through Open/Pick, and the picker messages its receiver (OnGetColor(ColorPicker) / OnSetColor(Color)) as the script does.
using UnityEngine;

public class ColorPicker : MonoBehaviour
{
    public string Title = "Color Picker";
    public GameObject receiver;

    public Color SelectedColor { get; private set; }

    public void SetColor(Color color)
    {
        SelectedColor = color;
    }

    /// <summary>Opening the picker asks the receiver for the current colour.</summary>
    public void Open()
    {
        receiver.SendMessage("OnGetColor", this);
    }

    /// <summary>Picking a colour stores it and sends it to the receiver.</summary>
    public void Pick(Color color)
    {
        SetColor(color);
        receiver.SendMessage("OnSetColor", color);
    }
}
