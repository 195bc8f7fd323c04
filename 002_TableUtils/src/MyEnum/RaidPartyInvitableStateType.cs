namespace MyEnum
{
    public enum RaidPartyInvitableStateType
    {
        RaidPartyInvitableStateType_InRaidRoom_AleadyInvitedTargetUser,
        RaidPartyInvitableStateType_InRaidRoom_IAmNotHost,
        RaidPartyInvitableStateType_InRaidRoom_Invitable,
        RaidPartyInvitableStateType_InRaidRoom_NoEmptyRaidPartyMemberSlot,
        RaidPartyInvitableStateType_NotInRaidRoom,
    }
}
