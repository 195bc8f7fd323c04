using UnityEngine.UI;

public class CustomSlider : Slider
{
    public int Value
    {
        get { return (int)value; }
        set { this.value = value; }
    }

    public void Init(float min, int max, int current)
    {
        wholeNumbers = true;
        minValue = min;
        maxValue = max;
        Value = current;
    }
}
