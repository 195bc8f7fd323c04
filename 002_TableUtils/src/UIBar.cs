using UnityEngine;

public class UIBar : MonoBehaviour
{
    public UI_HPBar _hpBar;
    public UI_BuffList _buffList;

    private Hero _hero;

    public Hero Hero
    {
        get { return _hero; }
        set
        {
            _hero = value;
            _hpBar.Hero = value;
            ChangedHero();
        }
    }

    protected virtual void OnEnable()
    {
        ChangedHero();
    }

    protected virtual void ChangedHero()
    {
    }
}
