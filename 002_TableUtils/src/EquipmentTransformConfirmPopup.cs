/*
 * Shows a confirmation popup for turning an owned equipment piece into the equipment with another
 * table index, at a configured ancient gem cost. ApplyData reads the source equipment JSON from
 * _data[0] and the target index from _data[1], draws the before and after icons and names, and
 * wires both buttons. Pressing the cost button sends the transform request. On a response it shows
 * a reward popup listing a copy of the source info, closes three panel layers, and opens
 * EquipmentInfoPopup through the reward popup's callback.
 */
using SimpleJSON;
using UnityEngine;
using UnityEngine.UI;
using UniRx;

public class EquipmentTransformConfirmPopup : PopupBase
{
	public PrefabAttacher EquipmentIconAttacher_Before;
	public PrefabAttacher PropertyNameLayoutAttacher_Before;
	public PrefabAttacher EquipmentIconAttacher_After;
	public PrefabAttacher PropertyNameLayoutAttacher_After;

	public ExtendButton CancelButton;
	public PrefabAttacher CostButtonAttacher;

	private JSONNode _jSourceEquipmentInfo;
	private string _targetEquipmentIndex;

	protected override void Awake()
	{
		base.Awake();
	}

	protected override void ApplyData()
	{
		base.ApplyData();

		_jSourceEquipmentInfo = (JSONNode)_data[0];
		_targetEquipmentIndex = (string)_data[1];

		UpdateUI();

		// Subscriptions made in ApplyData last until the popup is destroyed, not merely disabled.
		CostButtonAttacher.Get<CostButton>().OnClickAsObservable()
			.TakeUntilDestroy(this)
			.Subscribe(_ =>
			{
				MonoBehaviourSingleton<HTTPNetworkManager>.Instance.EquipmentTransform_AsObservable(_jSourceEquipmentInfo["Id"].Value, _targetEquipmentIndex)
					.Subscribe(info =>
					{
						System.Action cb = () =>
						{
							var parameters = new object[] { null, _jSourceEquipmentInfo };
							MonoBehaviourSingleton<DialogManager>.Instance.CreatePopup("EquipmentInfoPopup", "{Equipment_WindowTitle_Info}", parameters);
						};

						JSONNode jDrops = new JSONClass();
						// A copy is added and tagged with the Equipment product type, so the
						// reward popup treats it as equipment and the original node is left
						// unchanged.
						jDrops["Rewards"].Add(_jSourceEquipmentInfo.Copy());
						jDrops["Rewards"][0]["Type"] = MyEnum.ProductType.Equipment.ToString();

						DialogManager.CreateCommonRewardPopup(
							"{EquipmentTransform_SucceededTitle}",
							"{EquipmentTransform_SucceededDesc}",
							jDrops,
							false,
							MyEnum.GetBySomeWhereType.EquipmentTransform.ToString(),
							false,
							cb);
						
						// Each call hides the current top panel, so three calls close three layers
						// in sequence.
						MonoBehaviourSingleton<PanelLayerManager>.Instance.HideCurrentPanel();
						MonoBehaviourSingleton<PanelLayerManager>.Instance.HideCurrentPanel();
						MonoBehaviourSingleton<PanelLayerManager>.Instance.HideCurrentPanel();
					});
			});

		CancelButton.OnClickAsObservable()
			.TakeUntilDestroy(this)
			.Subscribe(_ =>
			{
				MonoBehaviourSingleton<PanelLayerManager>.Instance.HideCurrentPanel();
			});
	}

	private void UpdateUI()
	{
		if (!_isApplyDataComplete)
			return;

		EquipmentIconAttacher_Before.Get<EquipmentIcon>().Init(_jSourceEquipmentInfo, autoHideIfNotOwnedCostume: true);
		EquipmentIconAttacher_Before.Get<EquipmentIcon>().EnableClickTooltip = true;

		var jTargetEquipmentInfo = TableUtils.Tables.EquipmentInfo.Get(_targetEquipmentIndex);
		EquipmentIconAttacher_After.Get<EquipmentIcon>().Init(jTargetEquipmentInfo, autoHideIfNotOwnedCostume: true);
		EquipmentIconAttacher_After.Get<EquipmentIcon>().EnableClickTooltip = true;
		// The after icon is built from table data, so the source's level is copied onto it to
		// preview the same level.
		EquipmentIconAttacher_After.Get<EquipmentIcon>().Level = _jSourceEquipmentInfo["Level"].AsInt;

		PropertyNameLayoutAttacher_Before.Get<PropertyNameLayout>().Init(MyEnum.ProductType.Equipment.ToString(), _jSourceEquipmentInfo["Index"].Value, showDesc: false);
		PropertyNameLayoutAttacher_After.Get<PropertyNameLayout>().Init(MyEnum.ProductType.Equipment.ToString(), _targetEquipmentIndex, showDesc: false);

		int costValue = TableUtils.Tables.UserConfigInfo.GetInt("EquipmentTransformAncientGemCost");
		CostButtonAttacher.Get<CostButton>().SetCost(costValue, MyEnum.CostType.AncientGem);
	}
}
