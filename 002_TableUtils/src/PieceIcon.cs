/*
 * Shows a piece's icon. Init looks up the piece's combination-system record through the piece info
 * JSON and passes its ResultProperty to the nested PropertyIcon, hiding that icon when no index is
 * given. While this component is enabled, clicks on Button show a piece tooltip, but only when
 * EnableClickTooltip is true.
 */
using UnityEngine;
using UnityEngine.UI;
using UniRx;

public class PieceIcon : MonoBehaviour
{
    public PropertyIcon PropertyIcon_;
    public Button Button;

    private bool _EnableClickTooltip;
    public bool EnableClickTooltip
    {
        get { return _EnableClickTooltip; }
        set
        {
            _EnableClickTooltip = value;
            if (_EnableClickTooltip)
            {
                // Button must be assigned before this setter runs, or it throws a
                // NullReferenceException.
                Button.enabled = true;
            }
            else
            {
                Button.enabled = false;
            }
        }
    }

    public string PieceIndex { get; set; }
    public string AssetName { get; set; }

    void OnEnable()
    {

        // TakeUntilDisable ends this subscription on disable, so each OnEnable adds exactly one
        // live click handler instead of stacking duplicates.
        Button.OnClickAsObservable()
            .TakeUntilDisable(this)
            .Subscribe(_ => 
            {
                
                if (EnableClickTooltip)
                {
                    MonoBehaviourSingleton<TooltipManager>.Instance.DisplayTooltipPiece(PieceIndex, this.gameObject, false);
                }
                
            })
            .AddTo(this);
    }

    public void Init(string pieceIndex)
    {
        PieceIndex = pieceIndex;
        // A null or empty index is still stored in PieceIndex, so an enabled tooltip click would
        // pass it on unchanged.
        if (!System.String.IsNullOrEmpty(pieceIndex))
        {
            var temSJson = JSONManager.GetSJObject(MyEnum.SJFileName.PieceInfo);

            string combinationSystemIndex = temSJson[pieceIndex]["CombinationSystemIndex"].Value;
            var combinationSystemJson = TableUtils.Tables.CombinationSystemInfo.Get(combinationSystemIndex);
            PropertyIcon_.EnableClickTooltip = false;
            PropertyIcon_.InitByRewardJSON(combinationSystemJson["ResultProperty"], MyEnum.RareEffectType.Default);
        }
        else
        {
            PropertyIcon_.SetActive(false);
        }
    }
}
