using UnityEngine;
using UnityEngine.UI;

public class GreetingScript : MonoBehaviour
{
    public CustomText ScriptText;

    public void Init(string place, string situation)
    {
        ScriptText.SetText("{Greeting_" + place + "_" + situation + "}");
    }
}
