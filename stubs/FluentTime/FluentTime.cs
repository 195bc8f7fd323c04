// Stands in for FluentTime (fluent TimeSpan/DateTime extensions). The game only names the namespace
// (`using FluentTime;` in RaidManager, RaidPartyInvitesReceiveListItem); both do their time arithmetic
// with System.DateTime/TimeSpan, so no extension is called.
namespace FluentTime
{
    public static class FluentTimeExtensions
    {
    }
}
