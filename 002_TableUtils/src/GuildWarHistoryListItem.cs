/*
 * Fills one row of the guild war battle history from a game-result JSON node: win or lose flag,
 * attacker and defender icons, names and contribution points, the spot and its building icon
 * tinted by owner, and the time since the battle. The row keeps the result's ReplayId, so its
 * replay button can fetch that replay from the server and pass it to the replay system.
 */
using SimpleJSON;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

public class GuildWarHistoryListItem : MonoBehaviour {
	public GameObject VictoryFlag;
	public GameObject DefeatFlag;
	public CustomText SpotTypeNameText;
	public CustomText SpotNameText;
	public Image BuildingIconImage;
	public PrefabAttacher AttackerMasterIconAttacher;
	public CustomText AttackerNicknameText;
	public CustomText AttackerContributePointText;
	public PrefabAttacher DefenderMasterIconAttacher;
	public GameObject BossContainer;
	public CustomText DefenderNicknameText;
	public CustomText DefenderContributePointText;
	public CustomText BossText;
	public CustomText ResultTime;
	public ExtendButton ReplayButton;
	private string _replayId;

	private void OnEnable() {
		// Both the click and the request subscription end on disable, so a reply that arrives
		// after the row is hidden is ignored.
		ReplayButton.OnClickAsObservable().TakeUntilDisable(this).Subscribe(_ => {
			// リプレイを開始する
			MonoBehaviourSingleton<HTTPNetworkManager>.Instance.Request("/user/replay/" + _replayId, BestHTTP.HTTPMethods.Get).TakeUntilDisable(this).Subscribe(
				data => {
					// The room type is written into the response before it is handed on, so the
					// replay is handled as a guild war one.
					data["RoomType"] = "GuildWar";
					MonoBehaviourSingleton<MyReplayInfo>.Instance.OnReplayResult(data);
				},
				ex => {
					MonoBehaviourSingleton<HTTPNetworkManager>.Instance.ProcessRequestError(ex);
				}).AddTo(this);
		}).AddTo(this);
	}

	public void SetData(JSONNode jGameResult) {
		_replayId = jGameResult["ReplayId"].Value;
		bool isVictory = false;
		// If WinnerTeam maps to team A, the attacker won and the row is a victory when our guild
		// attacked. Otherwise, including unknown strings, the defender's owner guild won, and the
		// row is a victory when that is our guild.
		if (ConstVar.GuildWarTeamTypes_ByString.ContainsKey(jGameResult["WinnerTeam"].Value) && ConstVar.GuildWarTeamTypes_ByString[jGameResult["WinnerTeam"].Value] == MyEnum.GuildWarTeamType.A) {
			isVictory = MonoBehaviourSingleton<MyAccountInfo>.Instance.GuildInfo.Value.GuildId == jGameResult["Attacker"]["GuildId"].Value;
		} else {
			isVictory = MonoBehaviourSingleton<MyAccountInfo>.Instance.GuildInfo.Value.GuildId == jGameResult["Defender"]["OwnerGuildId"].Value;
		}
		VictoryFlag.SetActive(isVictory);
		DefeatFlag.SetActive(!isVictory);

		var attackerData = jGameResult["Attacker"];
		AttackerMasterIconAttacher.Get<MasterIcon>().Init(attackerData["Nickname"].Value, attackerData["Level"].AsInt, attackerData["Icon"].Value, MyAuthInfo.Provider, false);
		AttackerNicknameText.text = attackerData["Nickname"].Value;
		int attackerContributePoint = attackerData["AcquiredAttackContributePoint"].AsInt;
		// A zero contribution gives empty text, and the line below then hides the label; other
		// values are formatted by Util.intToIntString_Sign.
		AttackerContributePointText.text = (attackerContributePoint == 0) ? string.Empty : Util.intToIntString_Sign(attackerContributePoint);
		AttackerContributePointText.SetActive(!string.IsNullOrEmpty(AttackerContributePointText.text));

		var jsonDefender = jGameResult["Defender"];
		bool isBossType = jsonDefender["DefenderType"].Value == "Boss";

		BossContainer.SetActive(isBossType);
		DefenderMasterIconAttacher.SetActive(!isBossType);

		// Boss defenders have no master icon, but their nickname and contribution points are still
		// written below.
		if (!isBossType) {		
			DefenderMasterIconAttacher.Get<MasterIcon>().Init(jsonDefender["Nickname"].Value, jsonDefender["Level"].AsInt, jsonDefender["Icon"].Value, MyAuthInfo.Provider, false);
		}
		DefenderNicknameText.text = jsonDefender["Nickname"].Value;
		int defenderContributePoint = jsonDefender["AcquiredDefenceContributePoint"].AsInt;
		DefenderContributePointText.text = (defenderContributePoint == 0) ? string.Empty : Util.intToIntString_Sign(defenderContributePoint);
		DefenderContributePointText.SetActive(!string.IsNullOrEmpty(DefenderContributePointText.text));

		int spotNumber = jGameResult["Defender"]["SpotNumber"].AsInt;
		// The same field is read twice: as an int for the spot table and spot label, and as raw
		// text for the spot-type lookup.
		string spotKeyString = jGameResult["Defender"]["SpotNumber"].Value;
		var spotInfo = TableUtils.Tables.GuildWarSpotInfo.Get(spotNumber);
		var spotTypeInfo = TableUtils.Tables.GuildWarSpotTypeInfo.GetBySpotNumber(spotKeyString);
		this.SpotTypeNameText.text = spotTypeInfo["Name"].Value;
		this.SpotNameText.SetText("{GuildWar_NumberOfSpot}", new object[] { Util.GetGuildWarSpotNumber(GuildWarManager.Instance.MyGuildWarTeamType, spotNumber) });

		// The icon name always uses the team-B image variant; the owner is shown by the tint
		// applied below, not by the image.
		var path = ResourceManager.GetGuildWarImagePath(string.Format("{0}_{1}", spotTypeInfo["IconImage"].Value, ConstVar.GuildWarTeamTypes_AsString[(int)MyEnum.GuildWarTeamType.B]));
		MonoBehaviourSingleton<ResourceManager>.Instance.LoadSprite(path, BuildingIconImage, MyEnum.RESOURCE_GROUP.USE_INSTANT);

		string ownerGuildId = jsonDefender["OwnerGuildId"].Value;
		// A spot with no owner guild gets team C's color; otherwise it gets A if our guild owns it
		// and B if another guild does.
		MyEnum.GuildWarTeamType ownerGuildWarTeamType = MyEnum.GuildWarTeamType.C;
		if (!string.IsNullOrEmpty(ownerGuildId)) {
			ownerGuildWarTeamType = (ownerGuildId == MonoBehaviourSingleton<MyAccountInfo>.Instance.GuildInfo.Value.GuildId) ? MyEnum.GuildWarTeamType.A : MyEnum.GuildWarTeamType.B;
		}
		var guildWarTeamColor = ConstVar.GuildWarTeamColor[(int)ownerGuildWarTeamType];
		BuildingIconImage.color = guildWarTeamColor;

		ResultTime.text = TimeManager.GetTimeGapStringFrom(jGameResult["CreatedAt"].Value);
	}
}
