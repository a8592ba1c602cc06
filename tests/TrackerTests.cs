/*
 * Tests for the scene's tracker object that send fake tracker packets over UDP to the listener's
 * address and port, run frames until the data arrives, then check edge counts on the camera
 * material, guardian and error objects, and starting or stopping of the tracker process.
 */
using System.Buffers.Binary;
using System.Net.Sockets;
using OpenSee;

public class TrackerTests : SceneTest
{
	static AliveWatch Watch => Get<AliveWatch>("Tracker");
	static OpenSee.OpenSee See => Get<OpenSee.OpenSee>("Tracker");
	static OpenSeeLauncher Launcher => Get<OpenSeeLauncher>("Tracker");
	static Vector4 Guardian => Get<AlphaDilateCommandBuffer>("Camera").material.GetVector("_Guardian");

	// Runs frames until the condition holds, for 10 seconds at most.
	static bool FramesUntil(Func<bool> done)
	{
		for (int i = 0; i < 1000 && !done(); i++)
		{
			Host.Frame();
			Thread.Sleep(10);
		}
		// The condition is checked once more after the loop, so one met on the last frame still
		// returns true.
		return done();
	}

	// A face with all 66 points at x, y in a 640x480 frame.
	static void Send(int id, float x, float y, int length = 540)
	{
		byte[] packet = new byte[length];
		BinaryPrimitives.WriteInt32LittleEndian(packet, id);
		// With the default 540 bytes, a 4-byte id is followed by 67 float pairs: the first pair is
		// the 640x480 resolution, the other 66 are the points.
		for (int i = 4; i + 8 <= length; i += 8)
		{
			BinaryPrimitives.WriteSingleLittleEndian(packet.AsSpan(i), i == 4 ? 640 : x);
			BinaryPrimitives.WriteSingleLittleEndian(packet.AsSpan(i + 4), i == 4 ? 480 : y);
		}
		using UdpClient udp = new UdpClient();
		udp.Send(packet, length, See.listenAddress, See.listenPort);
	}

	static void SendFaces(params (float x, float y)[] points)
	{
		for (int i = 0; i < points.Length; i++) Send(i, points[i].x, points[i].y);
		Assert.True(FramesUntil(() => See.trackingData?.Length == points.Length));
		Host.Frame();
	}

	[Fact]
	public void TheStartedTrackerSendsItsFace()
	{
		Start();
		Assert.True(Launcher.StartTracker());
		Assert.True(FramesUntil(() => See.trackingData != null));
		Assert.Equal(new Vector2(640, 480), See.trackingData[0].cameraResolution);
		Assert.Equal(new Vector2(200, 240), See.trackingData[0].points[0]);
	}

	[Fact]
	public void PointsWithin15PercentOfAnEdgeAreCountedOverAllFaces()
	{
		Start();
		SendFaces((95, 73), (545, 407), (10, 470));
		// The 15 percent margins are 96 pixels across and 72 down, so (95, 73) lies in the left
		// margin only, (545, 407) in the right only, and (10, 470) in left and bottom; at 66
		// points a face, the left gets 132.
		Assert.Equal(new Vector4(0, 66, 66, 132), Guardian);
		Assert.Equal(new[] { false, true, true, true }, Watch.guardians.Select(g => g.activeSelf));
	}

	[Fact]
	public void UnderWineNoPointsAreCounted()
	{
		Start();
		// The flag is static, so the finally block resets it to keep later tests unaffected.
		DetectWine.wineDetected = true;
		try
		{
			SendFaces((10, 10));
			Assert.Equal(new Vector4(0, 0, 0, 0), Guardian);
		}
		finally
		{
			DetectWine.wineDetected = false;
		}
	}

	[Fact]
	public void ErrorShowsOnceDataHasComeWhileTheTrackerMustRunAndDoesNot()
	{
		Start(3);
		Assert.False(Watch.error.activeSelf);
		SendFaces((320, 240));
		Assert.True(Watch.error.activeSelf);
		Watch.mustAlive = false;
		Host.Frame();
		Assert.False(Watch.error.activeSelf);
	}

	[Fact]
	public void SetTargetActsAfterTheGraceFramesUnlessReverted()
	{
		Start();
		Launcher.StartTracker();
		Assert.True(FramesUntil(() => See.trackingData != null));
		Watch.SetTarget(false);
		Frames(3);
		// Reverting within the grace frames drops the pending stop.
		Watch.SetTarget(true);
		Frames(3);
		Assert.True(Launcher.trackerAlive);
		Watch.SetTarget(false);
		Frames(5);
		Assert.True(Launcher.trackerAlive);
		Host.Frame();
		// The stop lands on the sixth frame after SetTarget(false).
		Assert.False(Launcher.trackerAlive);
		Assert.False(Watch.mustAlive);
		Assert.False(Watch.error.activeSelf);
		Get<SwitchTrackerOptions>("Tracker").frameRate = 30;
		Watch.SetTarget(true);
		Frames(6);
		Assert.True(Launcher.trackerAlive);
		Assert.Equal(30, Launcher.frameRate);
	}

	[Fact]
	public void AFailedStartShowsTheError()
	{
		Start();
		SendFaces((320, 240));
		Watch.SetTarget(false);
		Frames(6);
		Launcher.exePath = DataFile("missing");
		Watch.SetTarget(true);
		Frames(6);
		Assert.True(Watch.error.activeSelf);
	}

	[Fact]
	public void APacketOfAnotherLengthIsDropped()
	{
		Start();
		// 548 bytes is one float pair over the expected length.
		Send(0, 10, 10, 548);
		// Gives the packet time to arrive before the frame runs.
		Thread.Sleep(200);
		Frames(1);
		Assert.Null(See.trackingData);
	}
}
