/*
 * Shows the raid token count over its cap, redrawn on each RaidToken change while enabled.
 */
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using UniRx;

public class RaidTokenInfo : MonoBehaviour
{
    public Text _text;

    void OnEnable()
    {
        MonoBehaviourSingleton<MyAccountInfo>.Instance.RaidToken
            .TakeUntilDisable(this)
            .Subscribe(raidToken =>
            {
                StringBuilder sb = new StringBuilder();
                // The cap is RaidTokenMax when that config value is nonzero, otherwise
                // RaidPointMax; with RaidTokenMax 0, RaidPointMax 500 and 120 tokens, it shows 120
                // over 500, both formatted by Util.toGN.
                if (TableUtils.Tables.UserConfigInfo.GetInt("RaidTokenMax") != 0)
                {
                    sb.AppendFormat("{0}<color=#A7A29CFF>/{1}</color>", Util.toGN(raidToken), Util.toGN(TableUtils.Tables.UserConfigInfo.GetInt("RaidTokenMax")));
                }
                else
                {
                    sb.AppendFormat("{0}<color=#A7A29CFF>/{1}</color>", Util.toGN(raidToken), Util.toGN(TableUtils.Tables.UserConfigInfo.GetInt("RaidPointMax")));
                }
                
                _text.text = sb.ToString();
            })
            .AddTo(this);
    }
}
