/*
 * Drives the team skill selection panel. It builds one icon per team skill table row in Sequence
 * order and marks each icon as unlocked, selected or new from the account state. The player can
 * pick up to three skills for the current game mode and PvE group. Icon clicks edit a three-slot
 * selection array, which is saved to the account after every change. The cost button offers to buy
 * the earliest locked skill with magic gems through a confirm popup. The UI redraws on enable,
 * after a confirmed unlock, and when the account's unlocked sequence changes after Awake; closing
 * or destroying the panel saves the confirmed unlock sequence and hides it.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using SimpleJSON;
using TableUtils;

public class AccountTeamSkill : MonoBehaviour
{
	public Action OnTeamSkillIndicesSaved;
	public Action OnAccountTeamSkillClosed;
	public CostButton UnlockTeamSkillCostButton;
	public GameObject TeamSkillIconContainer;
	public GameObject TeamSkillIconPrefab;

	/// <summary>
	/// Key passed to PveGameInfo to pick the group whose team skill selection is read and saved;
	/// set by Show.
	/// </summary>
	private string _pveGameIndex = string.Empty;

	private MyEnum.GAME_MODE _gameMode;
	
	/// <summary>
	/// Table rows sorted by Sequence; icon i in _TeamSkillIcons is built from row i, and UpdateUI
	/// relies on that pairing when it indexes both lists with the same i.
	/// </summary>
	private List<JSONNode> _TeamSkillInfoTableOrdered;
	private List<TeamSkillIcon> _TeamSkillIcons = new List<TeamSkillIcon>();

	/// <summary>
	/// -1 means no locked skill remains, which hides the unlock button; otherwise it holds the gem
	/// price of the earliest locked row.
	/// </summary>
	private int _MagicGemCost = -1;
	private string _NextUnlockTeamSkillInfoIndex;

	/// <summary>
	/// Set when the confirm popup opens; cleared by the popup's cancel callback and by Close.
	/// </summary>
	public bool IsUnlockTeamSkillPopupOpened;

	private void Awake()
	{
        JSONNode TeamSkillInfo = JSONManager.GetSJObject("TeamSkillInfo", "MyJSONs");
		_TeamSkillInfoTableOrdered = TableUtils.Tables.TeamSkillInfo.GetTableOrderedSequence();

		// The popup uses whatever price and target row the most recent UpdateUI stored in
		// _MagicGemCost and _NextUnlockTeamSkillInfoIndex.
		UnlockTeamSkillCostButton.OnClickAsObservable()
			.TakeUntilDestroy(this)
			.Subscribe(_ =>
				{
					IsUnlockTeamSkillPopupOpened = true;
					DialogManager.CreateCostConfirmPopup(
						"{UnlockNextMasterSkill}",
						"{UnlockNextMasterSkill_Confirm}",
						_MagicGemCost,
						MyEnum.CostType.MagicGem,
						() => {
							// On confirm, asks the account to unlock the stored row; the
							// subscription ends if the panel is disabled first, and the redraw is
							// skipped while the object is inactive.
							MonoBehaviourSingleton<MyAccountInfo>.Instance.UpdateUnlockTeamSkill_AsObservable(_NextUnlockTeamSkillInfoIndex)
								.TakeUntilDisable(this)
								.Subscribe(data =>
								{
									if(gameObject.activeSelf)
									{
										UpdateUI();
									}
								});
						},
						() => {
							IsUnlockTeamSkillPopupOpened = false;
						}
					);
				}
			);

		bool notUpdate = true;
		MonoBehaviourSingleton<MyAccountInfo>.Instance.UnlockedTeamSkillSequence
			.TakeUntilDestroy(this)
			.Subscribe(_ =>
				{
					// Info : Account.AccountTeamSkill() 초기화때 불리는 UnlockedTeamSkillSequence.Subscribe() 에 대한 대책
					if(notUpdate)
					{
						return;
					}
					UpdateUI();
				});
		// Cleared only after Subscribe returns, so any emission delivered during Subscribe itself
		// is ignored and every later change to the sequence calls UpdateUI.
		notUpdate = false;
	}

	/// <summary>
	/// Mode and PvE key must be set before activation, because activating fires OnEnable, which
	/// redraws using them.
	/// </summary>
	public void Show(MyEnum.GAME_MODE gameMode, string pveGameIndex)
	{
		_gameMode = gameMode;
		_pveGameIndex = pveGameIndex;
		gameObject.SetActive(true);
	}

	private void OnEnable()
	{
		UpdateUI();
	}

	/// <summary>
	/// Notifies the guide system on every disable, whether it comes from Close or from elsewhere.
	/// </summary>
	private void OnDisable()
	{
		MonoBehaviourSingleton<GuideManager>.Instance.OnWaitEvent("AccountTeamSkillClosed");
	}

	/// <summary>
	/// Destruction goes through Close so the confirmed unlock sequence is still saved.
	/// </summary>
	private void OnDestroy() 
	{
		Close();
	}
	
	/// <summary>
	/// Rebuilds all icons when none exist yet or any has been destroyed (Unity's null check);
	/// otherwise it keeps the existing ones. Each icon's click subscription lives as long as that
	/// icon's GameObject.
	/// </summary>
	private void InitializeTeamSkillIcons()
	{
		if (_TeamSkillIcons.Count == 0 || _TeamSkillIcons.Count((icon) => icon == null) > 0)
		{
			TeamSkillIconContainer.transform.DestroyAllChildren();
			_TeamSkillIcons.Clear();
			for (int i = 0; i < _TeamSkillInfoTableOrdered.Count; ++i)
			{
				var teamSkillInfo = _TeamSkillInfoTableOrdered[i];

				GameObject newTeamSkillIconGameObject = Instantiate(TeamSkillIconPrefab);
				newTeamSkillIconGameObject.transform.SetParent(TeamSkillIconContainer.transform);
				// SetParent keeps world scale by default, so the local scale is reset to one after
				// reparenting under the container.
				newTeamSkillIconGameObject.transform.localScale = Vector3.one;
				var new_TeamSkillIcon = newTeamSkillIconGameObject.GetComponent<TeamSkillIcon>();
				new_TeamSkillIcon.Init(teamSkillInfo);
				_TeamSkillIcons.Add(new_TeamSkillIcon);
				
				new_TeamSkillIcon.SelectButton.OnClickAsObservable()
					.TakeUntilDestroy(newTeamSkillIconGameObject)
					.Subscribe(_ =>
						{
							ClickTeamSkillIcon(new_TeamSkillIcon);
						}
					);
			}
		}
	}

	/// <summary>
	/// Three slots of selected team skill indices, where an empty string marks a free slot;
	/// refilled from the account on each UpdateUI and edited in place by clicks.
	/// </summary>
	private string[] _selectedTeamSkillIndices = new string[3];

    public void UpdateUI()
    {
        InitializeTeamSkillIcons();

        bool isRA = _gameMode == MyEnum.GAME_MODE.RandomArena;
        // In RandomArena every row counts as unlocked and the level is the configured maximum, so
        // no icon is locked, new or for sale there.
        int unlockedTeamSkillSequence = isRA ? _TeamSkillInfoTableOrdered.Count : MonoBehaviourSingleton<MyAccountInfo>.Instance.UnlockedTeamSkillSequence.Value;
        int userLevel = isRA ? TableUtils.Tables.UserConfigInfo.GetInt("MaxUserLevel") : MonoBehaviourSingleton<MyAccountInfo>.Instance.Level.Value;


        List<string> TeamSkillIndices = MonoBehaviourSingleton<MyAccountInfo>.Instance.GetTeamSkillIndices(_gameMode, TableUtils.Tables.PveGameInfo.GetGroupNameForHeroesAndTeamSkills(_pveGameIndex));

        // Copies at most three saved indices; extra entries are dropped and missing ones become
        // empty slots, e.g. saved [A, B] gives [A, B, ""].
        for (int i = 0; i < _selectedTeamSkillIndices.Length; ++i)
        {
            if (TeamSkillIndices.Count > i)
            {
                _selectedTeamSkillIndices[i] = TeamSkillIndices[i];
            }
            else
            {
                _selectedTeamSkillIndices[i] = string.Empty;
            }
        }


        int confirmedUnlockedTeamSkillSequence = MonoBehaviourSingleton<MyAccountInfo>.Instance.ConfirmedUnlockedTeamSkillSequence.Value;

        // Reset so the loop below picks the first locked row again; if every row is unlocked the
        // value stays -1 and the button hides.
        _MagicGemCost = -1;


        for (int i = 0; i < _TeamSkillIcons.Count; ++i)
        {
            var TeamSkillIcon = _TeamSkillIcons[i];

            var teamSkillInfo = _TeamSkillInfoTableOrdered[i];

            string TeamSkillInfoIndex = (string)teamSkillInfo["Index"];

            int tableIndex = teamSkillInfo["Sequence"].AsInt;
            int unlockLevelOfTeamSkill = teamSkillInfo["UnlockLevel"].AsInt;

            // Unlocked by position or by level: with unlocked sequence 2 and level 5, rows 0 and 1
            // unlock by position, and a later row with UnlockLevel 4 unlocks by level.
            bool isUnlockedTeamSkill = (i < unlockedTeamSkillSequence) || (unlockLevelOfTeamSkill <= userLevel);
            // With GAME_MODE.NONE nothing shows as selected, and the icons get false for the third
            // argument.
            bool isSelectedTeamSkill = _gameMode != MyEnum.GAME_MODE.NONE && IsSelectedTeamSkill(_selectedTeamSkillIndices, TeamSkillInfoIndex);
            // Flagged new only outside RandomArena, when the row needs a level above 1, is
            // unlocked, and its Sequence is past the confirmed one.
            bool isNewTeamSkill = unlockLevelOfTeamSkill > 1
                                     && !isRA
                                     && isUnlockedTeamSkill
                                     && tableIndex > confirmedUnlockedTeamSkillSequence;

            TeamSkillIcon.UpdateUI(isUnlockedTeamSkill, isSelectedTeamSkill, (_gameMode != MyEnum.GAME_MODE.NONE), isNewTeamSkill);

            if (isUnlockedTeamSkill == false)
            {
                // Only the first locked row in Sequence order sets the price and target, so the
                // button buys the earliest locked skill.
                if (_MagicGemCost == -1)
                {
                    string PreUnlockCostTableIndex = teamSkillInfo["MagicGemCostToPreUnlock"].Value;
                    // The row's MagicGemCostToPreUnlock value is a key into the MagicGemCostInfo
                    // table, whose MagicGemCost field is the price.
                    _MagicGemCost = JSONManager.GetSJObject("MagicGemCostInfo", "MyJSONs")[PreUnlockCostTableIndex]["MagicGemCost"].AsInt;
                    _NextUnlockTeamSkillInfoIndex = (string)teamSkillInfo["Index"];
                }
            }
        }

        UnlockTeamSkillCostButton.SetCost(_MagicGemCost, MyEnum.CostType.MagicGem);
        UnlockTeamSkillCostButton.gameObject.SetActive(_MagicGemCost != -1);
    }

    public void Close()
    {
        // Saving only happens if the account singleton exists; Close is also reached from
        // OnDestroy.
        if (MonoBehaviourSingleton<MyAccountInfo>.IsCreated())
        {
            MonoBehaviourSingleton<MyAccountInfo>.Instance.SaveConfirmedUnlockTeamSkillSequence();
        }
        IsUnlockTeamSkillPopupOpened = false;
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Locked icons ignore clicks, selecting needs one of the three slots to be free, and
    /// deselecting needs no check. The redraw keeps the icon's current new-alarm visibility.
    /// </summary>
    private void ClickTeamSkillIcon(TeamSkillIcon teamSkillIcon)
    {
        if (teamSkillIcon.IsUnlock == false)
        {
            return;
        }

        if (teamSkillIcon.IsSelected == false && TrySelectTeamSkillIcon() == false)
        {
            MonoBehaviourSingleton<DialogManager>.Instance.CreateMessage("MasterSkillFullCountMessage");
            return;
        }

        teamSkillIcon.IsSelected = !teamSkillIcon.IsSelected;

        teamSkillIcon.UpdateUI(teamSkillIcon.IsUnlock, teamSkillIcon.IsSelected, true, teamSkillIcon.NewTeamSkillAlarmImage.gameObject.activeSelf);

        if (teamSkillIcon.IsSelected)
        {
            // Writes the index into the first empty slot.
            int index = -1;
            for (int i = 0; i < _selectedTeamSkillIndices.Length; ++i)
            {
                if (string.IsNullOrEmpty(_selectedTeamSkillIndices[i]))
                {
                    index = i;
                    break;
                }
            }

            if (index != -1)
            {
                _selectedTeamSkillIndices[index] = teamSkillIcon.TeamSkillInfoIndex;
            }
        }
        else
        {
            // Clears the slot that holds this icon's index, if one does.
            int index = -1;
            for (int i = 0; i < _selectedTeamSkillIndices.Length; ++i)
            {
                string TeamSkillInfoIndex = _selectedTeamSkillIndices[i];
                if (!string.IsNullOrEmpty(TeamSkillInfoIndex) && TeamSkillInfoIndex == teamSkillIcon.TeamSkillInfoIndex)
                {
                    index = i;
                    break;
                }
            }

            if (index != -1)
            {
                _selectedTeamSkillIndices[index] = string.Empty;
            }
        }

        // Saves after every toggle, along with the confirmed unlock sequence.
        SaveSelectedTeamSkillIndices();
    }

    /// <summary>
    /// Counts icon flags rather than the slot array and returns false once three are selected; e.g.
    /// with two icons selected it returns true.
    /// </summary>
    private bool TrySelectTeamSkillIcon()
    {
        int count = 0;
        for (int i = 0; i < _TeamSkillIcons.Count; ++i)
        {
            var teamSkillIcon = _TeamSkillIcons[i];
            if (teamSkillIcon.IsSelected)
            {
                ++count;
            }
            if (count >= 3)
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Selected unlocked icons stay clickable so they can be deselected; all others are clickable
    /// only while fewer than three are selected.
    /// </summary>
    private void UpdateSelectButtonInteractable()
    {
        var isTrySelect = TrySelectTeamSkillIcon();
        for (int i = 0; i < _TeamSkillIcons.Count; ++i)
        {
            var teamSkillIcon = _TeamSkillIcons[i];
            if (teamSkillIcon.IsUnlock == true && teamSkillIcon.IsSelected == true)
            {
                teamSkillIcon.SelectButton.interactable = true;
            }
            else
            {
                teamSkillIcon.SelectButton.interactable = isTrySelect;
            }
        }
    }

    private bool IsSelectedTeamSkill(string[] teamSkillIndices, string targetTeamSkillIndex)
    {
        foreach (var index in teamSkillIndices)
        {
            if (index == targetTeamSkillIndex)
            {
                return true;
            }
        }
        return false;
    }

    private void SaveSelectedTeamSkillIndices()
    {
        // All three slots are saved, including empty strings for free ones, under the current mode
        // and PvE group.
        var teamSkillIndices = _selectedTeamSkillIndices.ToList();

        MonoBehaviourSingleton<MyAccountInfo>.Instance.SaveTeamSkillIndices(_gameMode, TableUtils.Tables.PveGameInfo.GetGroupNameForHeroesAndTeamSkills(_pveGameIndex), teamSkillIndices);
        MonoBehaviourSingleton<MyAccountInfo>.Instance.SaveConfirmedUnlockTeamSkillSequence();
    }
}
