/*
 * Round-trips each recorded game action through its own Write and Read over a MemoryStream and
 * checks that the fields come back equal. RoundTrip sets a shared time and reads into a fresh
 * instance. It then asserts that the reader stopped exactly at the end of the stream, so a field
 * that is written but not read, or read but not written, fails the test.
 */
using System.IO;
using UnityEngine;
using Xunit;

public class RecordTests
{
	static T RoundTrip<T>(T a) where T : ActionV0, new()
	{
		// 45123.25 and the float values used below are exact in binary, so the equality checks
		// need no tolerance.
		a.Time = 45123.25;
		var ms = new MemoryStream();
		var w = new BinaryWriter(ms);
		a.Write(w);
		w.Flush();
		ms.Position = 0;
		var b = new T();
		b.Read(new BinaryReader(ms));
		Assert.Equal(ms.Length, ms.Position);
		Assert.Equal(a.Time, b.Time);
		return b;
	}

	static readonly Vector3 P = new Vector3(1.5f, -2f, 3.25f), Q = new Vector3(-7f, 0.5f, 9f);

	[Fact]
	public void BaseOnlyRoundTripsTheTime()
	{
		RoundTrip(new CreditVisitV0());
		RoundTrip(new BulbBurstV2());
	}

	[Fact]
	public void NumberPayloads()
	{
		Assert.Equal(2.5f, RoundTrip(new AirTimeV0 { period = 2.5f }).period);
		Assert.Equal((ushort)7, RoundTrip(new BulbBurstV0 { count = 7 }).count);
		var p = RoundTrip(new PoolShotGoalV0 { carHitTime = 1.25f, ballHitTime = 3f });
		Assert.Equal((1.25f, 3f), (p.carHitTime, p.ballHitTime));
	}

	[Fact]
	public void PositionPayloads()
	{
		Assert.Equal(P, RoundTrip(new ConeCollectedV0 { pos = P }).pos);
		var i = RoundTrip(new ItemCollectedV0 { pos = P, item = 4 });
		Assert.Equal((P, 4), (i.pos, i.item));
	}

	[Fact]
	public void StringPayloads()
	{
		var f = new FootballWinV0();
		// An unset myId reads back as an empty string, and writing leaves the source object's
		// field unchanged.
		Assert.Equal("", RoundTrip(f).myId);
		Assert.Equal("", f.myId);
		var l = RoundTrip(new LikeUsedV0 { id = "p1", bundle = "com.b" });
		Assert.Equal(("p1", "com.b"), (l.id, l.bundle));
	}

	[Fact]
	public void Goals()
	{
		var g = RoundTrip(new GoalV2 { pos = P, byPlayer = "ann", team = 2, goal = 5, grounded = true });
		Assert.Equal((P, "ann", 2, 5, true), (g.pos, g.byPlayer, g.team, g.goal, g.grounded));
		var s = RoundTrip(new SaveGoalV1 { ballPos = P, ballDir = Q, goal = 3, grounded = true });
		Assert.Equal((P, Q, 3, true), (s.ballPos, s.ballDir, s.goal, s.grounded));
	}

	[Fact]
	public void RecordedPath()
	{
		var d = RoundTrip(new DuneFinishV1 { recordCount = 2, recordPos = new[] { P, Q }, recordVel = new[] { Q, P } });
		Assert.Equal(new[] { P, Q }, d.recordPos);
		Assert.Equal(new[] { Q, P }, d.recordVel);
		// With recordCount left at zero and empty arrays, the path reads back empty.
		Assert.Empty(RoundTrip(new DuneFinishV1 { recordPos = new Vector3[0], recordVel = new Vector3[0] }).recordPos);
	}

	[Fact]
	public void VideoAd()
	{
		// A null car is written in a way that reads back as an empty string.
		var v = RoundTrip(new VideoAdWatchedV2 { car = null, nosReward = true, adNetwork = "AdMob" });
		Assert.Equal(("", true, "AdMob"), (v.car, v.nosReward, v.adNetwork));
	}

	[Fact]
	public void SessionStart()
	{
		var s = RoundTrip(new SessionStartedV3 { mode = GameSession.Mode.Multiplayer, difficulty = SessionV0.GameDifficulty.Hard, car = "c1", track = "t2" });
		Assert.Equal((GameSession.Mode.Multiplayer, SessionV0.GameDifficulty.Hard, "c1", "t2"), (s.mode, s.difficulty, s.car, s.track));
	}
}
