/*
 * Drives the guild war map screen: Awake wires the buttons to popups and panels, builds a from/to
 * lookup of path images from their child names, and reads the occupy effect duration from a config
 * table. OnEnable subscribes to three reactive values of the guild war manager, so any state, data
 * or application change reruns UpdateUI. UpdateUI hides every section and shows only those that
 * match the current state type. It restarts the one-second countdowns held in _disposable, rebinds
 * spots if the team side changed, then marks spots and paths from the server spot data. The public
 * Init resets spots and, when a guild war battle result is pending, plays the occupy animation or
 * opens the spot info panel before hiding the loading screen.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using SimpleJSON;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Controller of GuildWarMapPanel
/// </summary>
public class GuildWarMapPanel : MonoBehaviourSingleton<GuildWarMapPanel>
{
	/// <summary>
	/// The default of 5 is replaced in Awake by the config value of the same name, and Init passes
	/// it as the wait time of the occupy animation.
	/// </summary>
	public float SpotOccupyDirectionSeconds = 5f; //차지된 Spot에 대한 연출효과 출력 시간(단위: Sec)

	public GameObject GuildWarSpotsContainer;
	public GameObject PathImagesContainer;

	public GuildWarMapTimer GuildWarMapTimer;
	public GuildWarMapScore GuildWarMapScoreA;
	public GuildWarMapScore GuildWarMapScoreB;

	public ExtendButton ShowGuildWarCurrentStatePopupButton;
	public ExtendButton ShowGuildWarHistoryPopupButton;
	public ExtendButton ShowGuildWarGameReadyPanelButton;
	public GameObject ShowGuildWarGameReadyPanelButtonEffect;
	public ExtendButton ResetGuildWarApplicationButton;
	public Image BreakTimeCoverImage;

	public GameObject Block_Container;
	public CustomText Block_TitleText;
	public CustomText Block_LeftTimeText;

	public GameObject Result_Container;
	public Image Result_WinImage;
	public CustomText Result_DescText;
	public CustomText Result_LeftTimeText;

	public GameObject NoGuildWarMemberDescContainer;
	public CustomText NoGuildWarMemberDescText;

	public ScrollRect MapScrollRect; //(UIScrollView)
	public GuildWarSpotOccupyInfo GuildWarSpotOccupyInfo;
	public Image DeactiveCoverImage;

	/// <summary>
	/// A snapshot of the manager's state that UpdateUI overwrites on every refresh, so UpdateSpots
	/// switches on the same value UpdateUI used.
	/// </summary>
	GuildWarState _guildWarState = GuildWarManager.DefaultGuildWarState;
	/// <summary>
	/// Keyed by table spot number, the values of the team's spot list. Server spot data, battle
	/// results and AttackableSpots entries are all resolved through this map.
	/// </summary>
	Dictionary<string, GuildWarSpot> _guildWarSpots = new Dictionary<string, GuildWarSpot>();
	/// <summary>
	/// Keyed by the 1-based slot index that is also the child object name in
	/// GuildWarSpotsContainer. Path image names use these indices, so UpdateSpots looks up path
	/// ends here. Both maps point to the same GuildWarSpot components.
	/// </summary>
	Dictionary<string, GuildWarSpot> _guildWarSpotsForMap = new Dictionary<string, GuildWarSpot>();	//Map화면에 표시되는 GuildWarSpot목록

	/// <summary>
	/// Outer key is the slot index before the hyphen in a path image name, inner key the one after
	/// it; "3-5" is stored as _pathImages["3"]["5"].
	/// </summary>
	Dictionary<string, Dictionary<string, Image>> _pathImages = new Dictionary<string, Dictionary<string, Image>>(); //fromSpotNumber-toSpotNumber
	/// <summary>
	/// The team side the spots were last bound for; InitSpots compares against it and rebinds only
	/// when the side flips or a refresh is forced.
	/// </summary>
	bool _isMyGuildWarTeamTypeA = default(bool);

	/// <summary>
	/// Holds the countdown interval subscriptions. UpdateUI clears it first so intervals from an
	/// earlier refresh stop writing once the state changes.
	/// </summary>
	CompositeDisposable _disposable = new CompositeDisposable();
	//=====================================
	// 매소드
	//=====================================
	#region MonoBehaviour methods

	void Awake()
	{
		base.Awake();

		// AddTo(this) ties each click subscription to this object's lifetime, so they are made
		// once here rather than on every enable.
		ShowGuildWarCurrentStatePopupButton.OnClickAsObservable()
			.Subscribe(_ => MonoBehaviourSingleton<DialogManager>.Instance.CreatePopup("GuildWarCurrentStatePopup", "{GuildWarCurrentStatePopup_Title}"))
			.AddTo(this);

		ShowGuildWarHistoryPopupButton.OnClickAsObservable()
			.Subscribe(_ => MonoBehaviourSingleton<DialogManager>.Instance.CreatePopup("GuildWarHistoryPopup", "{GuildWarHistoryPopup_Title}"))
			.AddTo(this);

		ShowGuildWarGameReadyPanelButton.OnClickAsObservable()
			.Subscribe(_ => MonoBehaviourSingleton<PanelLayerManager>.Instance.ShowPanel(MyEnum.PanelType.GuildWarGameReady, null))
			.AddTo(this);

		// The reset goes through a confirmation message, and the action runs only after the user
		// accepts it.
		ResetGuildWarApplicationButton.OnClickAsObservable()
			.Subscribe(_ =>
					   MonoBehaviourSingleton<DialogManager>.Instance.CreateMessageWithAction("GuildWar_ResetApplicationConfirmMessage", () =>
																						  {
																							  // The state, application status and guild master
																							  // rank are checked again at confirm time because
																							  // they can change while the message is open. These
																							  // are the same three conditions that make the button
																							  // visible in UpdateUI.
																							  if (GuildWarManager.Instance.GuildWarState.Value.GuildWarStateType != MyEnum.GuildWarStateType.Prepare)
																								  return;

																							  if (!GuildWarManager.Instance.IsApplicationCompleted)
																								  return;

																							  if (!MonoBehaviourSingleton<MyAccountInfo>.Instance.IsGuildMaster())
																								  return;

																							  // After the server accepts the cancel, the panel
																							  // holding this map is hidden.
																							  MonoBehaviourSingleton<HTTPNetworkManager>.Instance.GuildWarMatchCancel_AsObservable()
																								  .Subscribe(__ => MonoBehaviourSingleton<PanelLayerManager>.Instance.HideTopOrAllSpecificPanels(gameObject));
																						  })
			)
			.AddTo(this);

		//PathImageContainer 에서 Path Image 목록 목록 불러오기
		for (int i = 0; i < PathImagesContainer.transform.childCount; i++)
		{
			// Each child must carry an Image and be named "from-to" with slot indices; a name
			// without a hyphen leaves spotNumbers with one element and indexing [1] throws.
			Image pathImage = PathImagesContainer.transform.GetChild(i).GetComponent<Image>();
			string[] spotNumbers = pathImage.name.Split('-');
			string fromSpotNumber = spotNumbers[0];
			string toSpotNumber = spotNumbers[1];

			Dictionary<string, Image> toPathImages = null;

			if (_pathImages.ContainsKey(fromSpotNumber))
				toPathImages = _pathImages[fromSpotNumber];
			else
			{
				toPathImages = new Dictionary<string, Image>();
				_pathImages.Add(fromSpotNumber, toPathImages);
			}

			// A repeated from/to pair keeps the first image found and ignores later ones.
			if (!toPathImages.ContainsKey(toSpotNumber))
				toPathImages.Add(toSpotNumber, pathImage);
		}

		// This overrides any value set in the inspector, and it happens before Init can start an
		// animation with it.
		SpotOccupyDirectionSeconds = TableUtils.Tables.GuildWarConfigInfo.GetFloat("SpotOccupyDirectionSeconds");

		//초기화
		InitSpots(true);
		// Spots are bound and then emptied, so the map shows no ownership until UpdateSpots draws
		// server data.
		ClearSpots();
	}

	/// <summary>
	/// ReactiveProperty replays its current value on subscribe, so Skip(1) drops that replay and
	/// only real changes trigger UpdateUI. TakeUntilDisable ends each stream on disable, so every
	/// enable builds fresh subscriptions without stacking them.
	/// </summary>
	void OnEnable()
	{
		//GuildWarState 변경시
		GuildWarManager.Instance.GuildWarState
			.Skip(1)
			.TakeUntilDisable(this)
			.Subscribe(_ =>
					   {
						   // The snapshot is refreshed before UpdateUI, which also reads the state
						   // again itself.
						   _guildWarState = GuildWarManager.Instance.GuildWarState.Value;
						   UpdateUI();
					   }
			)
			.AddTo(this);

		//GuildWarData 변경시
		GuildWarManager.Instance.GuildWarData
			.Skip(1)
			.TakeUntilDisable(this)
			.Subscribe(_ =>
					   {
						   UpdateUI();
					   }
			)
			.AddTo(this);

		//상대 길드정보 변경시
		GuildWarManager.Instance.GuildWarApplicationData
			.Skip(1)
			.TakeUntilDisable(this)
			.Subscribe(_ =>
					   {
						   UpdateUI();
					   }
			)
			.AddTo(this);
	}

	void OnDisable()
	{

	}

	#endregion MonoBehaviour

	/// <summary>
	/// Map에 표시되는 {길드전 구역} 모두(19개) 초기화
	/// </summary>
	/// <param name="forceRefresh"></param>
	private void InitSpots(bool forceRefresh)
	{
		// The map layout is fixed, but which table spot sits in each slot depends on whether my
		// guild is team A or B.
		bool isMyGuildWarTeamTypeA = GuildWarManager.Instance.MyGuildWarTeamType == MyEnum.GuildWarTeamType.A;
		// A rebuild is needed when it is forced or when the side differs from the one the spots
		// were last bound for.
		bool needRefresh = forceRefresh || isMyGuildWarTeamTypeA != _isMyGuildWarTeamTypeA;

		_isMyGuildWarTeamTypeA = isMyGuildWarTeamTypeA;

		if (needRefresh)
		{
			_guildWarSpots.Clear();
			_guildWarSpotsForMap.Clear();
			// This is the ordered list of table spot numbers for my side. Slot i+1 gets entry i,
			// so if the list began with 7, child "1" would be bound to table spot "7".
			List<int> spotNumbers = ConstVar.GuildWarSpotNumbers_ByGuildWarTeamType[GuildWarManager.Instance.MyGuildWarTeamType];
			JSONNode spotTable = TableUtils.Tables.GuildWarSpotInfo.GetTable();

			for (int i = 0; i < spotNumbers.Count; i++)
			{
				string indexNumber = (i + 1).ToString(); //자신의 데이터, 상대의 맵에 표시될 번호.
				string spotNumber = spotNumbers[i].ToString();
				string spotNumberAsString = spotNumber; //parameter에 넘길 용도.

				JSONNode spotInfo = spotTable[spotNumber];
				// The table's OwnerTeam string is mapped to the team enum that the spot starts
				// owned by.
				MyEnum.GuildWarTeamType teamType = ConstVar.GuildWarTeamTypes_ByString[spotInfo["OwnerTeam"].Value];

				var spotTransform = GuildWarSpotsContainer.transform.Find(indexNumber);

				// When no child has this slot name, the spot is left out of both maps, and any
				// later lookup of that number through their indexers throws.
				if (spotTransform == null)
					continue;

				GuildWarSpot guildWarSpot = spotTransform.GetComponent<GuildWarSpot>();
				guildWarSpot.Init(spotInfo, teamType, spotNumberAsString);

				//다시 활성화 될 수 있으므로 삭제 하지 않음
				_guildWarSpots.Add(spotNumber, guildWarSpot); //Spot의 번호와 맞춤.
				_guildWarSpotsForMap.Add(indexNumber, guildWarSpot);
			}

		}
	}
	/// <summary>
	/// This is the entry point that draws the map fresh. The state must be drawn before a stored
	/// battle result is handled, because the result branches read spot ownership and defence counts
	/// that UpdateSpots sets.
	/// </summary>
	public void Init()
	{
		//초기화
		InitSpots(true);
		ClearSpots();

		//UI 전환에 관한 것
		this.GuildWarSpotOccupyInfo.SetActive(false);
		DeactiveCoverImage.SetActive(false);

		// UpdateUI runs here so spot ownership is current before the result logic below inspects
		// guildWarSpot.
		UpdateUI(); //default

		if (LoadScene.HasLastGameResultData(MyEnum.GAME_MODE.GuildWar))
		{
			// GetAndClear consumes the stored result, so a later Init does not show the same
			// battle again.
			LoadScene.LastGameResultData_ lastGameResultData = LoadScene.GetAndClearLastGameResultData(MyEnum.GAME_MODE.GuildWar);
			string spotNumber = lastGameResultData.data["SpotNumber"].Value;
			// The result carries a table spot number, so it is resolved through _guildWarSpots; a
			// number that is not bound there throws.
			GuildWarSpot guildWarSpot = _guildWarSpots[spotNumber];
			bool isWin = lastGameResultData.data["Win"].AsBool;

			//승리한 경우
			if (isWin)
			{
				//GuildWarBattleResult
				Action OnShowGuildWarBattleResult = () =>
					{
						// The data is built with CLOSE_BUTTON and then switched to closing on a
						// tap anywhere outside the popup.
						PopupWindow.PopupCreateData popupCreateData = new PopupWindow.PopupCreateData(MyEnum.POPUPWINDOW_CLOSETYPE.CLOSE_BUTTON);
						popupCreateData._closeType = MyEnum.POPUPWINDOW_CLOSETYPE.WHOLE_SCREEN_EXCEPT_POPUP;
						popupCreateData._onCloseCallback = () =>
														   {
															   // When the battle-result popup closes, a spell
															   // scroll popup follows, but only if the result named
															   // an acquired scroll.
															   string acquiredSpellScrollIndex = lastGameResultData.data["AcquiredSpellScrollIndex"].Value;

															   if (!string.IsNullOrEmpty(acquiredSpellScrollIndex))
																   MonoBehaviourSingleton<DialogManager>.Instance.CreatePopup("GuildWarAcquiredSpellScrollPopup", "{GuildWarAcquiredSpellScrollPopup_Title}", new object[] { acquiredSpellScrollIndex });
														   };

						MonoBehaviourSingleton<DialogManager>.Instance.CreatePopup("GuildWarBattleResultPopup", "{GuildWarResultPopup_Title}", new object[] { lastGameResultData.data, guildWarSpot }, popupCreateData);
					};

				// This branch applies only while a half is in progress and the war has not ended.
				// Outside it, a win always plays the occupy animation.
				if (!GuildWarManager.Instance.GuildWarEnd.Value && (GuildWarManager.Instance.GuildWarState.Value.GuildWarStateType == MyEnum.GuildWarStateType.FirstHalf
					|| GuildWarManager.Instance.GuildWarState.Value.GuildWarStateType == MyEnum.GuildWarStateType.SecondHalf))
				{
					//상대길드가 차지한 Spot인 경우
					if (guildWarSpot.GuildWarTeamTypeForOwner == GuildWarManager.Instance.OtherGuildWarTeamType && guildWarSpot.DefenceTeamsCount > 0)
					{
						//SpotInfo 이후 GuildWarResult가 표시되도록...
						MonoBehaviourSingleton<PanelLayerManager>.Instance.ShowPanel(MyEnum.PanelType.GuildWarSpotInfo, () =>
						{
							MonoBehaviourSingleton<GuildWarSpotInfoPanel>.Instance.InitByGuildWarSpot(guildWarSpot);
							OnShowGuildWarBattleResult();
							MonoBehaviourSingleton<LoadingScreenHolder>.Instance.Hide();
						});
					}
					else
					{
						//ShowOccupiedSpot()의 onCompleted 파라미터로 주어진 Action 이후 GuildWarResult가 표시되도록...
						ShowOccupiedSpot(guildWarSpot, OnShowGuildWarBattleResult, SpotOccupyDirectionSeconds);

						// The loading screen is hidden right away, while the result popup waits
						// for the animation's onCompleted.
						MonoBehaviourSingleton<LoadingScreenHolder>.Instance.Hide();
					}
				}
				else
				{
					//ShowOccupiedSpot()의 onCompleted 파라미터로 주어진 Action 이후 GuildWarResult가 표시되도록...
					ShowOccupiedSpot(guildWarSpot, OnShowGuildWarBattleResult, SpotOccupyDirectionSeconds);

					MonoBehaviourSingleton<LoadingScreenHolder>.Instance.Hide();
				}
			}
			//패배한 경우
			else
			{
				// A loss shows no result popup. During an active half it reopens the spot info
				// panel; otherwise it only hides the loading screen.
				if (!GuildWarManager.Instance.GuildWarEnd.Value && (GuildWarManager.Instance.GuildWarState.Value.GuildWarStateType == MyEnum.GuildWarStateType.FirstHalf
					|| GuildWarManager.Instance.GuildWarState.Value.GuildWarStateType == MyEnum.GuildWarStateType.SecondHalf))
				{
					//SpotInfo 표시되도록...
					MonoBehaviourSingleton<PanelLayerManager>.Instance.ShowPanel(MyEnum.PanelType.GuildWarSpotInfo, () => 
					{
						MonoBehaviourSingleton<GuildWarSpotInfoPanel>.Instance.InitByGuildWarSpot(guildWarSpot);
						MonoBehaviourSingleton<LoadingScreenHolder>.Instance.Hide();
					});
				}
				else
					MonoBehaviourSingleton<LoadingScreenHolder>.Instance.Hide();
			}
		}
		else
		{
			MonoBehaviourSingleton<LoadingScreenHolder>.Instance.Hide();
		}
	}

	/// <summary>
	/// Map UI 초기화시 호출 / 길드전 상태 변경시 호출
	/// </summary>
	private void UpdateUI()
	{
		//점수판 초기화
		GuildWarMapScoreA.Init(MyEnum.GuildWarTeamType.A);
		// Both score boards are reset on every refresh before the state switch decides which ones
		// to show again.
		GuildWarMapScoreB.Init(MyEnum.GuildWarTeamType.B);

		//갱신마다 Subscribe한 타이머 정지
		_disposable.Clear();

		//상태 확인
		_guildWarState = GuildWarManager.Instance.GuildWarState.Value;

		//초기화
		this.GuildWarMapTimer.SetActive(false);
		// Every section starts hidden, so nothing from a previous state remains visible after the
		// state changes.
		GuildWarMapScoreA.SetActive(false);
		GuildWarMapScoreB.SetActive(false);
		Block_Container.SetActive(false);
		Result_Container.SetActive(false);
		ShowGuildWarCurrentStatePopupButton.SetActive(false);
		ShowGuildWarHistoryPopupButton.SetActive(false);
		ShowGuildWarGameReadyPanelButton.SetActive(false);
		ShowGuildWarGameReadyPanelButtonEffect.SetActive(false);
		ResetGuildWarApplicationButton.SetActive(false);
		BreakTimeCoverImage.SetActive(false);
		NoGuildWarMemberDescContainer.SetActive(false);

		//각 상태별 갱신
		switch (_guildWarState.GuildWarStateType)
		{
		//아직 길드전 기간이 아닌 경우
		case MyEnum.GuildWarStateType.Ready:
			// A non-empty message makes UpdateBlock show fixed text and start no countdown.
			UpdateBlock(Util.FormatTranslationString("GuildWar_NoGuildWarSchedule"));
			break;
		//길드전 준비 기간인 경우
		case MyEnum.GuildWarStateType.Prepare:
			// In Prepare, the team setup button is shown only to members, and the reset button
			// only to the guild master after the application is complete.
			ShowGuildWarGameReadyPanelButton.SetActive(GuildWarManager.Instance.AmIGuildWarMember); //GuildWar 팀 세팅을 할 수 있는 GameReadyPanel로 가는 버튼은 섬멸전에 참가하는 길드원만 갖을 수 있음
			//섬멸전 UI에서 ResetGuildWarApplication 버튼 보여지기
			ResetGuildWarApplicationButton.SetActive(GuildWarManager.Instance.IsApplicationCompleted && MonoBehaviourSingleton<MyAccountInfo>.Instance.IsGuildMaster());
			// The effect marks the setup button while a member has not yet completed team
			// selection.
			ShowGuildWarGameReadyPanelButtonEffect.SetActive(!GuildWarManager.Instance.IsTeamSelectCompleted && GuildWarManager.Instance.AmIGuildWarMember); 
			//팀 세팅이 처음으로 이루어지는 것을 판단 후, GameReadyPanel을 바로 실행(리자드맨 이펙트로 표시됨)
			if (!GuildWarManager.Instance.IsTeamSelectCompleted && GuildWarManager.Instance.AmIGuildWarMember)
			{
				// For such a member, the setup panel also opens by itself, but only when a saved
				// hero selection string exists in account settings. This check runs on every
				// Prepare refresh.
				if (!string.IsNullOrEmpty(MonoBehaviourSingleton<MyAccountInfo>.Instance.GetString("Setting_GuildWarSelectedHeroes", string.Empty)))
					MonoBehaviourSingleton<PanelLayerManager>.Instance.ShowPanel(MyEnum.PanelType.GuildWarGameReady, null);
			}

			// With no message, the block shows the Prepare title with a live countdown to the
			// state's end.
			UpdateBlock();
			UpdateNoGuildWarMember();
			break;
		//전투 기간인 경우
		case MyEnum.GuildWarStateType.Match:
			//전투가 종료된 경우, 결과 표시
			if (GuildWarManager.Instance.GuildWarEnd.Value)
				UpdateBattleResult();
			//전투가 종료되지 않은 경우, 대기 블럭 표시
			else
			{
				// In Match before the war ends, the block counts down to the Match end and the
				// non-member notice may show.
				UpdateBlock();
				UpdateNoGuildWarMember();
			}
			break;
		//전투 기간인 경우
		case MyEnum.GuildWarStateType.FirstHalf:
		// The two halves and the break between them share one layout; only the break cover
		// differs.
		case MyEnum.GuildWarStateType.Break:
		case MyEnum.GuildWarStateType.SecondHalf:
			//길드에 가입하지 않은 경우
			if (string.IsNullOrEmpty(GuildWarManager.Instance.GuildWarId))
			{
				// An empty GuildWarId means no war to show: a fixed block message, and spot data
				// is wiped.
				UpdateBlock(Util.FormatTranslationString("GuildWar_NotJoinedGuildWar"));
				ClearSpots();
			}
			//길드에 가입한 경우
			else
			{
				//섬멸전 정보가 준비되지 않은 경우
				if (!GuildWarManager.Instance.GuildWarDataInitialized)
				{
				}
				//섬멸전 정보가 준비된 경우
				else
				{
					//전투 타이머 UI 표시
					ShowGuildWarCurrentStatePopupButton.SetActive(true);
					// The timer and the state and history buttons appear only once the manager
					// reports its war data as initialized; until then this state shows nothing.
					ShowGuildWarHistoryPopupButton.SetActive(true);
					this.GuildWarMapTimer.SetActive(true);
					this.GuildWarMapTimer.SetData(_guildWarState.GuildWarStateType);

					//점수판 UI 표시
					if (GuildWarManager.Instance.GetGuildData(GuildWarManager.Instance.MyGuildWarTeamType) != null)
					{
						// Board A always shows my team and board B the other team, whatever their
						// letters are. Each board is shown only when that team's guild data
						// exists.
						GuildWarMapScoreA.SetActive(true);
						this.GuildWarMapScoreA.SetData(GuildWarManager.Instance.MyGuildWarTeamType);
					}
					if (GuildWarManager.Instance.GetGuildData(GuildWarManager.Instance.OtherGuildWarTeamType) != null)
					{
						GuildWarMapScoreB.SetActive(true);
						this.GuildWarMapScoreB.SetData(GuildWarManager.Instance.OtherGuildWarTeamType);
					}

					// The break cover is shown only in the Break state, over the same map.
					BreakTimeCoverImage.SetActive(_guildWarState.GuildWarStateType == MyEnum.GuildWarStateType.Break);

					//전투가 종료된 경우, 결과 표시
					if (GuildWarManager.Instance.GuildWarEnd.Value)
						UpdateBattleResult();
					//전투가 종료되지 않은 경우 NoGuildWarMember
					else
					{
						// The notice for guilds that are not in the war is handled by
						// UpdateNoGuildWarMember, which decides by state and membership.
						UpdateNoGuildWarMember();
					}

					//길드전 공수 시포 팜업 표시				
					CheckShowGuildWarStartFirstHalfPopup();
					// All three checks run on every refresh, but each returns unless its own state
					// is current and its popup has not been shown for this GuildWarId.
					CheckShowGuildWarStartSecondHalfPopup();
					CheckShowGuildWarBreakTimePopup();
				}
			}
			break;
		//보상 기간인 경우
		case MyEnum.GuildWarStateType.Reward:
			// Reward reuses the result view with the description hidden, keeping only the image
			// and the countdown to reward end.
			UpdateBattleResult(true);
			break;
		}

		//초기화
		InitSpots(false);

		//GuildWarSpot 갱신
		UpdateSpots();
	}

	/// <summary>
	/// 대기 블럭 표시
	/// </summary>
	/// <param name="msg"></param>
	private void UpdateBlock(string msg = "")
	{
		// An empty msg starts a one-second interval whose StartWith(-1) fires at once, so the time
		// text is filled without a one-second gap. The interval goes into _disposable and also
		// ends on disable.
		Block_Container.SetActive(true);

		GuildWarState state = GuildWarManager.Instance.GuildWarState.Value;
		// The title is the "in progress" name of the current state, looked up by state type.
		Block_TitleText.text = Util.FormatTranslationString(ConstVar.GuildWarStateTypeIngNames_ByGuildWarStateType[state.GuildWarStateType]);

		if (string.IsNullOrEmpty(msg))
		{
			Observable.Interval(TimeSpan.FromSeconds(1))
				.StartWith(-1)
				.TakeUntilDisable(this)
				.Subscribe(_ => UpdateLeftTimeToBlockEnd())
				.AddTo(_disposable);
		}
		else
		{
			Block_LeftTimeText.text = msg;
		}
	}
	private void UpdateLeftTimeToBlockEnd()
	{
		GuildWarState state = GuildWarManager.Instance.GuildWarState.Value;
		// The text is rebuilt each tick from the live state, so it follows EndAt even if the state
		// object is replaced between ticks.
		Block_LeftTimeText.SetText("{GuildWar_LeftTimeToStateEnd}", Util.FormatTranslationString(ConstVar.GuildWarStateTypeNames_ByGuildWarStateType[state.GuildWarStateType]), TimeManager.GetLeftTimeInFormatToDayHHMM(state.EndAt));
	}

	/// <summary>
	/// Spot들 지우기
	/// </summary>
	private void ClearSpots()
	{
		// Only spots bound by InitSpots are cleared; slots skipped for a missing child are not
		// touched.
		foreach (var item in _guildWarSpots)
			item.Value.ClearSpotData();
	}

	/// <summary>
	/// 길드전 전투의 상태(공수)에 따라 Spots 보여주기
	/// </summary>
	private void UpdateSpots()
	{
		// Before the battle starts, spots are emptied. From the first half through reward, they
		// are drawn from the server's spot list in three passes whose order matters.
		switch (_guildWarState.GuildWarStateType)
		{
		case MyEnum.GuildWarStateType.Ready:
		case MyEnum.GuildWarStateType.Prepare:
		case MyEnum.GuildWarStateType.Match:
			//GuildWarSpots 지우기
			ClearSpots();
			break;
		case MyEnum.GuildWarStateType.FirstHalf:
		case MyEnum.GuildWarStateType.Break:
		case MyEnum.GuildWarStateType.SecondHalf:
		case MyEnum.GuildWarStateType.Reward:
			//자신의 GuildWarTeam
			MyEnum.GuildWarTeamType myGuildWarTeamType = GuildWarManager.Instance.MyGuildWarTeamType;

			//GuildWarSpot 보여주기
			foreach (JSONNode spotData in GuildWarManager.Instance.SpotDatas)
			{
				// Each server entry must name a spot that is bound in _guildWarSpots, or the
				// indexer throws.
				GuildWarSpot guildWarSpot = _guildWarSpots[spotData["SpotNumber"].Value];
				//점령한 길드의 GuildWarTeamType
				MyEnum.GuildWarTeamType guildWarTeamTypeForOwner = GuildWarManager.Instance.GetGuildWarTeamType(spotData["OwnerGuildId"].Value);
				//점령한 길드의 자신기준 GuildWarTeamType
				MyEnum.GuildWarTeamType guildWarTeamTypeForPositioning = ConstVar.GuildWarTeamTypesForStyle[myGuildWarTeamType][guildWarTeamTypeForOwner];

				// Data and state are cleared before being set, so flags from the previous refresh
				// do not carry over to this one.
				guildWarSpot.ClearSpotData();
				guildWarSpot.SetSpotData(spotData, guildWarTeamTypeForOwner, guildWarTeamTypeForPositioning);

				guildWarSpot.ClearState();
				//점령한 길드와 자신의 길드가 일치
				bool isOccupiedByMyGuild = guildWarSpot.GuildWarTeamTypeForOwner == myGuildWarTeamType;
				//격리여부
				bool isIsolated = GuildWarManager.Instance.IsIsolatedSpot(guildWarSpot.GuildWarTeamTypeForOwner, guildWarSpot.SpotNumberAsString);

				// Only my own spots that still connect are enabled in this pass; enemy spots stay
				// disabled until the next pass.
				guildWarSpot.SetEnableState(isOccupiedByMyGuild && !isIsolated);
				guildWarSpot.SetIsolateState(isIsolated);
			}

			//공격가능 Spot 보여주기
			foreach (JSONNode spotData in GuildWarManager.Instance.SpotDatas)
			{
				// This pass reads the owner and IsIsolated values set by the first pass over every
				// spot, so it cannot be merged into that loop.
				GuildWarSpot guildWarSpot = _guildWarSpots[spotData["SpotNumber"].Value];

				//자신의 길드 소속 Spot이고 격리되지 않은 Spot에 대해, 상대길드Spot과 연결되는 상대길드Spot에 대해, 상대방 구역에 대해, 방어팀이 0명인 경우
				if (guildWarSpot.GuildWarTeamTypeForOwner == myGuildWarTeamType && !guildWarSpot.IsIsolated)
				{
					//공격가능한 Spot 번호들 가져오기
					JSONNode attackableSpotNumbers = guildWarSpot.GuildWarSpotInfo["AttackableSpots"].AsArray;
					
					// Each AttackableSpots neighbour that is not mine and not Empty becomes
					// attackable and enabled unless it is shielded. A neighbour reached from
					// several of my spots simply gets the same result again.
					for (int i = 0; i < attackableSpotNumbers.Count; i++)
					{
						string attackableSpotNumber = attackableSpotNumbers[i].Value;
						GuildWarSpot attackableSpot = _guildWarSpots[attackableSpotNumber];

						if (attackableSpot.GuildWarTeamTypeForOwner == myGuildWarTeamType)
							continue;

						if (attackableSpot.GuildWarSpotType == MyEnum.GuildWarSpotType.Empty)
							continue;

						//방패 설정된 Spot이 아니라면
						attackableSpot.SetAttattackableState(!attackableSpot.IsShield);
						attackableSpot.SetEnableState(!attackableSpot.IsShield);
					}
				}
			}

			//PathImage 보여주기
			foreach (var firstItem in _pathImages)
			{
				// Path keys are slot indices, so both ends are resolved through
				// _guildWarSpotsForMap. For example, path "3-5" is shown if slot 3 or slot 5 is
				// mine and not isolated.
				foreach (var secondItem in firstItem.Value)
				{
					GuildWarSpot firstGuildWarSpot = _guildWarSpotsForMap[firstItem.Key];
					GuildWarSpot secondGuildWarSpot = _guildWarSpotsForMap[secondItem.Key];

					//둘 중 하나라도 자신의 길드영역에 속하면서 격리되지 않는 경우 라인 표시
					bool isVisible = ((firstGuildWarSpot.GuildWarTeamTypeForOwner == myGuildWarTeamType && !firstGuildWarSpot.IsIsolated) ||
					                  (secondGuildWarSpot.GuildWarTeamTypeForOwner == myGuildWarTeamType && !secondGuildWarSpot.IsIsolated));

					secondItem.Value.SetActive(isVisible);
				}
			}
			break;
		}
	}

	/// <summary>
	/// 전투 결과 표시
	/// </summary>
	private void UpdateBattleResult(bool isReward = false)
	{
		// The result comes from the stored result data when there is no GuildWarId, and otherwise
		// from comparing both guilds' VictoryPoint values.
		Result_Container.SetActive(true);
		
		MyEnum.WinType winType = MyEnum.WinType.Win;
		int victoryPoint = 0;
		string descText = string.Empty;

		int maxGuildWarVictoryPoint = TableUtils.Tables.GuildWarConfigInfo.GetInt("MaxGuildWarVictoryPoint");
		//승/무/패 문구 설정
		bool isGettingVictory = false;

		// Without a GuildWarId, only win or defeat is possible, and the stored VictoryPoint is
		// both the shown figure and the threshold test.
		if (string.IsNullOrEmpty(GuildWarManager.Instance.GuildWarId))
		{
			GuildWarResult guildWarResult = GuildWarManager.Instance.GuildWarResultData.Value;
			winType = guildWarResult.IsWin ? MyEnum.WinType.Win : MyEnum.WinType.Defeat;
			victoryPoint = guildWarResult.VictoryPoint;
			isGettingVictory = guildWarResult.VictoryPoint >= maxGuildWarVictoryPoint;
		}
		else
		{
			JSONNode myGuildData = GuildWarManager.Instance.GetGuildData(GuildWarManager.Instance.MyGuildWarTeamType);
			JSONNode otherGuildData = GuildWarManager.Instance.GetGuildData(GuildWarManager.Instance.OtherGuildWarTeamType);

			// If there is no opposing guild data, the result is WinByDefault with victoryPoint 0,
			// and isGettingVictory stays false.
			if (otherGuildData == null)
				winType = MyEnum.WinType.WinByDefault;
			else
			{
				int myGuildVictoryPoint = myGuildData["VictoryPoint"].AsInt;
				int otherGuildVictoryPoint = otherGuildData["VictoryPoint"].AsInt;

				// The shown figure is the margin: with my 7 against their 4 the result is Win with
				// 3. A 5-5 tie is a Draw showing 5.
				if (myGuildVictoryPoint > otherGuildVictoryPoint)
				{
					winType = MyEnum.WinType.Win;
					victoryPoint = myGuildVictoryPoint - otherGuildVictoryPoint;
				}
				else if (myGuildVictoryPoint < otherGuildVictoryPoint)
				{
					winType = MyEnum.WinType.Defeat;
					victoryPoint = otherGuildVictoryPoint - myGuildVictoryPoint;
				}
				else
				{
					winType = MyEnum.WinType.Draw;
					victoryPoint = myGuildVictoryPoint;
				}
				// The threshold counts as reached if either side reached the max; with a max of 10
				// and scores of 10 and 6, the text names the max instead of the margin of 4.
				isGettingVictory = Mathf.Max(myGuildVictoryPoint, otherGuildVictoryPoint) >= maxGuildWarVictoryPoint;
			}
		}
		//결과
		string resourceBasePath = string.Empty;

		// WinByDefault shares the victory image, and Draw shares the defeat image.
		if (winType == MyEnum.WinType.Win || winType == MyEnum.WinType.WinByDefault)
			resourceBasePath = "MyUIs/BattleScene/victory";
		else
			resourceBasePath = "MyUIs/BattleScene/defeated";

		MonoBehaviourSingleton<ResourceManager>.Instance.LoadSprite(resourceBasePath, Result_WinImage);

		//최다 승리 여부에 따른 문구 설정
		if (!isGettingVictory)
		{
			// When the max was not reached, win and defeat texts show the margin computed above.
			switch (winType)
			{
			case MyEnum.WinType.Win:		// "승리 {0}포인트 출력"
				descText = Util.FormatTranslationString("GuildWar_Result_Victory_TimeOver", victoryPoint);
				break;
			case MyEnum.WinType.Defeat:		// "패배 {0}포인트 출력"
				descText = Util.FormatTranslationString("GuildWar_Result_Defeat_TimeOver", victoryPoint);
				break;
			case MyEnum.WinType.Draw:		// "무승부"
				descText = Util.FormatTranslationString("GuildWar_Result_Defeat_Draw");
				break;
			case MyEnum.WinType.WinByDefault:	// "기권승"
				descText = Util.FormatTranslationString("GuildWar_Result_Victory_ByDefault");
				break;
			}
		}
		else
		{
			// When the max was reached, win and defeat texts show the configured max instead; Draw
			// and WinByDefault use the same text in both branches.
			switch (winType)
			{
			case MyEnum.WinType.Win:		// "승리 ({0}점 획득 승리, {0} 포인트 출력)"
				descText = Util.FormatTranslationString("GuildWar_Result_Victory_GettingVictory", maxGuildWarVictoryPoint);
				break;
			case MyEnum.WinType.Defeat:		// "패배 ({0}점 획득 승리, {0} 포인트 출력)"
				descText = Util.FormatTranslationString("GuildWar_Result_Defeat_GettingVictory", maxGuildWarVictoryPoint);
				break;
			case MyEnum.WinType.Draw:		// "무승부"
				descText = Util.FormatTranslationString("GuildWar_Result_Defeat_Draw");
				break;
			case MyEnum.WinType.WinByDefault:	// "기권승"
				descText = Util.FormatTranslationString("GuildWar_Result_Victory_ByDefault");
				break;
			}
		}

		// In Reward the description is hidden but still filled in.
		Result_DescText.SetActive(!isReward);
		Result_DescText.text = descText;

		// The countdown always targets the end of the Reward state, even when the result is shown
		// during Match or a half.
		Observable.Interval(TimeSpan.FromSeconds(1))
			.StartWith(-1)
			.TakeUntilDisable(this)
			.Subscribe(_ => UpdateLeftTimeToRewardEnd())
			.AddTo(_disposable);
	}
	private void UpdateLeftTimeToRewardEnd()
	{
		// The Reward state is fetched by type rather than taken as the current state, so the time
		// is right before Reward begins.
		GuildWarState state = GuildWarManager.Instance.GetGuildWarStateBy(MyEnum.GuildWarStateType.Reward);
		Result_LeftTimeText.SetText("{GuildWar_LeftTimeToRewardEnd}", TimeManager.GetLeftTimeInFormatToDayHHMM(state.EndAt));
	}

	/// <summary>
	/// 섬멸전길드에 자신의 길드가 포함되어 있지 않은 경우에 대한 메시지 표시
	/// </summary>
	private void UpdateNoGuildWarMember()
	{
		bool isVisible = false;

		GuildWarState state = GuildWarManager.Instance.GuildWarState.Value;

		switch (state.GuildWarStateType)
		{
		case MyEnum.GuildWarStateType.Prepare:
			isVisible = GuildWarManager.Instance.IsApplicationCompleted && !GuildWarManager.Instance.AmIGuildWarMember;
			break;
		case MyEnum.GuildWarStateType.Match:
		case MyEnum.GuildWarStateType.FirstHalf:
		case MyEnum.GuildWarStateType.Break:
		case MyEnum.GuildWarStateType.SecondHalf:
			isVisible = !GuildWarManager.Instance.AmIGuildWarMember;
			break;
		}

		NoGuildWarMemberDescContainer.SetActive(isVisible);

		// The text is set only when it is visible, with my nickname filled into the message.
		if (isVisible)
			NoGuildWarMemberDescText.SetText("{GuildWar_NoGuildWarMemberDesc}", MonoBehaviourSingleton<MyAccountInfo>.Instance.Nickname.Value); 
	}

	/// <summary>
	/// '길드전' {0} 시작 안내 팜업 표시(한번만)
	/// </summary>
	private void CheckShowGuildWarStartFirstHalfPopup()
	{
		if (GuildWarManager.Instance.GuildWarEnd.Value)
			return;

		//섬멸전 멤버만
		if (!GuildWarManager.Instance.AmIGuildWarMember)
			return;

		if (GuildWarManager.Instance.GuildWarState.Value.GuildWarStateType != MyEnum.GuildWarStateType.FirstHalf)
			return;

		// After showing, the current GuildWarId is saved under this key. The popup then stays
		// hidden for this war and shows again when a new war id appears.
		string key = "LastShowGuildWarStartFirstHalfPopup_GuildWarId";
		string guildWarId = GuildWarManager.Instance.GuildWarId;

		if (!string.IsNullOrEmpty(guildWarId) && guildWarId != MonoBehaviourSingleton<MyAccountInfo>.Instance.GetString(key))
		{
			MonoBehaviourSingleton<DialogManager>.Instance.CreatePopup("GuildWarStartPopup", "{GuildWarStartPopup_FirstHalf_Title}", new object[] { MyEnum.GuildWarStateType.FirstHalf });
			MonoBehaviourSingleton<MyAccountInfo>.Instance.SetString(key, guildWarId);
		}
	}
	/// <summary>
	/// This follows the first-half check, but for SecondHalf and with its own key.
	/// </summary>
	private void CheckShowGuildWarStartSecondHalfPopup()
	{
		if (GuildWarManager.Instance.GuildWarEnd.Value)
			return;

		//섬멸전 멤버만
		if (!GuildWarManager.Instance.AmIGuildWarMember)
			return;

		if (GuildWarManager.Instance.GuildWarState.Value.GuildWarStateType != MyEnum.GuildWarStateType.SecondHalf)
			return;

		string key = "LastShowGuildWarStartSecondHalfPopup_GuildWarId";
		string guildWarId = GuildWarManager.Instance.GuildWarId;

		if (!string.IsNullOrEmpty(guildWarId) && guildWarId != MonoBehaviourSingleton<MyAccountInfo>.Instance.GetString(key))
		{
			MonoBehaviourSingleton<DialogManager>.Instance.CreatePopup("GuildWarStartPopup", "{GuildWarStartPopup_SecondHalf_Title}", new object[] { MyEnum.GuildWarStateType.SecondHalf });
			MonoBehaviourSingleton<MyAccountInfo>.Instance.SetString(key, guildWarId);
		}
	}
	/// <summary>
	/// This follows the same pattern for Break, with its own key and a popup that takes no
	/// arguments.
	/// </summary>
	private void CheckShowGuildWarBreakTimePopup()
	{
		if (GuildWarManager.Instance.GuildWarEnd.Value)
			return;

		//섬멸전 멤버만
		if (!GuildWarManager.Instance.AmIGuildWarMember)
			return;

		if (GuildWarManager.Instance.GuildWarState.Value.GuildWarStateType != MyEnum.GuildWarStateType.Break)
			return;

		string key = "LastShowGuildWarBreakTimePopup_GuildWarId";
		string guildWarId = GuildWarManager.Instance.GuildWarId;

		if (!string.IsNullOrEmpty(guildWarId) && guildWarId != MonoBehaviourSingleton<MyAccountInfo>.Instance.GetString(key))
		{
			MonoBehaviourSingleton<DialogManager>.Instance.CreatePopup("GuildWarBreakTimePopup", "{GuildWarBreakTimePopup_Title}");
			MonoBehaviourSingleton<MyAccountInfo>.Instance.SetString(key, guildWarId);
		}
	}

	//===================================================
	//길드전 결과창을 위한 공수 연출
	//===================================================
	/// <summary>
	/// 1.Deactive 화면 출력 / 2.OccupyInfo 보여주기 / 3.GuildWarMap 이동(스크롤) / 4.Deactive 화면 제거 / 5.OccupyInfo 제거 / 6.결과창 보여주기
	/// </summary>
	/// <param name="guildWarSpot"></param>
	private void ShowOccupiedSpot(GuildWarSpot guildWarSpot, Action onCompleted, float waitForSecondes = 1f)
	{
		// The coroutine runs on this MonoBehaviour, so deactivating its GameObject stops it before
		// onCompleted is called.
		StartCoroutine(Coroutine_ShowOccupiedSpot(guildWarSpot, onCompleted, waitForSecondes));
	}
	IEnumerator Coroutine_ShowOccupiedSpot(GuildWarSpot guildWarSpot, Action onAction, float waitForSecondes = 1f)
	{
		//1.Deactive 화면 출력	/	//3.GuildWarMap 이동(스크롤 비활성화)
		DeactiveCoverImage.SetActive(true);
		// The cover and the disabled ScrollRect keep the user from dragging while the map is moved
		// to the spot.
		MapScrollRect.enabled = false;

		//3.GuildWarMap 이동
		ScrollMapTo(guildWarSpot.gameObject);

		//2.OccupyInfo 보여주기
		this.GuildWarSpotOccupyInfo.SetActive(true);
		this.GuildWarSpotOccupyInfo.SetData(guildWarSpot);
		// The occupy info panel is placed at the spot's local position so it appears over that
		// spot.
		this.GuildWarSpotOccupyInfo.transform.localPosition = guildWarSpot.transform.localPosition;

		// The cover, panel and scroll lock stay until the wait ends; Init passes
		// SpotOccupyDirectionSeconds here.
		yield return new WaitForSeconds(waitForSecondes);

		//4.Deactive 화면 제거		//6.결과창 보여주기(가능하다면)
		DeactiveCoverImage.SetActive(false);
		this.GuildWarSpotOccupyInfo.SetActive(false);
		// Scrolling is re-enabled before the callback, so the result popup opens over a map the
		// user can move again.
		MapScrollRect.enabled = true;

		//6.결과창 보여주기(가능하다면)
		if (onAction != null)
			onAction();
	}

	/// <summary>
	/// 길드전 맵 스크롤 이동
	/// </summary>
	/// <param name="target"></param>
	private void ScrollMapTo(GameObject target)
	{
		// The container is moved to the negative of the spot's local position; a spot at (200,
		// -100) puts the container at (-200, 100), which brings that spot to the world origin.
		GuildWarSpotsContainer.transform.position = Vector3.zero - target.transform.localPosition;
		
	}
}
