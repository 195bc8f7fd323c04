/*
 * Holds one stage of the guild war schedule: its step number, state type, and start and end times.
 * The string constructor builds the times by parsing day-and-time text into this week's server
 * time.
 */
using System;

public class GuildWarState : IEquatable<GuildWarState>
{
	public int Step;
	public MyEnum.GuildWarStateType GuildWarStateType;
	public DateTime StartAt;
	public DateTime EndAt;

	public GuildWarState() { }
	public GuildWarState(int step, MyEnum.GuildWarStateType guildWarStateType, DateTime startAt, DateTime endAt)
	{
		Step = step;
		GuildWarStateType = guildWarStateType;
		StartAt = startAt;
		EndAt = endAt;
	}

	public GuildWarState(int step, MyEnum.GuildWarStateType guildWarStateType, string startAt, string endAt)
	{
		Step = step;
		GuildWarStateType = guildWarStateType;
		StartAt = TimeManager.ParseToThisWeekServerTimeFromDayHHMM(startAt);
		EndAt = TimeManager.ParseToThisWeekServerTimeFromDayHHMM(endAt);
	}

	#region IEquatable<State> Members
	public bool Equals(GuildWarState other)
	{
		// Step is not compared, so two states that differ only in step count as equal.
		return (GuildWarStateType == other.GuildWarStateType) && (StartAt == other.StartAt) && (EndAt == other.EndAt);
	}
	#endregion
}
