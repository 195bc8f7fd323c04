/*
 * Shows one defending team at a guild war spot and lets the player pick one of their own attack
 * teams, plus at most one spell scroll, before requesting an attack. ApplyData stores the spot and
 * the defending team item from the popup data. OnEnable then wires the start button and fills the
 * lists through UpdateUI. The chosen attack team is kept in a field. The chosen scroll is kept
 * only as the Selected flag on its tile, which the start button reads when clicked.
 */
using SimpleJSON;
using System.Collections.Generic;
using UnityEngine;
using UniRx;
using UnityEngine.UI;

public class GuildWarAttackSelectTeamPopup : PopupBase
{
	public GuildWarSpotTeamListItem GuildWarSpotTeamListItem;

	public PrefabAttacher GodIconAttacher;

	public CustomText GodNameText;

    public CustomText SpellScrollEmptyMessage;

	public TileList GodTileList;

	public TileList AttackTeamTileList;

    public CustomText AttackTeamEmptyMessage;

	public ExtendButton GuildWarAttackStartButton;
	
	private GuildWarSpotTeamListItem _guildWarTeamListItem;
	
	private GuildWarSpot _guildWarSpot;

    private GuildWarAttackTeamListItem _selectedGuildWarAttackTeamListItem;

	protected override void ApplyData()
	{
		base.ApplyData();

		// Expects the spot at index 0 and the defending team item at index 1; either cast throws
		// if the popup was opened with other types.
		_guildWarSpot = (GuildWarSpot)_data[0];

		_guildWarTeamListItem = (GuildWarSpotTeamListItem)_data[1];
	}

	private void OnEnable()
	{
		// OnEnable can run before ApplyData, when the spot and team are still unset, so wiring and
		// drawing wait for a later enable.
		if (!_isApplyDataComplete)
		{
			return;
		}
        
        // TakeUntilDisable ends this subscription when the popup is disabled, so each re-enable
        // adds one fresh handler instead of stacking several.
        GuildWarAttackStartButton.OnClickAsObservable().TakeUntilDisable(this).Subscribe(_ => 
        {
            if(_selectedGuildWarAttackTeamListItem == null)
            {
                MonoBehaviourSingleton<DialogManager>.Instance.CreateMessage("GuildWar_SelectAttackTeam");
            }
            else 
            {
                // Sends the chosen attack team's number, the scroll index (empty when no scroll is
                // chosen), the spot number, and the defender's nickname, team number and guild id;
                // the reply is only logged.
                MonoBehaviourSingleton<HTTPNetworkManager>.Instance.GuildWarAttackTry_AsObservable(_selectedGuildWarAttackTeamListItem.AttackTeamData["TeamNumber"].AsInt, GetSelectedSpellScrollIndex(), _guildWarSpot.SpotNumber, _guildWarTeamListItem.DefenceTeamData["Nickname"].Value, _guildWarTeamListItem.DefenceTeamData["TeamNumber"].AsInt, _guildWarTeamListItem.DefenceTeamData["GuildId"].Value).Subscribe(data =>
                {
                    Debug.Log(data);
                });
            }
        }).AddTo(this);

		UpdateUI();
	}

	private void OnDestroy()
	{

	}

	private void UpdateUI()
	{
		// The header item is built from the defending team's data so it matches the entry the
		// player picked.
		GuildWarSpotTeamListItem.Init(_guildWarSpot);

		GuildWarSpotTeamListItem.SetData(_guildWarTeamListItem.DefenceTeamData);

		GuildWarSpotTeamListItem.UpdateDisplayedItem();

		this.GuildWarSpotTeamListItem.SetActive(true);

        // 신 스크롤
		var spotTypeId = _guildWarSpot.GuildWarSpotInfo["Type"].Value;

		var guildWarSpotTypeInfo = TableUtils.Tables.GuildWarSpotTypeInfo.Get(spotTypeId);

		var godHeroIndices = guildWarSpotTypeInfo["GodHeroIndices"].AsArray;

		// With no god heroes for this spot type, the icon and name are hidden; otherwise only the
		// first listed index is shown.
		if (godHeroIndices.Count == 0)
		{
			GodIconAttacher.SetActive(false);

			GodNameText.SetActive(false);
		}
		else
		{
			GodIconAttacher.SetActive(true);

			GodNameText.SetActive(true);

			var godHeroIndex = godHeroIndices[0].Value;

			GodIconAttacher.Get<GodIcon>().Init(godHeroIndex, string.Empty);

			GodNameText.text = TableUtils.Tables.HeroInfo.Get(godHeroIndex)["Name"].Value;
		}

        // Non-members get a disabled button and an early return, so the scroll and attack team
        // lists stay unfilled for them.
        GuildWarAttackStartButton.interactable = GuildWarManager.Instance.AmIGuildWarMember;

        if(!GuildWarManager.Instance.AmIGuildWarMember)
        {
            return;
        }

        var guildWarMemberData = GuildWarManager.Instance.GetGuildWarMemberDataOfMyGuild(MonoBehaviourSingleton<MyAccountInfo>.Instance.Nickname.Value);
        
        var guildWarMemberDataSpellScrollArray = guildWarMemberData["SpellScrolls"].AsArray;

		GodTileList.Init();

        // The empty message shows only when the member has no scrolls, e.g. a count of 0.
        SpellScrollEmptyMessage.SetActive(guildWarMemberDataSpellScrollArray.Count <= 0);

		for (int i = 0; i < guildWarMemberDataSpellScrollArray.Count; ++i)
		{
			var guildWarMemberSpellScrollData = guildWarMemberDataSpellScrollArray[i];

			var guildWarSpellScrollListItem = GodTileList.GetItem<GuildWarSpellScrollListItem>(i);

			guildWarSpellScrollListItem.Init(guildWarMemberSpellScrollData, OnClick_GodIcon);
		}

		GodTileList.UpdateLayout();

        var myGuildAttackTeams_ByNickname = GuildWarManager.Instance.MyGuildAttackTeams_ByNickname;
        
        var myAttackTeams = myGuildAttackTeams_ByNickname[MonoBehaviourSingleton<MyAccountInfo>.Instance.Nickname.Value];

        // 공격팀
        for (int i = 0; i < myAttackTeams.Count; ++i)
		{
            // List<JSONNode>
            var myAttackTeam = myAttackTeams[i];

            var guildWarAttackTeamListItem = AttackTeamTileList.GetItem<GuildWarAttackTeamListItem>(i, true);

            guildWarAttackTeamListItem.Init(myAttackTeam, OnClick_AttackTeam);
        }

        AttackTeamTileList.UpdateLayout();

        AttackTeamEmptyMessage.SetActive(myAttackTeams.Count == 0);
	}

    /// <summary>
    /// Works as a radio group: every item is cleared, then the clicked one is marked and stored for
    /// the start button.
    /// </summary>
    public void OnClick_AttackTeam(GuildWarAttackTeamListItem selectedItem)
    {
        for (int i = 0; i < AttackTeamTileList.ItemCount; ++i)
		{
			var guildWarAttackTeamListItem = AttackTeamTileList.GetItem<GuildWarAttackTeamListItem>(i, false);

			guildWarAttackTeamListItem.Selected = false;
		}

		selectedItem.Selected = true;

        _selectedGuildWarAttackTeamListItem = selectedItem;
    }

	public void OnClick_GodIcon(GuildWarSpellScrollListItem selectedItem)
	{
		// Clicks on items without a hero index are ignored.
		if (selectedItem.HeroIndex != null)
		{
			for (int i = 0; i < GodTileList.ItemCount; ++i)
			{
				var guildWarSpellScrollListItem = GodTileList.GetItem<GuildWarSpellScrollListItem>(i, false);

				// Toggles the tile, so a second click on the same tile clears it and leaves no
				// scroll chosen; the cover follows the selection.
				if (guildWarSpellScrollListItem.HeroIndex == selectedItem.HeroIndex)
				{
					var selected = guildWarSpellScrollListItem.Selected;

					guildWarSpellScrollListItem.AlphaCover = !selected;

					guildWarSpellScrollListItem.Selected = !selected;
				}
				else
				{
					guildWarSpellScrollListItem.AlphaCover = false;

					guildWarSpellScrollListItem.Selected = false;
				}
			}
		}
	}

    /// <summary>
    /// Returns the first selected tile's scroll index, or an empty string when none is selected,
    /// and that string is passed to the attack request as is.
    /// </summary>
    private string GetSelectedSpellScrollIndex()
    {
        for (int i = 0; i < GodTileList.ItemCount; ++i)
		{
			var guildWarSpellScrollListItem = GodTileList.GetItem<GuildWarSpellScrollListItem>(i, false);

            if(guildWarSpellScrollListItem.Selected)
            {
                return guildWarSpellScrollListItem.GuildWarSpellScrollIndex;
            }
		}

        return string.Empty;
    }
}
