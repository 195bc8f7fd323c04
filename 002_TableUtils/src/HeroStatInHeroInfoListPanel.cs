/*
 * Fills a hero stat sheet in which each row shows the hero's base stat beside the signed gain the
 * current stat has over it. Init subscribes to the hero's Stat stream, so every stat change
 * rewrites all the texts. The subscription ends when the panel is disabled or destroyed. Each Init
 * clears the old subscription first, so only the latest hero writes into the texts.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UniRx;

public class HeroStatInHeroInfoListPanel : MonoBehaviour {
	string _heroIndex;
	public CustomText Hp;
	public CustomText Atk;
	public CustomText Spd;
	public CustomText MpSpd;
	public CustomText CriProbability;
	public CustomText CriTimes;
	public CustomText DmgReduce;
	public CustomText Vampiric;
	public CustomText BlockProbability;
	public CustomText BlockRate;
	public CustomText DirectHitProbability;
	public CustomText DirectHitTimes;
	public CustomText PlusHp;
	public CustomText PlusAtk;
	public CustomText PlusSpd;
	public CustomText PlusMpSpd;
	public CustomText PlusCriProbability;
	public CustomText PlusCriTimes;
	public CustomText PlusDmgReduce;
	public CustomText PlusVampiric;
	public CustomText PlusBlockProbability;
	public CustomText PlusBlockRate;
	public CustomText PlusDirectHitProbability;
	public CustomText PlusDirectHitTimes;

	CompositeDisposable _disposable = new CompositeDisposable();

	void OnDisable() {
		_disposable.Clear();
	}

	public void Init(HeroData heroData) {
		// A null hero leaves the texts and any earlier subscription untouched, because the return
		// comes before the Clear.
		if(heroData == null) {
			return;
		}

		// Drops the previous hero's subscription so it can no longer overwrite these texts.
		_disposable.Clear();
		heroData.Stat.TakeUntilDisable(this).Subscribe(_ => {
			_heroIndex = heroData.HeroIndex;

			HeroData.Stat_ stat = heroData.Stat.Value;
			HeroData.Stat_ originStat = heroData.GetOriginStat();
			// The difference between the current and base stats; the Plus texts below show it.
			HeroData.Stat_ spareStat = stat - originStat;

			Hp.text = originStat.Hp.ToString();
			Atk.text = originStat.Atk.ToString();
			// Speed and mana speed are shown inverted, as 1000/Spd and 5/MpSpd to one decimal. For
			// example, Spd 400 shows 2.5 and MpSpd 2 shows 2.5.
			Spd.text = string.Format("{0:F1}", (1000.0 / originStat.Spd));
			MpSpd.text = string.Format("{0:F1}", (5.0 / originStat.MpSpd));
			CriProbability.text =
				Util.doubleUnderZeroToDoubleString_Percent(originStat.CriProbability);
			CriTimes.text =
				Util.doubleUnderZeroToDoubleString_Percent(originStat.CriTimes);
			DmgReduce.text =
				Util.doubleUnderZeroToDoubleString_Percent(originStat.DamageReduceRate);
			Vampiric.text =
				Util.doubleUnderZeroToDoubleString_Percent(originStat.VampiricRate);
			BlockProbability.text =
				Util.doubleUnderZeroToDoubleString_Percent(originStat.BlockProbability);
			BlockRate.text =
				Util.doubleUnderZeroToDoubleString_Percent(originStat.BlockRate);
			DirectHitProbability.text =
				Util.doubleUnderZeroToDoubleString_Percent(originStat.DirectHitProbability);
			DirectHitTimes.text =
				Util.doubleUnderZeroToDoubleString_Percent(originStat.DirectHitTimes);

			PlusHp.text = Util.toEmptyStringOrFormatString(spareStat.Hp,
				Util.intToIntString_Sign);
			PlusAtk.text = Util.toEmptyStringOrFormatString(spareStat.Atk,
				Util.intToIntString_Sign);
			// Rounding to one decimal and parsing back turns differences below 0.05 into 0.
			// Negating gives the change in the displayed value. For example, base Spd 500 shows
			// 2.0 and current Spd 400 shows 2.5, so 2.0 - 2.5 = -0.5 and +0.5 is passed on.
			var pSpd = float.Parse(string.Format("{0:F1}", (1000.0 / originStat.Spd - 1000.0 / stat.Spd)));
			PlusSpd.text = Util.toEmptyStringOrFormatString(-pSpd, Util.doubleToDoubleString_Sign);
			// Same rounding and negation as the speed gain, on the 5/MpSpd display value.
			pSpd = float.Parse(string.Format("{0:F1}", (5.0 / originStat.MpSpd - 5.0 / stat.MpSpd)));
			PlusMpSpd.text = Util.toEmptyStringOrFormatString(-pSpd,
				Util.doubleToDoubleString_Sign);
			PlusCriProbability.text = Util.toEmptyStringOrFormatString(spareStat.CriProbability,
				Util.doubleUnderZeroToDoubleString_Sign_Percent);
			PlusCriTimes.text = Util.toEmptyStringOrFormatString(spareStat.CriTimes,
				Util.doubleUnderZeroToDoubleString_Sign_Percent);
			PlusDmgReduce.text = Util.toEmptyStringOrFormatString(spareStat.DamageReduceRate,
				Util.doubleUnderZeroToDoubleString_Sign_Percent);
			PlusVampiric.text = Util.toEmptyStringOrFormatString(spareStat.VampiricRate,
				Util.doubleUnderZeroToDoubleString_Sign_Percent);
			PlusBlockProbability.text = Util.toEmptyStringOrFormatString(
				spareStat.BlockProbability, Util.doubleUnderZeroToDoubleString_Sign_Percent);
			PlusBlockRate.text = Util.toEmptyStringOrFormatString(spareStat.BlockRate,
				Util.doubleUnderZeroToDoubleString_Sign_Percent);
			PlusDirectHitProbability.text = Util.toEmptyStringOrFormatString(
				spareStat.DirectHitProbability, Util.doubleUnderZeroToDoubleString_Sign_Percent);
			PlusDirectHitTimes.text = Util.toEmptyStringOrFormatString(spareStat.DirectHitTimes,
				Util.doubleUnderZeroToDoubleString_Sign_Percent);
			}).AddTo(_disposable).AddTo(this);
	}
}
