using System;
using System.Collections.Generic;
using System.Linq;
using SimpleJSON;
using MyEnum;

public class BattleProgressManager : MonoBehaviourSingleton<BattleProgressManager>
{
    public delegate void JSONNode_Delegate(JSONNode microCmd);
    public delegate void Hero_Delegate(Hero hero);
    public delegate void GameChat_Delegate(GameChatType gameChatType, string senderNickname, JSONNode jData);

    public static event Action AppearanceDirectionStart_Handler;
    public static event Action AppearanceDirectionEnd_Handler;
    public static event JSONNode_Delegate MicroCmds_BeginOrder_Handler;
    public static event JSONNode_Delegate MicroCmds_BeginSkill_Handler;
    public static event JSONNode_Delegate MicroCmds_EndSkill_Handler;
    public static event Hero_Delegate WaitOrder_Handler;
    public static event GameChat_Delegate ReceiveGameChat_Handler;

    private readonly Queue<JSONNode> _microCmds = new Queue<JSONNode>();

    // 서버가 준 전투 진행 명령들을 PlayTime 에 맞춰 차례로 실행 ({ Time, Cmd, HeroId, ... }).
    // Damage { Damage }, Buff { BuffId, BeginTime, EndTime, Params: { BuffIndex, ActionInterval, ActionParams } }, RemoveBuff { BuffId }, GameEnd { Win }
    public void Play(JSONNode jMicroCmds)
    {
        _microCmds.Clear();
        foreach (JSONNode microCmd in jMicroCmds.Childs.OrderBy(j => j["Time"].AsDouble))
            _microCmds.Enqueue(microCmd);
    }

    private void Update()
    {
        BattleSceneManager battleSceneManager = MonoBehaviourSingleton<BattleSceneManager>.Instance;
        while (_microCmds.Count > 0 && _microCmds.Peek()["Time"].AsDouble <= battleSceneManager.PlayTime.Value)
        {
            JSONNode microCmd = _microCmds.Dequeue();
            Hero hero = battleSceneManager.GetFieldHeroById(microCmd["HeroId"].Value);
            switch (microCmd["Cmd"].Value)
            {
                case "AppearanceStart": if (AppearanceDirectionStart_Handler != null) AppearanceDirectionStart_Handler(); break;
                case "AppearanceEnd": if (AppearanceDirectionEnd_Handler != null) AppearanceDirectionEnd_Handler(); break;
                case "BeginOrder": if (MicroCmds_BeginOrder_Handler != null) MicroCmds_BeginOrder_Handler(microCmd); break;
                case "BeginSkill":
                    if (microCmd["BackgroundColor"].AsBool) MonoBehaviourSingleton<SkillActionManager>.Instance.BeginBackgroundColor(battleSceneManager.GetEnemyTeamHeroes().FindAll(h => h != hero));
                    if (MicroCmds_BeginSkill_Handler != null) MicroCmds_BeginSkill_Handler(microCmd);
                    break;
                case "EndSkill":
                    if (microCmd["BackgroundColor"].AsBool) MonoBehaviourSingleton<SkillActionManager>.Instance.EndBackgroundColor();
                    if (MicroCmds_EndSkill_Handler != null) MicroCmds_EndSkill_Handler(microCmd);
                    break;
                case "WaitOrder": if (WaitOrder_Handler != null && hero != null) WaitOrder_Handler(hero); break;
                case "Damage": if (hero != null) hero.Damage(microCmd["Damage"].AsInt); break;
                case "Buff":
                    if (hero != null) hero.AddBuff(new Hero.BuffAuraData { _buffId = microCmd["BuffId"].Value, _buffBeginTime = microCmd["BeginTime"].AsDouble, _buffEndTime = microCmd["EndTime"].AsDouble, _buffParams = microCmd["Params"] });
                    break;
                case "RemoveBuff":
                    Hero.BuffAuraData bad = hero == null ? null : hero.Buffs.Find(b => b._buffId == microCmd["BuffId"].Value);
                    if (bad != null) hero.RemoveBuff(bad);
                    break;
                case "Die": if (hero != null) MonoBehaviourSingleton<SkillActionManager>.Instance.Die(hero); break;
                case "NextWave": battleSceneManager.GoToNextWave(); break;
                case "GameEnd": battleSceneManager.EndBattle(microCmd["Win"].AsBool); break;
            }
        }
    }

    // 같은 방 사람들에게 보내는 게임 채팅. 방 중계가 없으니 보낸 내용이 곧 받은 내용
    public void SendGameChat(GameChatType gameChatType, JSONNode jData)
    {
        if (ReceiveGameChat_Handler != null)
            ReceiveGameChat_Handler(gameChatType, MonoBehaviourSingleton<MyAccountInfo>.Instance.Nickname.Value, jData);
    }
}
