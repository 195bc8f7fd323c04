using System;
using System.Collections.Generic;
using System.Linq;
using SimpleJSON;
using UnityEngine;

// 전투 필드의 영웅: 전투 UI 가 읽는 상태(레벨, 생명력, 버프)와 자리 이동, 죽음, 버프 걸림과 해제를 알린다.
public class Hero : MonoBehaviour
{
    public delegate void PositionChangedDelegate(Hero hero, string pos);
    public delegate void BuffDelegate(Hero hero, BuffAuraData bad);

    public static event PositionChangedDelegate PositionChangedHandler;
    public static event BuffDelegate BuffAddedHandler;
    public static event BuffDelegate BuffRemovedHandler;

    public class BuffAuraData
    {
        public string _buffId;
        public double _buffBeginTime;
        public double _buffEndTime;
        public JSONNode _buffParams;
    }

    public string HeroId { get; private set; }
    public string HeroIndex { get; private set; }
    public string CostumeIndex { get; private set; }
    public string CurrentHeroDirectionIndex { get; private set; }
    public string CurrentPos { get; private set; }
    public MyEnum.ALLIANCE_TYPE Alliance { get; private set; }
    public bool IsBoss { get; private set; }
    public bool Death { get; private set; }
    public bool IsGod { get { return GetRoleType() == "God"; } }
    public int Level { get; private set; }
    public int Hp { get; private set; }
    public int MaxHp { get; private set; }
    public readonly List<BuffAuraData> Buffs = new List<BuffAuraData>();

    // 영웅 머리 위의 UI
    public HeroUIRoot UIRoot;
    public HeroStateLine StateLine;

    private void Awake()
    {
        SkillActionManager.CustomCmd_Die_Handler += OnDie;
    }

    private void OnDestroy()
    {
        SkillActionManager.CustomCmd_Die_Handler -= OnDie;
    }

    // jHero: { Id, Index, CostumeIndex, IsBoss, Level, Hp, MaxHp }. 영웅은 pos 에 놓인 채로 만들어진다
    public void Init(JSONNode jHero, MyEnum.ALLIANCE_TYPE alliance, string pos)
    {
        HeroId = jHero["Id"].Value;
        HeroIndex = jHero["Index"].Value;
        CostumeIndex = jHero["CostumeIndex"].Value;
        CurrentHeroDirectionIndex = HeroData.GetHeroDirectionIndex(HeroIndex, CostumeIndex);
        IsBoss = jHero["IsBoss"].AsBool;
        Alliance = alliance;
        Death = false;
        Level = jHero["Level"].AsInt;
        Hp = jHero["Hp"].AsInt;
        MaxHp = jHero["MaxHp"].AsInt;
        CurrentPos = pos;
        UIRoot.SetHero(this);
        StateLine.SetState(HeroStateLine.HeroStateLineType.NONE);
    }

    public void Damage(int damage)
    {
        Hp = Math.Max(0, Hp - damage);
    }

    public void AddBuff(BuffAuraData bad)
    {
        Buffs.Add(bad);
        if (BuffAddedHandler != null)
            BuffAddedHandler(this, bad);
    }

    // 알림을 받는 쪽은 CurrentPos 로 옮기기 전 자리를 본다 (pos 가 비었으면 필드에서 빠짐)
    public void SetPosition(string pos)
    {
        if (PositionChangedHandler != null)
            PositionChangedHandler(this, pos);
        CurrentPos = pos;
    }

    public void RemoveBuff(BuffAuraData bad)
    {
        Buffs.Remove(bad);
        if (BuffRemovedHandler != null)
            BuffRemovedHandler(this, bad);
    }

    private void OnDie(Hero hero)
    {
        if (hero == this)
            Death = true;
    }

    public JSONNode GetJSONData(string key)
    {
        return TableUtils.Tables.HeroInfo.Get(HeroIndex)[key];
    }

    public JSONNode GetDirectionJSONData(string key)
    {
        return TableUtils.Tables.HeroDirectionInfo.Get(CurrentHeroDirectionIndex)[key];
    }

    public string GetRoleType()
    {
        return GetJSONData("RoleType").Value;
    }

    // 모델의 뼈대 (heroui_top, look ...) 를 이름으로 찾는다. 모델이 없으면 영웅 자신
    public Transform FindTransform(string transformName)
    {
        Transform found = GetComponentsInChildren<Transform>(true).FirstOrDefault(t => t.name == transformName);
        return found != null ? found : transform;
    }
}
