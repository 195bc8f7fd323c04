using System;
using System.Linq;
using SimpleJSON;
using UniRx;
using TableUtils;

// 영웅 하나의 데이터: 서버 문서(내 영웅, 상대 영웅)나 테이블 값으로 만들고, 능력치와 전투력은 테이블로 계산한다.
public class HeroData
{
    public class Stat_
    {
        public static readonly string[] Keys = { "Hp", "Atk", "Spd", "MpSpd", "CriProbability", "CriTimes", "DamageReduceRate", "VampiricRate", "BlockProbability", "BlockRate", "DirectHitProbability", "DirectHitTimes" };
        private readonly double[] _values = new double[Keys.Length];

        public int Hp { get { return (int)_values[0]; } }
        public int Atk { get { return (int)_values[1]; } }
        public int Spd { get { return (int)_values[2]; } }
        public double MpSpd { get { return _values[3]; } }
        public double CriProbability { get { return _values[4]; } }
        public double CriTimes { get { return _values[5]; } }
        public double DamageReduceRate { get { return _values[6]; } }
        public double VampiricRate { get { return _values[7]; } }
        public double BlockProbability { get { return _values[8]; } }
        public double BlockRate { get { return _values[9]; } }
        public double DirectHitProbability { get { return _values[10]; } }
        public double DirectHitTimes { get { return _values[11]; } }

        public Stat_()
        {
        }

        // { Hp, Atk, ... } 의 값에 rate 를 곱해서
        public Stat_(JSONNode jStat, double rate = 1)
        {
            for (int i = 0; i < Keys.Length; i++)
                _values[i] = jStat[Keys[i]].AsDouble * rate;
        }

        private static Stat_ Combine(Stat_ a, Stat_ b, double sign)
        {
            Stat_ stat = new Stat_();
            for (int i = 0; i < Keys.Length; i++)
                stat._values[i] = a._values[i] + b._values[i] * sign;
            return stat;
        }

        public static Stat_ operator +(Stat_ a, Stat_ b) { return Combine(a, b, 1); }
        public static Stat_ operator -(Stat_ a, Stat_ b) { return Combine(a, b, -1); }
    }

    public const int EquipmentSlotCount = 6;
    public const int SkillSlotCount = 9;

    public string HeroId { get; private set; }
    public string HeroIndex { get; private set; }
    public string CostumeIndex { get; private set; }
    public DateTime UpdatedAt { get; private set; }
    public readonly ReactiveProperty<int> EvolveGrade = new ReactiveProperty<int>(0);
    public readonly ReactiveProperty<int> Level = new ReactiveProperty<int>(1);
    public readonly ReactiveProperty<int> Exp = new ReactiveProperty<int>(0);
    public readonly ReactiveProperty<int> PromotionGrade = new ReactiveProperty<int>(0);
    public readonly ReactiveProperty<int> TranscendenceGrade = new ReactiveProperty<int>(0);
    public readonly ReactiveProperty<int> CombatPower = new ReactiveProperty<int>(0);
    public readonly ReactiveProperty<bool> Protected = new ReactiveProperty<bool>(false);
    public readonly ReactiveProperty<string> CostumeId = new ReactiveProperty<string>(string.Empty);
    public readonly ReactiveProperty<Stat_> Stat = new ReactiveProperty<Stat_>(new Stat_());
    public readonly ReactiveProperty<JSONArray> Runes = new ReactiveProperty<JSONArray>(new JSONArray());
    public readonly ReactiveProperty<int>[] SkillLevels = Util.CreateReactivePropertyArray(0, SkillSlotCount);
    public readonly ReactiveProperty<string>[] EquipmentIds = Util.CreateReactivePropertyArray(string.Empty, EquipmentSlotCount);
    public readonly ReactiveProperty<JSONNode>[] Equipments = Util.CreateReactivePropertyArray<JSONNode>(null, EquipmentSlotCount);
    private int _usedTranscendenceGrade;
    private JSONNode _jEquipmentIds;

    // 서버의 영웅 문서: 내 영웅은 EquipmentIds(슬롯별 장비 Id), 다른 사람 영웅은 Equipments(슬롯별 장비 문서)
    public HeroData(JSONNode jHero)
    {
        SetData(jHero);
        // 내 장비가 바뀌면 장착 장비를 다시 찾는다 (계정의 영웅 목록에 있는 동안)
        if (_jEquipmentIds != null)
            MonoBehaviourSingleton<MyAccountInfo>.Instance.Equipments.Skip(1)
                .TakeUntil(MonoBehaviourSingleton<MyAccountInfo>.Instance.HeroDataChanged.Skip(1).Where(_ => MonoBehaviourSingleton<MyAccountInfo>.Instance.GetHeroData(HeroId) != this))
                .Subscribe(_ => SetEquipments(GetMyEquipments()));
    }

    public HeroData(string heroIndex)
        : this(heroIndex, Tables.HeroInfo.Get(heroIndex)["MinEvolveGradeForClient"].AsInt, 0, 0, 1, new int[0], new JSONNode[0])
    {
    }

    public HeroData(string heroIndex, int evolveGrade, int transcendenceGrade, int promotionGrade, int level, int[] skillLevels, JSONNode[] equipments)
    {
        HeroId = string.Empty;
        HeroIndex = heroIndex;
        CostumeIndex = string.Empty;
        EvolveGrade.Value = evolveGrade;
        TranscendenceGrade.Value = transcendenceGrade;
        PromotionGrade.Value = promotionGrade;
        Level.Value = level;
        for (int i = 0; i < skillLevels.Length && i < SkillSlotCount; i++)
            SkillLevels[i].Value = skillLevels[i];
        SetEquipments(equipments);
    }

    public void SetData(JSONNode jHero)
    {
        HeroId = jHero["Id"].Value;
        HeroIndex = jHero["Index"].Value;
        CostumeIndex = jHero["CostumeIndex"].Value;
        CostumeId.Value = jHero["CostumeId"].Value;
        UpdatedAt = string.IsNullOrEmpty(jHero["UpdatedAt"].Value) ? DateTime.MinValue : CMDateTime.ParseFromUTC(jHero["UpdatedAt"].Value).ToLocalTime();
        EvolveGrade.Value = jHero["EvolveGrade"].AsInt;
        Level.Value = jHero["Level"].AsInt;
        Exp.Value = jHero["Exp"].AsInt;
        PromotionGrade.Value = jHero["PromotionGrade"].AsInt;
        TranscendenceGrade.Value = jHero["TranscendenceGrade"].AsInt;
        _usedTranscendenceGrade = jHero["UsedTranscendenceGrade"].AsInt;
        Protected.Value = jHero["Protected"].AsBool;
        Runes.Value = jHero["Runes"].AsArray ?? new JSONArray();
        for (int i = 0; i < SkillSlotCount; i++)
            SkillLevels[i].Value = jHero["SkillLevels"][i].AsInt;
        _jEquipmentIds = jHero.ContainsKey("EquipmentIds") ? jHero["EquipmentIds"] : null;
        SetEquipments(_jEquipmentIds != null ? GetMyEquipments() : jHero["Equipments"].Childs.ToArray());
    }

    private JSONNode[] GetMyEquipments()
    {
        return _jEquipmentIds.Childs.Select(id => MonoBehaviourSingleton<MyAccountInfo>.Instance.GetEquipment(id.Value)).ToArray();
    }

    private void SetEquipments(JSONNode[] equipments)
    {
        for (int i = 0; i < EquipmentSlotCount; i++)
        {
            JSONNode equipment = i < equipments.Length && equipments[i] != null && !string.IsNullOrEmpty(equipments[i]["Index"].Value) ? equipments[i] : null;
            Equipments[i].Value = equipment;
            EquipmentIds[i].Value = equipment == null ? string.Empty : equipment["Id"].Value;
        }
        Stat.Value = GetOriginStat() + GetEquipmentStat(Equipments);
        CombatPower.Value = GetCombatPower();
    }

    public JSONNode GetCsvValue(string key)
    {
        return Tables.HeroInfo.Get(HeroIndex)[key];
    }

    #region Table indices
    public static string GetHeroEvolveIndex(string heroIndex, int evolveGrade)
    {
        return heroIndex + "_" + evolveGrade;
    }

    public string GetHeroEvolveIndex()
    {
        return GetHeroEvolveIndex(HeroIndex, EvolveGrade.Value);
    }

    public static JSONNode GetHeroEvolveInfo(string heroEvolveIndex)
    {
        return Tables.HeroEvolveInfo.Get(heroEvolveIndex);
    }

    public JSONNode GetHeroEvolveInfo()
    {
        return GetHeroEvolveInfo(GetHeroEvolveIndex());
    }

    // 그 영웅의 코스튬이면 코스튬을, 아니면 영웅 자신의 모습을 쓴다.
    public static string GetProperCostumeIndex(string heroIndex, string costumeIndex)
    {
        return !string.IsNullOrEmpty(costumeIndex) && Tables.CostumeInfo.Get(costumeIndex)["HeroIndex"].Value == heroIndex ? costumeIndex : heroIndex;
    }

    public static string GetHeroDirectionIndex(string heroIndex, string costumeIndex = "")
    {
        string costumeDirectionIndex = string.IsNullOrEmpty(costumeIndex) ? string.Empty : Tables.CostumeInfo.Get(costumeIndex)["HeroDirectionIndex"].Value;
        return string.IsNullOrEmpty(costumeDirectionIndex) ? Tables.HeroInfo.Get(heroIndex)["HeroDirectionIndex"].Value : costumeDirectionIndex;
    }

    public string HeroDirectionIndex
    {
        get { return GetHeroDirectionIndex(HeroIndex, CostumeIndex); }
    }
    #endregion

    #region Rarity & role
    public static MyEnum.HeroRarityType GetHeroRarityType(string heroIndex)
    {
        return ConstVar.GetHeroRarityType(Tables.HeroInfo.Get(heroIndex)["Rarity"].Value);
    }

    public MyEnum.HeroRarityType HeroRarityType
    {
        get { return GetHeroRarityType(HeroIndex); }
    }

    public MyEnum.HeroRarityType GetHeroRarityType() { return HeroRarityType; }
    public string GetHeroRarityTypeAsString() { return GetCsvValue("Rarity").Value; }
    public string GetHeroRarityTypeString() { return GetHeroRarityTypeAsString(); }

    public static string GetCardFrameImageName(string heroIndex)
    {
        return "CardFrame_" + Tables.HeroInfo.Get(heroIndex)["Rarity"].Value;
    }

    public static string GetHeroRarityBackName(MyEnum.HeroRarityType heroRarityType)
    {
        return "HeroRarityBack_" + ConstVar.GetHeroRarityTypeAsString(heroRarityType);
    }

    public string GetHeroRoleTypeAsString() { return GetCsvValue("RoleType").Value; }
    public MyEnum.HEROROLE_TYPE GetHeroRoleType() { return (MyEnum.HEROROLE_TYPE)Enum.Parse(typeof(MyEnum.HEROROLE_TYPE), GetHeroRoleTypeAsString()); }
    public MyEnum.HEROROLE_TYPE GetRoleType() { return GetHeroRoleType(); }

    // 재료 전용 영웅 (스킬 강화, 초월 재료)
    public MyEnum.HeroMaterialType MaterialType
    {
        get { string type = GetCsvValue("MaterialType").Value; return string.IsNullOrEmpty(type) ? MyEnum.HeroMaterialType.None : (MyEnum.HeroMaterialType)Enum.Parse(typeof(MyEnum.HeroMaterialType), type); }
    }
    #endregion

    #region Level & exp
    // 진화 등급의 최대 레벨에, 사용한 초월 등급마다 최대 레벨이 오른다.
    public int GetMaxHeroLevel()
    {
        return GetHeroEvolveInfo()["MaxLevel"].AsInt + _usedTranscendenceGrade * Tables.HeroConfigInfo.GetInt("MaxLevelUpPerUsedTranscendenceGrade");
    }

    public bool IsMaxLevel()
    {
        return Level.Value >= GetMaxHeroLevel();
    }

    private static float GetExpRequiredOfLevel(int level)
    {
        return Tables.HeroConfigInfo.GetArray("HeroExpRequiredByLevel")[level - 1].AsFloat;
    }

    public float GetExpRequired(int addLevel)
    {
        return GetExpRequiredOfLevel(Level.Value + addLevel);
    }

    // (prevLevel, prevExp) 에서 지금까지 얻은 경험치
    public int DiffExp(int prevLevel, int prevExp)
    {
        float exp = Exp.Value - prevExp;
        for (int level = prevLevel; level < Level.Value; level++)
            exp += GetExpRequiredOfLevel(level);
        return (int)exp;
    }
    #endregion

    #region Skill
    public static int GetMaxSkillLevel()
    {
        return Tables.HeroConfigInfo.GetInt("MaxSkillLevel");
    }

    public string GetActiveSkillIndex(int slotIndex)
    {
        return GetCsvValue("ActiveSkillIndices")[slotIndex].Value;
    }

    public int GetActiveSkillLevel(int slotIndex)
    {
        return SkillLevels[slotIndex].Value;
    }

    // 스킬 레벨별 전투력 상승률 (SkillInfo.CombatPowerUpRates)
    private static double GetCombatPowerUpRateOfSkill(string skillIndex, int skillLevel)
    {
        return skillLevel <= 0 ? 0 : Tables.SkillInfo.Get(skillIndex)["CombatPowerUpRates"][skillLevel - 1].AsDouble;
    }

    public double GetCombatPowerUpRateOfSkill(int slotIndex)
    {
        return GetCombatPowerUpRateOfSkill(GetActiveSkillIndex(slotIndex), GetActiveSkillLevel(slotIndex));
    }

    public double GetCombatPowerUpRateOfSkill_AfterSkillLevelUp(int slotIndex)
    {
        return GetCombatPowerUpRateOfSkill(GetActiveSkillIndex(slotIndex), GetActiveSkillLevel(slotIndex) + 1);
    }
    #endregion

    #region Stat & combat power
    // 진화 등급의 기본 능력치 + 레벨당 성장 + 승급 등급당 보너스 + 초월 등급 보너스
    private static Stat_ GetOriginStat(string heroIndex, int evolveGrade, int level, int promotionGrade, int transcendenceGrade)
    {
        JSONNode evolveInfo = GetHeroEvolveInfo(GetHeroEvolveIndex(heroIndex, evolveGrade));
        string rarity = Tables.HeroInfo.Get(heroIndex)["Rarity"].Value;
        JSONNode transcendenceInfo = Tables.HeroTranscendenceInfo.GetTable().Childs
            .FirstOrDefault(info => info["Rarity"].Value == rarity && info["TranscendenceGrade"].AsInt == transcendenceGrade);
        return new Stat_(evolveInfo["Stat"]) + new Stat_(evolveInfo["StatPerLevel"], level - 1)
            + new Stat_(Tables.HeroConfigInfo.GetJson("StatPerPromotionGrade"), promotionGrade)
            + (transcendenceInfo == null ? new Stat_() : new Stat_(transcendenceInfo["Stat"]));
    }

    public Stat_ GetOriginStat()
    {
        return GetOriginStat(HeroIndex, EvolveGrade.Value, Level.Value, PromotionGrade.Value, TranscendenceGrade.Value);
    }

    // 장비 능력치 (EquipmentStatInfo) + 옵션 ({ Index, Value } → EquipmentOptionInfo.StatType)
    private static Stat_ GetEquipmentStat(ReactiveProperty<JSONNode>[] equipments)
    {
        Stat_ stat = new Stat_();
        foreach (JSONNode equipment in (equipments ?? new ReactiveProperty<JSONNode>[0]).Select(e => e.Value).Where(e => e != null))
        {
            stat += new Stat_(Tables.EquipmentStatInfo.GetByEquipmentIndex(equipment["Index"].Value));
            foreach (JSONNode option in equipment["Options"].Childs)
            {
                JSONClass jOption = new JSONClass();
                jOption[Tables.EquipmentOptionInfo.Get(option["Index"].Value)["StatType"].Value] = option["Value"];
                stat += new Stat_(jOption);
            }
        }
        return stat;
    }

    private static int GetCombatPower(Stat_ stat, double skillRate)
    {
        double attack = stat.Atk * (1 + stat.CriProbability * stat.CriTimes + stat.DirectHitProbability * stat.DirectHitTimes) * (stat.Spd > 0 ? 1000.0 / stat.Spd : 1);
        double defence = stat.Hp / 10.0 * (1 + stat.DamageReduceRate + stat.VampiricRate + stat.BlockProbability * stat.BlockRate);
        return (int)((attack + defence) * (1 + skillRate));
    }

    public static int GetCombatPower(string heroIndex, int level, int promotionGrade, int evolveGrade, int transcendenceGrade, ReactiveProperty<JSONNode>[] equipments, ReactiveProperty<int>[] skillLevels)
    {
        JSONNode skillIndices = Tables.HeroInfo.Get(heroIndex)["ActiveSkillIndices"];
        double skillRate = Enumerable.Range(0, Math.Min(skillIndices.Count, skillLevels.Length)).Sum(i => GetCombatPowerUpRateOfSkill(skillIndices[i].Value, skillLevels[i].Value));
        return GetCombatPower(GetOriginStat(heroIndex, evolveGrade, level, promotionGrade, transcendenceGrade) + GetEquipmentStat(equipments), skillRate);
    }

    public int GetCombatPower()
    {
        return GetCombatPower(HeroIndex, Level.Value, PromotionGrade.Value, EvolveGrade.Value, TranscendenceGrade.Value, Equipments, SkillLevels);
    }

    // 이 장비를 그 슬롯에 장착했을 때의 전투력
    public int GetCombatPowerAfterEquippedEquipment(JSONNode equipment)
    {
        int slot = Tables.EquipmentStatInfo.GetValueByEquipmentIndex(equipment["Index"].Value, "EquipmentSlot").AsInt;
        ReactiveProperty<JSONNode>[] equipments = Equipments.Select((e, i) => new ReactiveProperty<JSONNode>(i == slot ? equipment : e.Value)).ToArray();
        return GetCombatPower(HeroIndex, Level.Value, PromotionGrade.Value, EvolveGrade.Value, TranscendenceGrade.Value, equipments, SkillLevels);
    }
    #endregion
}
