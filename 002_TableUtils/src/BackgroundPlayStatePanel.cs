/*
 * Shows the progress of a background (automatic, repeated) play of a campaign or episode stage:
 * Init reads the running record from MyAccountInfo, resolves the stage row from the tables and
 * builds the title. OnEnable then wires the stop and complete buttons and a one-second refresh,
 * and draws everything once through UpdateUI. UpdateUI fills both sides' hero slots and, while the
 * run is unfinished, starts a looping coroutine that animates the icons. The fields _jData and
 * _jPveGameInfo and the two icon lists are the state shared between these steps, so Init must run
 * before the panel is enabled.
 */
using UnityEngine;
using SimpleJSON;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using System;
using UniRx;
using System.Collections.Generic;
using System.Collections;

public class BackgroundPlayStatePanel : PopupBase
{
    [SerializeField] public CustomText Title = null;
    [SerializeField] public CustomText GameName = null;
    [SerializeField] public RectTransform MyHero5Container = null;
    [SerializeField] public RectTransform MyHero7Container = null;
    [SerializeField] public RectTransform Enemy5Container = null;
    [SerializeField] public RectTransform Enemy7Container = null;
    [SerializeField] public RectTransform MyHero7Container_Battle = null;
    [SerializeField] public RectTransform Enemy7Container_Battle = null;

    [SerializeField] public HeroIconForBackgrondPlayState PrefabHeroIconForBackgroundPlayState = null;

    [SerializeField] public GameObject GageContainer = null;
    [SerializeField] public Image GageBar = null;
    [SerializeField] public CustomText GageText = null;
    [SerializeField] public CustomText CountAndTimeDesc = null;

    [SerializeField] public ExtendButton StopButton = null;
    [SerializeField] public ExtendButton CompleteButton = null;

    string _GameTitle = string.Empty;
    MyEnum.GAME_MODE _GameMode = MyEnum.GAME_MODE.None;
    MyEnum.BattlePositionType _battlePositionType = MyEnum.BattlePositionType._5vs5;
    /// <summary>
    /// Background play record from MyAccountInfo; the code reads Act, Step, Index, Difficulty,
    /// SecondsPerPlay, Count, StartedAt and SelectedHeroes from it.
    /// </summary>
    JSONNode _jData = null;
    int _SecondPerPlay = 0;
    JSONNode _jPveGameInfo = null;

    /// <summary>
    /// Filled by UpdateUI in slot order and reused by StartFighting and ResetHeroPosition to move
    /// and reset the same icons.
    /// </summary>
    List<HeroIconForBackgrondPlayState> listMyHeroes = new List<HeroIconForBackgrondPlayState>();
    List<HeroIconForBackgrondPlayState> listEnemyHeroes = new List<HeroIconForBackgrondPlayState>();

    /// <summary>
    /// Only Episode and Campaign load data and resolve a stage; any other mode only stores
    /// _GameMode.
    /// </summary>
    public void Init(MyEnum.GAME_MODE gameMode)
    {
        _GameMode = gameMode;
        if (_GameMode == MyEnum.GAME_MODE.Episode || _GameMode == MyEnum.GAME_MODE.Campaign)
        {
            if (_GameMode == MyEnum.GAME_MODE.Campaign)
            {
                _jData = MonoBehaviourSingleton<MyAccountInfo>.Instance.CampaignBackgroundPlay.Value;

                // Step is 1-based: Step 3 picks element 2 of the campaign's PveGameIndices list.
                int act_order = _jData["Act"].AsInt;
                int step_order = _jData["Step"].AsInt;
                // Enum.Parse throws if the stored Difficulty text is not a member name of
                // CampaignDifficulty.
                MyEnum.CampaignDifficulty difficulty = (MyEnum.CampaignDifficulty)Enum.Parse(typeof(MyEnum.CampaignDifficulty), _jData["Difficulty"].Value);
                string campaign_key = Util.GetCampaignIndex(difficulty, act_order);

                string pveGameIndex = (string)TableUtils.Tables.CampaignInfo.Get(campaign_key, "PveGameIndices")[step_order - 1];
                _jPveGameInfo = TableUtils.Tables.PveGameInfo.Get(pveGameIndex);
                var jCampaignInfo = JSONManager.GetSJObject("CampaignInfo", true)[campaign_key];

                // The title begins with a braced key built from the difficulty text, followed by
                // the stage name.
                _GameTitle = "{GameReadyTitleCampaign" + _jData["Difficulty"].Value + "}";
                _GameTitle += " " + (string)_jPveGameInfo["Name"];

                _battlePositionType = TableUtils.Tables.PveGameInfo.GetBattlePositionType(pveGameIndex);
            }
            else
            {
                _jData = MonoBehaviourSingleton<MyAccountInfo>.Instance.EpisodeBackgroundPlay.Value;

                string episode_key = _jData["Index"].Value;
                int step_order = _jData["Step"].AsInt;
                MyEnum.EpisodeDifficultyType difficulty = (MyEnum.EpisodeDifficultyType)Enum.Parse(typeof(MyEnum.EpisodeDifficultyType), _jData["Difficulty"].Value);

                var difficultyInfo = TableUtils.Tables.EpisodeDifficultyInfo.GetBy(episode_key, _jData["Difficulty"].Value);
                // Same 1-based step lookup as for campaigns, but the index list comes from the
                // episode's row for this difficulty.
                string pveGameIndex = (string)difficultyInfo["PveGameIndices"][step_order - 1];
                var jEpisodeInfo = TableUtils.Tables.EpisodeInfo.Get(episode_key);
                _jPveGameInfo = TableUtils.Tables.PveGameInfo.Get(pveGameIndex);

                _GameTitle = Util.FormatTranslationString("GameReadyTitleEpisode", jEpisodeInfo["Name"].Value, Util.FormatTranslationString(ConstVar.EpisodeDifficultyTypeNames_ByEpisodeDifficultyType[difficulty]), _jPveGameInfo["Name"].Value);

                _battlePositionType = TableUtils.Tables.EpisodeDifficultyInfo.GetBattlePositionType(episode_key, difficulty, step_order);
            }

            // Kept apart from _jData so the stop request can send it.
            _SecondPerPlay = _jData["SecondsPerPlay"].AsInt;
        }
    }

    /// <summary>
    /// Every subscription ends with TakeUntilDisable, so each enable builds a fresh set; a panel
    /// whose Init was never called (mode None) does nothing here.
    /// </summary>
    private void OnEnable()
    {
        if (_GameMode == MyEnum.GAME_MODE.None) return;

        // Before the stop request, each selected hero's current Level and Exp are recorded under
        // its Id; a hero missing from the account gets an empty entry.
        StopButton.OnClickAsObservable().TakeUntilDisable(this).Subscribe(_ =>
        {
            // 스탑버튼 눌러도 비정상 값으로만 들어온 값은 보상이 지급되지 않습니다... 그것에 대한 예외 처리 및 보상 지급 처리
            JSONNode jPrevHeroes = new JSONClass();
            foreach (JSONNode item in _jData["SelectedHeroes"].AsArray)
            {
                JSONNode jHero = new JSONClass();
                var heroData = MonoBehaviourSingleton<MyAccountInfo>.Instance.GetHeroData(item["Id"].Value);
                if (heroData != null)
                {
                    jHero["Level"] = heroData.Level.Value;
                    jHero["Exp"] = heroData.Exp.Value;
                }

                jPrevHeroes[item["Id"].Value] = jHero;
            }
            
            // 현재 서버 시간을 기준으로 진행 횟수 값을 지급합니다.
            Action deleteBackgroundPlayAndRequestServerTime = () =>
            {
                if (_GameMode == MyEnum.GAME_MODE.Campaign)
                {
                    MyEnum.CampaignDifficulty difficulty = (MyEnum.CampaignDifficulty)Enum.Parse(typeof(MyEnum.CampaignDifficulty), _jData["Difficulty"].Value);
                    MonoBehaviourSingleton<HTTPNetworkManager>.Instance.Campaign_BackgroundPlayComplete_AsObservable(difficulty, _GameTitle, jPrevHeroes, _SecondPerPlay).TakeUntilDisable(this).Subscribe(_data =>
                    {

                    });
                }
                else if (_GameMode == MyEnum.GAME_MODE.Episode)
                {
                    MonoBehaviourSingleton<HTTPNetworkManager>.Instance.Episode_BackgroundPlayComplete_AsObservable(_GameTitle, jPrevHeroes, _SecondPerPlay, _jData["Index"].Value, _jData["Difficulty"].Value).TakeUntilDisable(this).Subscribe(_data =>
                    {

                    });
                }
            };
            MonoBehaviourSingleton<DialogManager>.Instance.CreateMessageWithAction("BackgroundPlayStopMessage", deleteBackgroundPlayAndRequestServerTime);
        }).AddTo(this);

        // Completion handling is left to MyAccountInfo for this mode.
        CompleteButton.OnClickAsObservable().TakeUntilDisable(this).Subscribe(_ =>
        {
            MonoBehaviourSingleton<MyAccountInfo>.Instance.CheckBackgroundPlayEnd(_GameMode);
        }).AddTo(this);

        // The first tick comes a second after enabling, which is why UpdateUI is called directly
        // below.
        Observable.Interval(TimeSpan.FromSeconds(1)).TakeUntilDisable(this).Subscribe(
            _ =>
            {
                UpdateUIProgress();
            });

        UpdateUI();
    }

    void OnDestroy()
    {
        StopAllCoroutines();
    }

    /// <summary>
    /// Derives progress from elapsed server time. Example: SecondsPerPlay 60, Count 5, 130 s
    /// elapsed gives complete_count 2, left_time 10, a gauge of 10/60 ≈ 0.17 and total_left 170 s;
    /// the run ends at 300 s.
    /// </summary>
    void UpdateUIProgress()
    {
        CMDateTime startTime = CMDateTime.ParseFromUTC(_jData["StartedAt"].Value);
        CMDateTime endTime = startTime + TimeSpan.FromSeconds(_jData["SecondsPerPlay"].AsInt * _jData["Count"].AsInt);

        TimeSpan task_pass_time = startTime.GetPastTimeSpan();
        int pass_time = (int)(task_pass_time.TotalSeconds);

        // 수행된 갯수
        int complete_count = pass_time / _jData["SecondsPerPlay"].AsInt;
        // 수행된 갯수 이후 남은 시간 찾기
        int left_time = pass_time > 0 ? pass_time % _jData["SecondsPerPlay"].AsInt : 0;

        // 완료된 시간
        int total_time = _jData["Count"].AsInt * _jData["SecondsPerPlay"].AsInt;
        var total_left = TimeSpan.FromSeconds(total_time-pass_time);

        // Past the last run, the count is capped at Count and the gauge is shown as full.
        if (complete_count >= _jData["Count"].AsInt)
        {
            complete_count = _jData["Count"].AsInt;
            left_time = 0;

            GageBar.fillAmount = 1.0f;
            GageText.SetText("{BackgroundPlay_State_End}");
        }
        else
        {            
            // Exactly on a run boundary: with at least one run done the gauge stays full and shows
            // one whole run's length; before any time has passed it is empty.
            if (left_time <= 0)
            {
                if (complete_count >= 1)
                {
                    GageBar.fillAmount = 1.0f;
                    GageText.text = CMDateTime.GetLeftTimeString(TimeSpan.FromSeconds(_jData["SecondsPerPlay"].AsInt), false);
                }
                else
                {
                    GageBar.fillAmount = 0.0f;
                    GageText.text = CMDateTime.GetLeftTimeString(TimeSpan.FromSeconds(left_time), false);
                }
            }
            else
            {
                GageBar.fillAmount = (float)(left_time) / (float)_jData["SecondsPerPlay"].AsFloat;
                GageText.text = CMDateTime.GetLeftTimeString(TimeSpan.FromSeconds(left_time), false);
            }
        }
        
        // The finished state is decided by comparing the end time with server time, not by
        // complete_count; it swaps the buttons, stops the fighting loop and puts the icons back in
        // their slots.
        if (endTime < CMDateTime.ServerNow)
        {
            CompleteButton.SetActive(true);
            StopButton.SetActive(false);
            CountAndTimeDesc.SetText("{0}/{1}({BackgroundPlay_State_End})", complete_count, _jData["Count"].AsInt);
            Title.SetText("{BackgroundPlayStatePanel_End_Title}");

            StopAllCoroutines();
            ResetHeroPosition();
        }
        else
        {
            CompleteButton.SetActive(false);
            StopButton.SetActive(true);
            string left_time_desc = Util.FormatTranslationString("BackgroundPlayStatePanel_LeftTime", CMDateTime.GetLeftTimeString(total_left, false));
            CountAndTimeDesc.SetText("{0}/{1}({2})", complete_count, _jData["Count"].AsInt, left_time_desc);
            Title.SetText("{BackgroundPlayStatePanel_Doing_Title}");
        }
    }

    /// <summary>
    /// Refreshes progress, then rebuilds the hero icons of both sides and starts the animation loop
    /// if the run is still going.
    /// </summary>
    void UpdateUI()
    {
        UpdateUIProgress();

        // 게임 타이틀
        GameName.SetText(_GameTitle);

        // Maps a container's child index to a formation position: in the 5-slot layout, child 2
        // shows the hero at position 7. A container with more children than its array has entries
        // would throw.
        int[] separated5 = new[] { 4, 5, 7, 8, 9 };
        int[] separated7 = new[] { 0, 1, 3, 4, 5, 7, 8 };

        // Dictionary.Add throws if two selected heroes share a Position.
        Dictionary<int, JSONNode> msHeroNode = new Dictionary<int, JSONNode>();
        foreach (JSONNode sNode in _jData["SelectedHeroes"].AsArray)
        {
            msHeroNode.Add(sNode["Position"].AsInt, sNode);
        }

        RectTransform myHeroContainer = null;
        int[] myHeroPositions = null;
        if (_battlePositionType == MyEnum.BattlePositionType._7vs7)
        {
            MyHero5Container.SetActive(false);
            MyHero7Container.SetActive(true);
            myHeroContainer = MyHero7Container;
            myHeroPositions = separated7;
        }
        else
        {
            MyHero5Container.SetActive(true);
            MyHero7Container.SetActive(false);
            myHeroContainer = MyHero5Container;
            myHeroPositions = separated5;
        }

        listMyHeroes.Clear();
        int myCount = myHeroContainer.childCount;
        for (int i=0; i<myCount; ++i)
        {
            var slot = myHeroContainer.GetChild(i).gameObject;

            // Old icons are destroyed first, so enabling the panel again does not stack icons in a
            // slot.
            slot.transform.DestroyAllChildren();
            int positionIndex = myHeroPositions[i];

            if (msHeroNode.ContainsKey(positionIndex))
            {
                GameObject iconGo = Util.InstantiateAttachResizeToParent(slot.transform, PrefabHeroIconForBackgroundPlayState.gameObject, true);
                HeroIconForBackgrondPlayState heroIcon = iconGo.GetComponent<HeroIconForBackgrondPlayState>();
                var node = msHeroNode[positionIndex];
                // The slot index i is passed so the icon can later be matched with the same child
                // in the battle container.
                heroIcon.InitMyHero(node, i);
                listMyHeroes.Add(heroIcon);
            }
        }

        Dictionary<int, JSONNode> msEnemyHeroNode = new Dictionary<int, JSONNode>();
        foreach (JSONNode sNode in _jPveGameInfo["EnemyHeroes"].AsArray)
        {
            msEnemyHeroNode.Add(sNode["Position"].AsInt, sNode);
        }

        RectTransform enemyHeroContainer = null;
        int[] enemyHeroPositions = null;
        // Unlike the player's side, the enemy layout is chosen by enemy count: more than five uses
        // the 7-slot container.
        if (msEnemyHeroNode.Count > 5)
        {
            Enemy5Container.SetActive(false);
            Enemy7Container.SetActive(true);
            enemyHeroPositions = separated7;
            enemyHeroContainer = Enemy7Container;
        }
        else
        {
            Enemy5Container.SetActive(true);
            Enemy7Container.SetActive(false);
            enemyHeroContainer = Enemy5Container;
            enemyHeroPositions = separated5;
        }
        // All enemies share the stage's evolve grade, promotion grade and level.
        int enemyEvolve = _jPveGameInfo["EnemyEvolveGrade"].AsInt;
        int enemyPromotion = _jPveGameInfo["EnemyPromotionGrade"].AsInt;
        int enemyHeroLevel = _jPveGameInfo["EnemyHeroLevel"].AsInt;
        int enemySkillLevel = _jPveGameInfo["EnemySkillLevel"].AsInt;

        listEnemyHeroes.Clear();
        int enemyCount = enemyHeroContainer.childCount;
        for (int i=0; i<enemyCount; ++i)
        {
            var slot = enemyHeroContainer.GetChild(i).gameObject;

            slot.transform.DestroyAllChildren();
            int positionIndex = enemyHeroPositions[i];

            if (msEnemyHeroNode.ContainsKey(positionIndex))
            {
                GameObject iconGo = Util.InstantiateAttachResizeToParent(slot.transform, PrefabHeroIconForBackgroundPlayState.gameObject, true);
                HeroIconForBackgrondPlayState heroIcon = iconGo.GetComponent<HeroIconForBackgrondPlayState>();
                var slotNode = msEnemyHeroNode[positionIndex];
                heroIcon.InitEnemyHero(slotNode, enemyEvolve, enemyPromotion, enemyHeroLevel, i);
                listEnemyHeroes.Add(heroIcon);
            }
        }

        CMDateTime startTime = CMDateTime.ParseFromUTC(_jData["StartedAt"].Value);
        CMDateTime endTime = startTime + TimeSpan.FromSeconds(_jData["SecondsPerPlay"].AsInt * _jData["Count"].AsInt);        

        // The loop starts only while the run is still going; once the run has ended,
        // UpdateUIProgress stops it.
        if (endTime > CMDateTime.ServerNow)
        {
            StartCoroutine(StartFighting());
        }
    }

    /// <summary>
    /// Endless cycle of about six seconds plus a few frames: move icons to battle positions (1.5
    /// s), play the walk, +1 for the player and -1 for enemies (1.5 s), show enemy skeletons (1.5
    /// s), reset positions, then pause (1.5 s).
    /// </summary>
    public IEnumerator StartFighting()
    {
        while (true)
        {
            // 완료된거 slot 셋팅하는거랑 순서 꼬여서...1프레임 기다려주자
            yield return null;

            float durationForMove = 1.5f;

            // 적과 나의 위치를 재 셋팅한다.
            int idxMySlot = 0;
            listMyHeroes.ForEach(icon =>
            {
                RectTransform rIcon = icon.GetComponent<RectTransform>();
                // Both layouts move into the 7-slot battle containers; ClientSlot must be a valid
                // child index there.
                RectTransform rTrg = MyHero7Container_Battle.GetChild(icon.ClientSlot).GetComponent<RectTransform>();                
                var worldBottomPos = rTrg.transform.position;                
                // The target is a world position, so the icon moves in world space away from its
                // own slot.
                iTween.MoveTo(icon.gameObject, worldBottomPos, durationForMove);
                idxMySlot++;
            });

            int idxEnemySlot = 0;
            listEnemyHeroes.ForEach(icon =>
            {
                RectTransform t = icon.GetComponent<RectTransform>();                
                RectTransform rTrg = Enemy7Container_Battle.GetChild(icon.ClientSlot).GetComponent<RectTransform>();
                var worldBottomPos = rTrg.transform.position;
                iTween.MoveTo(icon.gameObject, worldBottomPos, durationForMove);
                idxEnemySlot++;
            });
            yield return new WaitForSeconds(durationForMove);

            float duration = 1.5f;

            // 정해진 진영에 따라 또각또각 걸어가는 모션 재생
            listMyHeroes.ForEach(icon =>
            {
                icon.StartFightingAnimation(duration, 1);                
            });

            listEnemyHeroes.ForEach(icon =>
            {
                icon.StartFightingAnimation(duration, -1);
            });
            yield return new WaitForSeconds(duration);

            // 골격만 나온다
            listEnemyHeroes.ForEach(icon =>
            {
                // Only enemy icons show the skeleton view, for 1.5 seconds, before it is turned
                // off again.
                icon.ShowSkeleton(true);
            });
            yield return new WaitForSeconds(1.5f);

            listEnemyHeroes.ForEach(icon =>
            {
                icon.ShowSkeleton(false);
            });
            // A frame passes after hiding the skeletons and before the icons are reset.
            yield return null;
            ResetHeroPosition();
            yield return new WaitForSeconds(1.5f);
        }
    }

    /// <summary>
    /// Zero local position puts each icon back on its slot's pivot; it is called from the loop and
    /// from the finished state.
    /// </summary>
    void ResetHeroPosition()
    {
        listMyHeroes.ForEach(icon =>
        {
            RectTransform t = icon.GetComponent<RectTransform>();
            t.localPosition = Vector3.zero;
            icon.ShowSkeleton(false);
        });

        listEnemyHeroes.ForEach(icon =>
        {
            RectTransform t = icon.GetComponent<RectTransform>();
            t.localPosition = Vector3.zero;
            icon.ShowSkeleton(false);
        });
    }
}
