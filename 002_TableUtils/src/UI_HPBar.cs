using UnityEngine;
using UnityEngine.UI;

public class UI_HPBar : MonoBehaviour
{
    public Image _hp;
    public Text _hpText;

    public Hero Hero { get; set; }
}
