/*
 * Shows one hero's stat under an icon on the guild war game-ready panel, choosing which stat text
 * is visible from the panel's current sort type. While the component is enabled, each change of
 * that sort type calls UpdateForGameReady, which does nothing until HeroData is set. SetInfoText
 * binds the six texts to the hero's reactive values and keeps those bindings in a shared
 * composite. The composite is cleared on each refresh and disposed on destroy or ForceDispose.
 * After binding, every text is hidden and only the one matching the sort pair is shown.
 */
using System;
using UniRx;
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.UI;

public class HeroIconAddOnForGuildWarGameReady : MonoBehaviour
{
	[Serializable]
	public class InfoBySortContainer
	{
		public Text CombatPower;

		public Text Hp;

		public Text AttackPower;

		public Text Speed;

		public Text EvolveGrade;

		public Text Level;
	}

	public InfoBySortContainer InfoBySortContainer_;

	private CompositeDisposable _disposable = new CompositeDisposable();

	public HeroData HeroData { get; set; }

	private void Start()
	{
	}

	private void OnEnable()
	{
		// The subscription ends when the component is disabled, so each re-enable subscribes
		// afresh without stacking.
		MonoBehaviourSingleton<GuildWarGameReadyPanel>.Instance.CurrentSortType.TakeUntilDisable(this).Subscribe(delegate(MyEnum.HEROSORT_TYPE currentSortType)
		{
			UpdateForGameReady();
		})
			.AddTo(this);
	}

	public void Init()
	{
	}

	public void ForceDispose()
	{
		// Once disposed, the composite disposes anything added later right away, so later
		// SetInfoText bindings do not stay live.
		_disposable.Dispose();
	}

	private void OnDestroy()
	{
		_disposable.Dispose();
	}

	private void UpdateForGameReady()
	{
		if (HeroData == null)
		{
			return;
		}
		SetInfoText();
		// Hiding all six first means a sort type with no matching case leaves every text hidden.
		InfoBySortContainer_.CombatPower.gameObject.SetActive(value: false);
		InfoBySortContainer_.Hp.gameObject.SetActive(value: false);
		InfoBySortContainer_.AttackPower.gameObject.SetActive(value: false);
		InfoBySortContainer_.Speed.gameObject.SetActive(value: false);
		InfoBySortContainer_.EvolveGrade.gameObject.SetActive(value: false);
		InfoBySortContainer_.Level.gameObject.SetActive(value: false);
		switch (MonoBehaviourSingleton<GuildWarGameReadyPanel>.Instance.CurrentSortType.Value)
		{
		case MyEnum.HEROSORT_TYPE.AttackPowerDown:
		case MyEnum.HEROSORT_TYPE.AttackPowerUp:
			InfoBySortContainer_.AttackPower.gameObject.SetActive(value: true);
			break;
		case MyEnum.HEROSORT_TYPE.SpeedDown:
		case MyEnum.HEROSORT_TYPE.SpeedUp:
			InfoBySortContainer_.Speed.gameObject.SetActive(value: true);
			break;
		case MyEnum.HEROSORT_TYPE.HpDown:
		case MyEnum.HEROSORT_TYPE.HpUp:
			InfoBySortContainer_.Hp.gameObject.SetActive(value: true);
			break;
		case MyEnum.HEROSORT_TYPE.EvolveGradeDown:
		case MyEnum.HEROSORT_TYPE.EvolveGradeUp:
			InfoBySortContainer_.EvolveGrade.gameObject.SetActive(value: true);
			break;
		case MyEnum.HEROSORT_TYPE.LevelDown:
		case MyEnum.HEROSORT_TYPE.LevelUp:
			InfoBySortContainer_.Level.gameObject.SetActive(value: true);
			break;
		case MyEnum.HEROSORT_TYPE.CombatPowerDown:
		case MyEnum.HEROSORT_TYPE.CombatPowerUp:
			InfoBySortContainer_.CombatPower.gameObject.SetActive(value: true);
			break;
		}
	}

	public void InitForGameReady()
	{
		UpdateForGameReady();
	}

	private void SetInfoText()
	{
		// Clearing drops bindings to any previous HeroData so refreshes don't pile up
		// subscriptions, and unlike Dispose it keeps the composite usable.
		_disposable.Clear();
		// A hero without an id gets blank texts and no bindings.
		if (string.IsNullOrEmpty(HeroData.HeroId))
		{
			InfoBySortContainer_.Hp.text = string.Empty;
			InfoBySortContainer_.AttackPower.text = string.Empty;
			InfoBySortContainer_.Speed.text = string.Empty;
			InfoBySortContainer_.EvolveGrade.text = string.Empty;
			InfoBySortContainer_.Level.text = string.Empty;
			InfoBySortContainer_.CombatPower.text = string.Empty;
			return;
		}
		HeroData.Stat.TakeUntilDestroy(InfoBySortContainer_.Hp).Subscribe(delegate(HeroData.Stat_ stat)
		{
			InfoBySortContainer_.Hp.text = stat.Hp.ToString();
			InfoBySortContainer_.AttackPower.text = stat.Atk.ToString();
			// Speed is shown as 1000 divided by Spd to one decimal, e.g. Spd 400 gives "2.5".
			InfoBySortContainer_.Speed.text = $"{1000.0 / stat.Spd:F1}";
		}).AddTo(_disposable);
		HeroData.EvolveGrade.TakeUntilDestroy(InfoBySortContainer_.EvolveGrade).SubscribeToText(InfoBySortContainer_.EvolveGrade, (int v) => v.ToString())
			.AddTo(_disposable);
		HeroData.Level.SubscribeToText(InfoBySortContainer_.Level, (int v) => v.ToString()).AddTo(_disposable);
		HeroData.CombatPower.TakeUntilDestroy(InfoBySortContainer_.CombatPower).SubscribeToText(InfoBySortContainer_.CombatPower, delegate(int v)
		{
			double num = 1.0;
			return (v * num).ToString();
		})
			.AddTo(_disposable);
	}
}
