/*
 * Tracks which heroes sit in the guild war team slots, using ten team rows whose child slots are
 * flattened into one indexed list. SelectHero, UnselectHero and SwitchHero keep the slots, a
 * HeroId-keyed map of occupied slots and SelectedHeroCount in step, and each change forces a
 * Changed notification. GetTeams turns the filled teams into a JSON array and also saves the
 * layout as a backtick-separated string in account info. Init must run before the slot methods,
 * because it builds the slot list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using SimpleJSON;
using UniRx;
using UnityEngine;

public class GuildWarSelectedHeroList : MonoBehaviour
{
    public GuildWarTeamListItem GuildWarTeamListItemPrefab;
    public Transform TeamList;

    /// <summary>
    /// GetTeams reads this many slots per team, so each team item needs at least this many slots.
    /// </summary>
    public readonly int MAX_GUILDWAR_TEAM_SLOT_COUNT = 3;
    public readonly int MAX_GUILDWAR_TEAM_COUNT = 10;
    /// <summary>
    /// CanAddMoreHero checks against this bound; SelectHero does not check it itself.
    /// </summary>
    public readonly int MAX_SELECTABLE_HERO_COUNT = 30;
    /// <summary>
    /// Position of a team's first slot; GetTeams writes 7, 8 and 9 for slots 0, 1 and 2.
    /// </summary>
    public readonly int POSITION_START_INDEX_FOR_GUILDWAR = 7;

    /// <summary>
    /// Force-notified on every successful select or unselect, so subscribers fire even when it is
    /// already true; InitChanged resets it to false.
    /// </summary>
    public ReactiveProperty<bool> Changed = new ReactiveProperty<bool>(false);
    public ReactiveProperty<int> SelectedHeroCount = new ReactiveProperty<int>(0);
    /// <summary>
    /// All slots of all teams, in team order and then child order. An index into this list is the
    /// slot index that CanAdd and SelectHero take.
    /// </summary>
    private List<GuildWarEmptySlot> listSlot = new List<GuildWarEmptySlot>();
    private List<GuildWarTeamListItem> _guildWarTeamListItems = new List<GuildWarTeamListItem>();

    /// <summary>
    /// Occupied slots keyed by HeroId. Its count moves together with SelectedHeroCount in select,
    /// unselect and Init.
    /// </summary>
    private Dictionary<string, GuildWarEmptySlot> _notEmptySlots = new Dictionary<string, GuildWarEmptySlot>();
    private CompositeDisposable _disposable = new CompositeDisposable();

    void OnDestroy()
    {
        _disposable.Dispose();
    }

    /// <summary>
    /// The first call instantiates ten team rows and collects their slots; later calls only run
    /// Init again on the existing rows. The hero map and the count are reset on every call.
    /// </summary>
    public void Init()
    {
        _notEmptySlots.Clear();
        SelectedHeroCount.Value = 0;

        if (listSlot.Count <= 0)
        {
            for (int i = 0; i < MAX_GUILDWAR_TEAM_COUNT; i++)
            {
                var item = GameObject.Instantiate(GuildWarTeamListItemPrefab, TeamList);
                item.Init(i);
                item.SetActive(true);
                for (int j = 0; j < item.SlotContainer.childCount; j++)
                {
                    listSlot.Add(item.SlotContainer.GetChild(j).GetComponent<GuildWarEmptySlot>());
                }

                _guildWarTeamListItems.Add(item);
            }
        }
        else
        {
            for (int i = 0; i < TeamList.childCount; i++)
            {
                var item = TeamList.GetChild(i).GetComponent<GuildWarTeamListItem>();
                item.Init(i);
            }
        }
    }

    public void InitChanged()
    {
        Changed.Value = false;
    }

    /// <summary>
    /// Out-of-range indices return false instead of throwing.
    /// </summary>
    public bool CanAdd(int slotIdx, int heroPromotionGrade = int.MaxValue)
    {
        if (slotIdx < 0 || slotIdx >= listSlot.Count)
        {
            return false;
        }

        return listSlot[slotIdx].CanAdd(heroPromotionGrade);
    }

    

    /// <summary>
    /// Icons come from occupied slots in the map's enumeration order, which does not follow slot
    /// order.
    /// </summary>
    public List<GuildWarGameReadyHeroIcon> GetAllGameReadyHeroIcon()
    {
        List<GuildWarGameReadyHeroIcon> result = _notEmptySlots.Values.Select((GuildWarEmptySlot emptySlot) =>
        {
            return emptySlot.GuildWarGameReadyHeroIcon;
        }).ToList();

        return result;
    }

    public bool CanAddMoreHero()
    {
        return SelectedHeroCount.Value < MAX_SELECTABLE_HERO_COUNT;
    }

    public bool IsHeroIdExist(string heroId)
    {
        return _notEmptySlots.ContainsKey(heroId);
    }

    /// <summary>
    /// Unlike IsHeroIdExist, this compares HeroIndex, so a second hero with the same index is
    /// refused even when its HeroId differs.
    /// </summary>
    public bool IsHeroIndexExist(string heroId)
    {
        foreach (var data in _notEmptySlots.Values)
        {
            if (data.GuildWarGameReadyHeroIcon.HeroIndex == heroId)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Scans in slot order and returns the first slot that accepts the grade, or -1 when none does.
    /// </summary>
    public int GetFirstEmptySlot(int heroPromotionGrade)
    {
        for (int i=0; i<listSlot.Count; i++)
        {
            if (listSlot[i].CanAdd(heroPromotionGrade))
            {
                return i;
            }
        }
        return -1;
    }

    /// <summary>
    /// Refuses a hero whose HeroId or HeroIndex is already placed. With addSlot at -1 the first
    /// accepting slot is chosen, otherwise the given slot is used directly. On success the hero is
    /// recorded, the count rises by one and Changed fires.
    /// </summary>
    public bool SelectHero(GuildWarGameReadyHeroIcon heroIconContainerInGameReady, int addSlot = -1, Vector3 tweenStartWorldPosition = default(Vector3))
    {
        if (IsHeroIdExist(heroIconContainerInGameReady.HeroData.HeroId))
        {
            return false;
        }
        if (IsHeroIndexExist(heroIconContainerInGameReady.HeroData.HeroIndex))
        {
            return false;
        }

        if (addSlot != -1)
        {
            var emptySlot = listSlot[addSlot];
            if (!emptySlot.AddHero(heroIconContainerInGameReady, tweenStartWorldPosition))
            {
                return false;
            }
        }
        else
        {
            addSlot = GetFirstEmptySlot(heroIconContainerInGameReady.HeroData.PromotionGrade.Value);
            if (addSlot == -1)
            {
                return false;
            }
            var emptySlot = listSlot[addSlot];
            if (!emptySlot.AddHero(heroIconContainerInGameReady, tweenStartWorldPosition))
            {
                return false;
            }
        }
        
        // addSlot now holds the slot actually used in either branch, so the map points at that
        // slot.
        _notEmptySlots.Add(heroIconContainerInGameReady.HeroData.HeroId, listSlot[addSlot]);
        SelectedHeroCount.Value++;
        Changed.SetValueAndForceNotify(true);

        return true;
    }

    /// <summary>
    /// Frees the hero's slot and drops its map entry; returns false when the HeroId is not placed.
    /// </summary>
    public bool UnselectHero(string heroId)
    {
        if (_notEmptySlots.ContainsKey(heroId))
        {
            var heroIconContainerInGameReady = _notEmptySlots[heroId].GuildWarGameReadyHeroIcon;
            _notEmptySlots[heroId].RemoveHero();
            _notEmptySlots.Remove(heroId);
            
            SelectedHeroCount.Value--;
            Changed.SetValueAndForceNotify(true);
            return true;
        }

        return false;
    }

    /// <summary>
    /// es1 must hold a hero. A swap is refused when either hero's PromotionGrade is below the other
    /// slot's RequireHeroPromotionGrade, while a move into an empty es2 checks only es2.
    /// </summary>
    public bool SwitchHero(GuildWarEmptySlot es1, GuildWarEmptySlot es2, Vector3 es1worldPosition)
    {
        var heroIcon = es1.GuildWarGameReadyHeroIcon;
        var otherHeroIcon = es2.GuildWarGameReadyHeroIcon;
        if (otherHeroIcon != null)
        {
            if (es2.RequireHeroPromotionGrade > heroIcon.HeroData.PromotionGrade.Value
                || es1.RequireHeroPromotionGrade > otherHeroIcon.HeroData.PromotionGrade.Value)
            {
                return false;
            }

            var es1Index = es1.SlotIndex;
            var es2index = es2.SlotIndex;
            var firstWorldPosition = heroIcon.GetComponent<RectTransform>().position;
            var secondWolrdPosition = otherHeroIcon.GetComponent<RectTransform>().position;
            // Both heroes are removed first, so the duplicate checks in SelectHero pass and both
            // target slots are empty before the heroes are added again.
            UnselectHero(heroIcon.HeroId);
            UnselectHero(otherHeroIcon.HeroId);
            // The moved hero tweens from es1worldPosition, while the other hero tweens from its
            // own current position.
            SelectHero(heroIcon, es2index, es1worldPosition);
            SelectHero(otherHeroIcon, es1Index, secondWolrdPosition);
        }
        else
        {
            if (es2.RequireHeroPromotionGrade > heroIcon.HeroData.PromotionGrade.Value)
            {
                return false;
            }
            var es2index = es2.SlotIndex;
            UnselectHero(heroIcon.HeroId);
            SelectHero(heroIcon, es2index, es1worldPosition);
        }

        return true;
    }

    /// <summary>
    /// Teams with no hero are left out of the JSON, but TeamNumber stays i + 1, so a filled third
    /// row is sent as team 3.
    /// </summary>
    public JSONArray GetTeams()
    {
        var result = new JSONArray();

        StringBuilder sb = new StringBuilder();

        for (int i = 0; i < _guildWarTeamListItems.Count; i++)
        {
            var guildWarTeamListItem = _guildWarTeamListItems[i];
            
            // An empty team still adds six backticks, the same as three empty slots, so every team
            // takes the same number of fields in the saved string.
            if (guildWarTeamListItem.IsEmptyAllSlot())
            {
                sb.Append("`````");
                sb.Append("`");
                continue;
            }

            var team = new JSONClass();
            var teamNumber = i + 1;
            team["TeamNumber"] = teamNumber;

            var heroes = new JSONArray();
            for (int j = 0; j < MAX_GUILDWAR_TEAM_SLOT_COUNT; j++)
            {
                var emptySlot = guildWarTeamListItem.GuildWarEmptySlots[j];
                if (!emptySlot.IsEmpty())
                {
                    var hero = new JSONClass();
                    var heroId = emptySlot.GuildWarGameReadyHeroIcon.HeroData.HeroId;
                    // For example, a hero in slot 1 of a team gets Position 8.
                    var heroPosition = POSITION_START_INDEX_FOR_GUILDWAR + j;

                    hero["Id"] = heroId;
                    hero["Position"] = heroPosition;
                    heroes.Add(hero);

                    sb.Append(heroId);
                    sb.Append("`");
                    sb.Append(heroPosition);
                    sb.Append("`");
                }
                else
                {
                    sb.Append("`");
                    sb.Append("`");
                }
            }
            
            team["Heroes"] = heroes;
            result.Add(team);
        }
        // Drops the final separator so the saved string ends with a field rather than a backtick.
        sb.Remove(sb.Length - 1, 1);
        MonoBehaviourSingleton<MyAccountInfo>.Instance.SetString("Setting_GuildWarSelectedHeroes", sb.ToString());
        return result;
    }
}
