/*
 * Shows the rewards of a select box as clickable icons, lets the player pick one, and after a
 * confirmation popup posts the pick to the server. ApplyData reads the popup arguments and builds
 * the icons; each icon's click copies its reward into the shared _SelectedPropertyIconAndName
 * preview, updates the owned count and moves the "Selected" marker. The handlers subscribed in
 * OnEnable read the chosen type and index back from that preview, so it holds the selection. A
 * request is sent only for the Income popup type.
 */
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;

using UniRx;
using UniRx.Triggers;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

using SimpleJSON;

public class SelectBoxPopup : PopupBase
{
	public GameObject ItemPrefab;
	public PropertyIconAndName _SelectedPropertyIconAndName;

	public Transform Container;
	public ExtendButton SelectItemButton;
	public ExtendButton HeroRatingBoardButton;

	public CustomText OwnCount;

	/// <summary>
	/// Filled by ApplyData from _data; the button handlers read them later.
	/// </summary>
	private MyEnum.SelectBoxPopupType _selectBoxPopupType;
	private string _id;
	private string _selectBoxIndex;
	private System.Action<JSONNode> _onReceived;

	override protected void Awake ()
	{
		base.Awake ();
		// Stays hidden until a Hero reward is picked.
		HeroRatingBoardButton.SetActive (false);
	}

	private void OnEnable ()
	{
		// 選択ボタン
		SelectItemButton.OnClickAsObservable ()
			.TakeUntilDisable( this )
			.Subscribe( _ => {
				// An empty product index in the preview means no reward has been picked, so a
				// message is shown instead of the confirm popup.
				if (string.IsNullOrEmpty (_SelectedPropertyIconAndName.GetPropertyIcon()._productIndex)) {
					MonoBehaviourSingleton<DialogManager>.Instance.CreateMessage ("SelectBox_PleaseSelect");
					return;
				}

				// Handed to the confirm popup as its last argument, so it runs only from that
				// popup.
				System.Action onSelect = () => {
					if(_selectBoxPopupType == MyEnum.SelectBoxPopupType.Income) {
						JSONNode d = new JSONClass();
						d["ParcelId"]=_id;
						d["ProductTypeWhenSelectBox"]=_SelectedPropertyIconAndName.GetPropertyIcon()._productType;
						d["ProductIndexWhenSelectBox"]=_SelectedPropertyIconAndName.GetPropertyIcon()._productIndex;

						// Posts the parcel id with the chosen type and index; on success the
						// current panel is hidden before the response goes to _onReceived, and
						// errors go to the network manager's handler. TakeUntilDisable drops a
						// reply that arrives after this popup is disabled.
						MonoBehaviourSingleton<HTTPNetworkManager>.Instance.Request ("/parcel/take", BestHTTP.HTTPMethods.Post, d)
							.TakeUntilDisable( this )
							.Subscribe( (JSONNode data) => {
								MonoBehaviourSingleton<PanelLayerManager>.Instance.HideCurrentPanel(false);
								_onReceived(data);
							}, MonoBehaviourSingleton<HTTPNetworkManager>.Instance.ProcessRequestError)
							.AddTo( this );
					}else if(_selectBoxPopupType == MyEnum.SelectBoxPopupType.Inventory) {

					}
				};

				// Positional arguments: type, index, message key, no cost with amount 0, then the
				// callback.
				object[] d3 = new object[] { _SelectedPropertyIconAndName.GetPropertyIcon()._productType, _SelectedPropertyIconAndName.GetPropertyIcon()._productIndex, "{SelectBox_ConfirmSelect}", MyEnum.CostType.None, 0, onSelect };
				MonoBehaviourSingleton<DialogManager>.Instance.CreatePopup ("PropertyIconConfirmPopup", "{Confirm}", d3);
			})
			.AddTo( this );

		// 評価ボタン
		HeroRatingBoardButton.SetActive (false);
		HeroRatingBoardButton.OnClickAsObservable ()
			.TakeUntilDisable( this )
			.Subscribe( _ => {
				if(_SelectedPropertyIconAndName.GetPropertyIcon()._productType != "Hero") {
					return;
				}

				// The preview's index for a Hero is a hero evolve index, so HeroEvolveInfo maps it
				// to the HeroIndex the rating popup takes.
				string heroIndex = (string)TableUtils.Tables.HeroEvolveInfo.Get(_SelectedPropertyIconAndName.GetPropertyIcon()._productIndex)["HeroIndex"];
				if(string.IsNullOrEmpty(heroIndex)) {
					return;
				}

				PopupWindow.PopupCreateData popupCreateData = new PopupWindow.PopupCreateData (MyEnum.POPUPWINDOW_CLOSETYPE.CLOSE_BUTTON);
				popupCreateData._closeType = MyEnum.POPUPWINDOW_CLOSETYPE.CLOSE_BUTTON;

				object[] d3 = new object[] { heroIndex };
				MonoBehaviourSingleton<DialogManager>.Instance.CreatePopup ("HeroRatingBoardPopup", "{HeroRatingBoard}", d3, popupCreateData);
			})
			.AddTo( this );
	}

	override protected void ApplyData ()
	{
		// Expected _data order: popup type, parcel id, select box index, response callback.
		_selectBoxPopupType = (MyEnum.SelectBoxPopupType)_data [0];
		_id = (string)_data [1];
		_selectBoxIndex = (string)_data [2];
		_onReceived = (System.Action<JSONNode>)_data [3];

		List<JSONNode> rewards = TableUtils.Tables.SelectBoxInfo.GetAsRewards (_selectBoxIndex, true);
		rewards
			.ForEach (reward => {
				// One icon per reward; icons are only added here, never removed.
				PropertyIconAndName propertyIconAndName = (Instantiate (ItemPrefab) as GameObject).GetComponent<PropertyIconAndName> ();
				propertyIconAndName.InitByRewardJSON (reward, MyEnum.RareEffectType.Never, true);

				propertyIconAndName.transform.SetParent (Container);
				propertyIconAndName.transform.localPosition = Vector3.zero;
				propertyIconAndName.transform.localScale = Vector3.one;

				// GetComponentsInChildren includes the root, so every button is disabled and the
				// root one is re-enabled below; clicks then hit only the whole icon.
				propertyIconAndName.GetComponentsInChildren<ExtendButton> ()
					.ToList ()
					.ForEach (button => {
						button.enabled = false;
					});
				propertyIconAndName.GetComponent<ExtendButton> ().enabled = true;
				propertyIconAndName.transform.GetFirstChildByName ("Selected").SetActive (false);

				propertyIconAndName.transform.GetFirstChildByName ("Recommended").SetActive (reward ["RecommendTag"].AsBool);

				propertyIconAndName.GetComponent<ExtendButton> ()
					.OnClickAsObservable ()
					.TakeUntilDestroy (propertyIconAndName)
					.Subscribe (_ => {
						PropertyIcon propertyIcon = _SelectedPropertyIconAndName.GetPropertyIcon ();
						// Clicking the reward already shown in the preview forwards the click to
						// the preview's own buttons instead of selecting again.
						if (propertyIcon._productType == reward ["Type"].Value && propertyIcon._productIndex == reward ["Index"].Value) {
							propertyIcon.GetComponentsInChildren<ExtendButton> ()
								.ToList ()
								.ForEach (button => {
								button.onClick.Invoke ();
							});
						} else {
							_SelectedPropertyIconAndName.InitByRewardJSON (reward, MyEnum.RareEffectType.Never, true);
							int ownCount = 0;
							// Hero ownership is counted by hero index, so the reward's evolve
							// index is converted through HeroInfo first.
							if(reward ["Type"].Value == "Hero") {
								string heroEvolveIndex = reward ["Index"].Value;

								string heroIndex = TableUtils.Tables.HeroInfo.GetByHeroEvolveIndex(heroEvolveIndex) ["Index"].Value;

								ownCount = MonoBehaviourSingleton<MyAccountInfo>.Instance.GetOwnPropertyCountByIndex (reward ["Type"].Value, heroIndex);
							} else {
								ownCount = MonoBehaviourSingleton<MyAccountInfo>.Instance.GetOwnPropertyCountByIndex (reward ["Type"].Value, reward ["Index"].Value);
							}
							OwnCount.SetText ("{Inventory_OwnCount}", ownCount);
							// Clears the marker on every icon before setting it on the clicked
							// one, so it ends on that icon only.
							Container.GetComponentsInChildren<PropertyIconAndName> ()
								.ToList ()
								.ForEach (it => {
									it.transform.GetFirstChildByName ("Selected").SetActive (false);
								});
							propertyIconAndName.transform.GetFirstChildByName ("Selected").SetActive (true);

							// Rating is offered only for Hero rewards.
							HeroRatingBoardButton.SetActive (reward ["Type"].Value == "Hero");
						}
					});
			});
	}
}
