/*
 * Boss bar that shows the hero's Name from its JSON data; a null Hero leaves the previous name in
 * place.
 */
using UnityEngine;
using UnityEngine.UI;

public class BossUIBar:UIBar
{
    public Text _name;

    protected override void ChangedHero()
    {
        if(null != Hero)
        {
            _name.text = Hero.GetJSONData("Name").Value;
        }
    }
}
