using UnityEngine;
using UnityEngine.UI;

// 영웅 UI 바의 생명력 막대: 영웅의 이름과 레벨, 남은 생명력을 보인다.
public class UI_HPBar : MonoBehaviour
{
    public Image _hp;
    public Text _hpText;
    public CustomText _nameText;

    private Hero _hero;

    public Hero Hero
    {
        get { return _hero; }
        set
        {
            _hero = value;
            if (_hero != null)
                _nameText.SetText(_hero.GetJSONData("Name").Value + " {Lv.}", _hero.Level);
        }
    }

    private void Update()
    {
        if (_hero == null) return;
        _hp.fillAmount = _hero.MaxHp > 0 ? (float)_hero.Hp / _hero.MaxHp : 0f;
        _hpText.text = _hero.Hp + "/" + _hero.MaxHp;
    }
}
