/*
 * Shows the guild war reward popup with two tabs, one for the player's contribution reward and one
 * for loot boxes. Both tabs are drawn from GuildWarManager's current result and state. ApplyData
 * stores a close callback, selects the Contribute tab and redraws. While the popup is enabled, a
 * change to either reactive value redraws both tabs and may open the result popup. Claim buttons
 * post to the server, show the granted rewards and request the guild again, and OnDestroy runs the
 * stored callback.
 */
using SimpleJSON;
using System;
using System.Linq;
using System.Text;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

#region competetive
    public class GuildWarRewardPopup : PopupBase
    {
        /// <summary>
        /// Tab buttons are added in UpdateTab, and their index order must match the TabType values.
        /// </summary>
        public TabList TabList;
        /// <summary>
        /// UpdateTab reads indices 0 and 1, so at least two sprites are required.
        /// </summary>
        public Sprite[] TabButtonSprites;
        /// <summary>
        /// Widgets of the Contribute tab, filled by UpdateContributeReward; Loot is filled the same
        /// way by UpdateLootReward.
        /// </summary>
        public TabPanel Contribute;
        public TabPanel Loot;
        public CustomText GuildWarGettingVictoryPoint;
        public GuildWarRewardInfoIcon MagicGem;
        public GuildWarRewardInfoIcon GuildPoint;
        public GuildWarRewardInfoIcon GuildToken;
        /// <summary>
        /// Shown whenever Contribute.TopContainer is hidden, and hidden when it is shown.
        /// </summary>
        public GameObject EmptyPanel_ForAutoSize;
        /// <summary>
        /// Visible only when the guild won and the victory point multiplier is above 1.0.
        /// </summary>
        public CustomText MultiplierWhenWin_Messaage;
        public PrefabAttacher NormalLootPrefabAttacher;
        public PrefabAttacher LuckyLootPrefabAttacher;
        /// <summary>
        /// Reads as unopened over total; with 3 of 5 boxes still unopened it shows "3/5".
        /// </summary>
        public CustomText NormalLootRewardCount;
        public CustomText LuckyLootRewardCount;

        /// <summary>
        /// Taken from _data[0] in ApplyData and invoked in OnDestroy; it may be null, which the
        /// null check there allows.
        /// </summary>
        private Action _onDestroy;

        /// <summary>
        /// The values double as tab indices: Contribute is 0 and Loot is 1, the order in which
        /// UpdateTab adds the buttons.
        /// </summary>
        private enum TabType
        {
            Contribute,
            Loot,
        }

        #region Life cycle
        /// <summary>
        /// Tabs are built before any button is wired. Every subscription is bounded by
        /// TakeUntilDestroy and AddTo, so none outlives the popup.
        /// </summary>
        protected override void Awake()
        {
            base.Awake();
            UpdateTab();
          
            // Both info buttons open the same reward info popup.
            Contribute.RewardInfoButton.OnClickAsObservable().TakeUntilDestroy(this).Subscribe(_ =>
            {
                ShowRewardInfoPopup();
            }).AddTo(this);

            Loot.RewardInfoButton.OnClickAsObservable().TakeUntilDestroy(this).Subscribe(_ =>
            {
                ShowRewardInfoPopup();
            }).AddTo(this);

            Contribute.RewardButton.OnClickAsObservable().TakeUntilDestroy(this).Subscribe(_ =>
            {
                // Claims the contribution reward, and the server response is handed unchanged to
                // the common reward popup as its reward data.
                HTTPNetworkManager.Instance.Request("/guild-war/contribute-rewards/receive", BestHTTP.HTTPMethods.Post).TakeUntilDestroy(this).Subscribe(jData =>
                {
                    DialogManager.CreateCommonRewardPopup(
                        "{GuildWarContributeReward}", string.Empty, jData,
                        false, MyEnum.GetBySomeWhereType.GuildWarContributeRewards.ToString(), false);

                    // Requests guild data again after a claim; the handler is empty, so nothing
                    // here reacts to the reply.
                    HTTPNetworkManager.Instance.GetGuild_AsObservable().Subscribe(_2 =>
                     {
                     });
                }).AddTo(this);
            }).AddTo(this);

            Loot.RewardButton.OnClickAsObservable().TakeUntilDestroy(this).Subscribe(_ =>
            {
                // Claims loot rewards through the same flow as the contribution claim, with the
                // same popup title and source type.
                HTTPNetworkManager.Instance.Request("/guild-war/loot-rewards/receive", BestHTTP.HTTPMethods.Post).TakeUntilDestroy(this).Subscribe(jData =>
                {
                    DialogManager.CreateCommonRewardPopup(
                        "{GuildWarContributeReward}", string.Empty, jData,
                        false, MyEnum.GetBySomeWhereType.GuildWarContributeRewards.ToString(), false);

                    HTTPNetworkManager.Instance.GetGuild_AsObservable().Subscribe(_2 =>
                    {
                    });
                }).AddTo(this);
            }).AddTo(this);
        }

        private void ShowRewardInfoPopup()
        {
            MonoBehaviourSingleton<DialogManager>.Instance.CreatePopup("GuildWarRewardInfoPopup", "{GuildWarRewardInfoPopup_Title}");
        }

        /// <summary>
        /// _data[0] must hold an Action or null, since any other type makes the cast throw. The
        /// popup always opens on the Contribute tab.
        /// </summary>
        protected override void ApplyData()
        {
            _onDestroy = (Action)_data[0];

            TabList.SelectTabButtonWithClickEvent((int)TabType.Contribute);
            UpdateUI();
        }

        /// <summary>
        /// Skip(1) drops the current value that UniRx reactive properties deliver on subscribe, so
        /// only later changes trigger a redraw. TakeUntilDisable ends these subscriptions on
        /// disable, so enabling again does not stack duplicates.
        /// </summary>
        private void OnEnable()
        {
            GuildWarManager.Instance.GuildWarState
                .Skip(1)
                .TakeUntilDisable(this)
                .Subscribe(_ =>
                {
                    UpdateUI();
                    CheckShowGuildResultPopup();
                }).AddTo(this);

            GuildWarManager.Instance.GuildWarResultData
                .Skip(1)
                .TakeUntilDisable(this)
                .Subscribe(_ =>
                {
                    UpdateUI();
                    CheckShowGuildResultPopup();
                }).AddTo(this);
        }

        /// <summary>
        /// Covers a result that already exists when the popup opens, because the OnEnable
        /// subscriptions skip the initial value.
        /// </summary>
        private void Start()
        {
            CheckShowGuildResultPopup();
        }

        private void OnDestroy()
        {
            if(_onDestroy != null)
            {
                _onDestroy();
            }
        }
        
        /// <summary>
        /// Opens the result popup at most once per result Id by saving the shown Id in account
        /// info. If "A" is saved and the current Id is "B", the popup opens and "B" is saved, so
        /// later calls with "B" do nothing. A null or empty Id never opens it.
        /// </summary>
        private void CheckShowGuildResultPopup()
        {
            var resultId = GuildWarManager.Instance.GuildWarResultData.Value.Id;

            if (!string.IsNullOrEmpty(resultId) && resultId != MonoBehaviourSingleton<MyAccountInfo>.Instance.GetString("LastCheckedGuildWarResultId"))
            {
                MonoBehaviourSingleton<DialogManager>.Instance.CreatePopup("GuildWarResultPopup", "{GuildWarResultPopup_Title}");
                MonoBehaviourSingleton<MyAccountInfo>.Instance.SetString("LastCheckedGuildWarResultId", resultId);
            }
        }

        #endregion

        #region UpdateUI
        /// <summary>
        /// Redraws both tabs first, then the alarm badges, all from the current GuildWarManager
        /// values.
        /// </summary>
        private void UpdateUI()
        {
            UpdateContributeReward();
            UpdateLootReward();
            RefreshTabAlarm();
        }
        #endregion

        #region Tab
        /// <summary>
        /// The two buttons are added only while the list is empty, so a second call does not
        /// duplicate them; TabList.Init runs on every call.
        /// </summary>
        private void UpdateTab()
        {
            if (TabList._tabButtonData.Count <= 0)
            {
                TabList.AddTabButtonData(new TabList.TabButtonData("{GuildwarContributeReward_Title}", MyEnum.HeroManageType.Info.ToString(), TabButtonSprites[0], string.Empty, true));
                TabList.AddTabButtonData(new TabList.TabButtonData("{GuildwarLootReward_Title}", MyEnum.HeroManageType.Reinforce.ToString(), TabButtonSprites[1], string.Empty, true));
            }
            
            TabList.Init();
        }

        /// <summary>
        /// Each tab's alarm badge shows whether that tab's reward can be claimed now.
        /// </summary>
        private bool RefreshTabAlarm()
        {
            var data = GuildWarManager.Instance.GuildWarResultData.Value;

            var contributeTabButton = TabList.GetTabButton((int)TabType.Contribute);
            contributeTabButton.SetAlarm(data.IsEnableContributeReward(), false);

            var lootTabButton = TabList.GetTabButton((int)TabType.Loot);
            lootTabButton.SetAlarm(data.IsEnableLootReward(), false);

            return false;
        }

        /// <summary>
        /// Shows only the container of the selected tab; eventValue is not read.
        /// </summary>
        public void OnClickTab(string eventValue = null)
        {
            var tabIndex = TabList.SelectedButtonIndex;

            Contribute.Container.SetActive(tabIndex == (int)TabType.Contribute);
            Loot.Container.SetActive(tabIndex == (int)TabType.Loot);
        }
        #endregion

        #region Contribute
        /// <summary>
        /// Handles three cases. During the Reward state it shows a calculating message, and when
        /// the result has no contribution panel it shows a no-record message. Otherwise it fills
        /// the full panel. Both early cases clear the list and hide the multiplier message.
        /// </summary>
        private void UpdateContributeReward()
        {
            var result = GuildWarManager.Instance.GuildWarResultData.Value;
            if(GuildWarManager.Instance.GuildWarState.Value.GuildWarStateType == MyEnum.GuildWarStateType.Reward)
            {
                Contribute.RewardButton.SetActive(false);
                Contribute.RewardInfoButton.SetActive(true);
                Contribute.TopContainer.SetActive(false);
                EmptyPanel_ForAutoSize.SetActive(true);

                Contribute.TileList.Clear();
                Contribute.TileList.UpdateLayout();

                Contribute.EmptyMessage.SetActive(true);
                Contribute.EmptyMessage.text = "{GuildWar_GuildWarCalculating}";
                MultiplierWhenWin_Messaage.SetActive(false);
                return;
            }

            if (!result._IsShowContributeRewardPanel)
            {
                Contribute.RewardButton.SetActive(false);
                Contribute.RewardInfoButton.SetActive(true);
                Contribute.TopContainer.SetActive(false);
                EmptyPanel_ForAutoSize.SetActive(true);

                Contribute.TileList.Clear();
                Contribute.TileList.UpdateLayout();

                Contribute.EmptyMessage.SetActive(true);
                Contribute.EmptyMessage.text = "{NoLastGuildWarBattleRecord}";
                MultiplierWhenWin_Messaage.SetActive(false);
                return;
            }

            // Here _IsShowContributeRewardPanel is true, so TopContainer is shown and
            // EmptyPanel_ForAutoSize is hidden.
            Contribute.TopContainer.SetActive(result._IsShowContributeRewardPanel);
            EmptyPanel_ForAutoSize.SetActive(!result._IsShowContributeRewardPanel);
            // Exactly one of the claim button and the info button is visible at a time.
            Contribute.RewardButton.SetActive(result.IsEnableContributeReward());
            Contribute.RewardInfoButton.SetActive(!result.IsEnableContributeReward());
            Loot.TileList.Init();
            Contribute.EmptyMessage.SetActive(false);

            // Grade info for the result's reward grade; it supplies the three rate fields read
            // below and the grade icon.
            var gradeRateInfo = GuildWarManager.Instance.GuildWarResultData.Value.GetGuildWarGradeInfoByRewardGrade();
            
            // Formats an amount with its rate as a truncated whole percent. On a win with
            // multiplier 1.5 and rate 0.25 it appends "(37%)" inside a color tag, because
            // 0.25*100*1.5 = 37.5 truncates to 37. Otherwise the same rate shows "(25%)" without
            // color.
            Func<int, double, string> getResourceString = (reward, rate) =>
            {
                if(result.IsWin && result._VictoryPointRewardMultiplier > 1.0)
                {
                    return Util.toGN(reward) + "<color=#28FF00FF>(" + ((int)(rate * 100.0 * result._VictoryPointRewardMultiplier)).ToString() + "%)</color>";
                }
                return Util.toGN(reward) + "(" + ((int)(rate * 100.0)).ToString() + "%)";
            };
            
            Contribute.GradeIconAttacher.Get<GradeIcon>().Init(gradeRateInfo, true);
            GuildWarGettingVictoryPoint.SetText("{GuildWarGettingVictoryPoint}", Util.toGN(result.VictoryPoint));
            MagicGem.Init("MagicGem", string.Empty, getResourceString(result._TotalMagicGem, gradeRateInfo["VictoryPointRewardMagicGemRate"].AsDouble));
            GuildPoint.Init("GuildPoint", string.Empty, getResourceString(result._TotalGuildPoint, gradeRateInfo["VictoryPointRewardGuildPointRate"].AsDouble));
            GuildToken.Init("GuildToken", string.Empty, getResourceString(result._TotalGuildToken, gradeRateInfo["VictoryPointRewardGuildTokenRate"].AsDouble));
            
            if (result.IsWin && result._VictoryPointRewardMultiplier > 1.0) {
                MultiplierWhenWin_Messaage.SetText("{GuildWarVictoryPointRewardMultiplierWhenWin_Messaage}", result._VictoryPointRewardMultiplier);
                MultiplierWhenWin_Messaage.SetActive(true);
            } else {
                MultiplierWhenWin_Messaage.SetActive(false);
            }
            // 내 리워드 아이템 제일 처음 붙여도록.
            var myMemberData = result.Members.Where(jData => jData["Nickname"].Value == MonoBehaviourSingleton<MyAccountInfo>.Instance.Nickname.Value).First();
            // i starts at -1, so the pre-increment gives index 0 to the player's own row. First
            // above throws when no member carries the player's nickname.
            int i = -1;
            var item = Contribute.TileList.GetItem<GuildWarContributeRewardListItem>(++i);
            item.Init(myMemberData);
            
            // Other members take indices 1, 2 and onward in Members order. Every entry with the
            // player's nickname is skipped, so the player's row is not repeated.
            foreach (var data in result.Members)
            {
                if (data["Nickname"].Value == MonoBehaviourSingleton<MyAccountInfo>.Instance.Nickname.Value)
                {
                    continue;
                }

                var jData = Contribute.TileList.GetItem<GuildWarContributeRewardListItem>(++i);
                jData.Init(data);
            }

            Contribute.TileList.UpdateLayout();
        }
        #endregion

        #region Loot
        /// <summary>
        /// Follows the same three cases as the Contribute tab, without the auto-size panel and the
        /// multiplier message.
        /// </summary>
        private void UpdateLootReward()
        {
            var result = GuildWarManager.Instance.GuildWarResultData.Value;

            if (GuildWarManager.Instance.GuildWarState.Value.GuildWarStateType == MyEnum.GuildWarStateType.Reward)
            {
                Loot.RewardButton.SetActive(false);
                Loot.RewardInfoButton.SetActive(true);
                Loot.TopContainer.SetActive(false);

                Loot.TileList.Clear();
                Loot.TileList.UpdateLayout();

                Loot.EmptyMessage.SetActive(true);
                Loot.EmptyMessage.text = "{GuildWar_GuildWarCalculating}";
                return;
            }

            if (!result._IsShowLootRewardPanel)
            {
                Loot.RewardButton.SetActive(false);
                Loot.RewardInfoButton.SetActive(true);
                Loot.TopContainer.SetActive(false);

                Loot.TileList.Clear();
                Loot.TileList.UpdateLayout();

                Loot.EmptyMessage.SetActive(true);
                Loot.EmptyMessage.text = "{NoLastGuildWarBattleRecord}";
                return;
            }

            Loot.TopContainer.SetActive(result._IsShowLootRewardPanel);
            Loot.RewardButton.SetActive(result.IsEnableLootReward());
            Loot.RewardInfoButton.SetActive(!result.IsEnableLootReward());
            Loot.TileList.Init();
            Loot.EmptyMessage.SetActive(false);
            
            var gradeRateInfo = GuildWarManager.Instance.GuildWarResultData.Value.GetGuildWarGradeInfoByRewardGrade();
            Loot.GradeIconAttacher.Get<GradeIcon>().Init(gradeRateInfo, true);

            // Both box icons come from random-box indices in the grade info, each with count 1 and
            // a tooltip shown on tap.
            NormalLootPrefabAttacher.Get<PropertyIcon>().Init("RandomBox", gradeRateInfo["NormalLootRewardRandomBoxIndex"].Value, 1, MyEnum.RareEffectType.Default);
            NormalLootPrefabAttacher.Get<PropertyIcon>().EnableClickTooltip = true;
            LuckyLootPrefabAttacher.Get<PropertyIcon>().Init("RandomBox", gradeRateInfo["LuckyLootRewardRandomBoxIndex"].Value, 1, MyEnum.RareEffectType.Default);
            LuckyLootPrefabAttacher.Get<PropertyIcon>().EnableClickTooltip = true;

            NormalLootRewardCount.text = result._UnopenedNormalCount + "/" + result._TotalNormalCount;
            LuckyLootRewardCount.text = result._UnopenedLuckyCount + "/" + result._TotalLuckyCount;

            // One icon per guild member at indices 0, 1 and onward, each also given the grade
            // info.
            int i = -1;
            foreach (var data in result.GuildMembers)
            {
                var item = Loot.TileList.GetItem<GuildWarLootRewardIcon>(++i);
                item.Init(data, gradeRateInfo);
            }

            Loot.TileList.UpdateLayout();
        }
        #endregion

        /// <summary>
        /// Serializable, so each tab's widgets are assigned as one group in the Inspector; both
        /// tabs share this shape.
        /// </summary>
        [Serializable]
        public struct TabPanel
        {
            public GameObject Container;
            public CustomText EmptyMessage;
            public TileList TileList;
            public GameObject TopContainer;
            public PrefabAttacher GradeIconAttacher;
            public ExtendButton RewardButton;
            public ExtendButton RewardInfoButton;
        }
    }

#endregion // competetive
