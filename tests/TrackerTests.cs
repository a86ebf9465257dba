/*
 * Tests the tracker node through Host, the way the start program runs it. Frames feeds lines as
 * the console loop does and collects each frame's output strings. Their order follows the node's
 * output fields, so an index such as [3] picks id and [6] picks FaceCounter. One test calls
 * Tracker and Rectangle directly.
 */
using System.Collections.Generic;
using Xunit;

namespace VVVV.Nodes
{
	// Drives the node through the start's Host: each line sets a pin, an empty line is a frame.
	public class TrackerTests
	{
		static List<List<string>> Frames(params string[] lines)
		{
			var host = new Host(new AnimationTrackerNode());
			var frames = new List<List<string>>();
			foreach (string line in lines){
				// An empty string is a frame. Any other line must name an existing input pin, so a
				// misspelled pin fails the test instead of being skipped.
				if (line == "")
					frames.Add(host.Frame());
				else
					Assert.True(host.Set(line));
			}
			return frames;
		}
		
		[Fact]
		public void TrackSmoothsMatchedTrackersAndAddsOneForANewRectangle()
		{
			// With Smoothing 0.5, the tracker at 0,0 meets the rectangle at 0.1,0 and ends
			// halfway, at 0.05,0. The rectangle at 5,5 matches no tracker and gets id 2.
			var frames = Frames("Smoothing=0.5", "Pos=0,0 1,1", "Size=0.2,0.6 0.4,0.4", "",
				"Pos=0.1,0 1,0.9 5,5", "Size=0.2,0.6 0.4,0.4 0.2,0.2", "");
			Assert.Equal(new[] {"Pos: 0.05,0 1,0.95 5,5", "Size: 0.2,0.6 0.4,0.4 0.2,0.2", "Search Radius: 0.6 0.4 0.2",
				"id: 0 1 2", "Timer: 51 51 50", "Available: 1 1 1", "FaceCounter: 3"}, frames[1]);
		}
		
		[Fact]
		public void LoseCountsDownAndDropsOnlyBelowZero()
		{
			// "Pos=" leaves Pos with zero slices, so Frame passes 0 to Evaluate. The timer then
			// reads 1, then 0, then the tracker is gone.
			var frames = Frames("initial Timer=1", "", "Pos=", "", "");
			Assert.Contains("Timer: 1", frames[0]);
			Assert.Equal(new[] {"id: 0", "Timer: 0", "Available: 1"}, frames[1].GetRange(3, 3));
			Assert.Equal(new[] {"id:", "Timer:", "Available:", "FaceCounter: 1"}, frames[2].GetRange(3, 4));
		}
		
		[Fact]
		public void ResetClearsTrackersAndRestartsIds()
		{
			var frames = Frames("Pos=0,0 1,1", "", "Reset Counter=1", "Pos=5,5", "");
			Assert.Contains("FaceCounter: 2", frames[0]);
			Assert.Equal(new[] {"Pos: 5,5", "id: 0", "FaceCounter: 1"}, new[] {frames[1][0], frames[1][3], frames[1][6]});
		}
		
		[Theory]
		[InlineData("0", "Pos: 1.5,0", "Search Radius: 2", "id: 0")]
		[InlineData("1", "Pos: 0,0 1.5,0", "Search Radius: 1.2 1.2", "id: 0 1")]
		public void SettingsSmoothingZeroJumpsAndSearchRadiusIsAbsoluteOrTimesLargerSide(string percent, string pos, string radius, string id)
		{
			var frames = Frames("Smoothing=0", "Search Radius=2", "Search Radius in Percent=" + percent, "", "Pos=1.5,0", "");
			Assert.Equal(new[] {pos, radius, id}, new[] {frames[1][0], frames[1][2], frames[1][3]});
		}
		
		[Fact]
		public void TrackerUpdateCountDownDeadAndRun()
		{
			var tracker = new Tracker(0, 0, 0.2, 0.6, 7, 0, 1);
			tracker.update(new Rectangle(1, 1, 0.2, 0.6));
			tracker.update(new Rectangle(1, 1, 0.2, 0.6));
			Assert.Equal(1, tracker.timer);
			
			// 1.2 is the radius 2 times 0.6, the larger side of the 0.2,0.6 size.
			tracker.run(0.5, 2, true);
			Assert.Equal(1.2, tracker.searchRadius);
			Assert.Equal(0.5, tracker.r.x);
			
			tracker.countDown();
			Assert.False(tracker.dead());
			tracker.countDown();
			Assert.True(tracker.dead());
		}
		
		[Theory]
		[InlineData("Pos=0,0", "Size=0.6,0.6")]
		[InlineData("Pos=0.7,0", "Size=0.2,0.6")]
		public void RectangleOverFitnessThresholdOrOutsideSearchRadiusGetsNewTracker(string pos, string size)
		{
			var frames = Frames("", pos, size, "");
			Assert.Equal(new[] {"id: 0 1", "Timer: 50 50", "FaceCounter: 2"}, new[] {frames[1][3], frames[1][4], frames[1][6]});
		}
		
		[Fact]
		public void TrackerTakesRectangleOfMostSimilarSize()
		{
			// The single tracker takes the rectangle at 0.1,0, whose size is nearest its own, so
			// the one at 0,0 gets id 1.
			var frames = Frames("Smoothing=0", "", "Pos=0,0 0.1,0 0.2,0", "Size=0.2,0.4 0.2,0.55 0.2,0.45", "");
			Assert.Equal(new[] {"Pos: 0.1,0 0,0 0.2,0", "id: 0 1 2"}, new[] {frames[1][0], frames[1][3]});
		}
		
		[Fact]
		public void WithMoreTrackersThanRectanglesTakenOnesStayAndNewOnesCountDownAtOnce()
		{
			var frames = Frames("Pos=0,0 1,1 2,2", "", "Pos=0,0 5,5", "");
			Assert.Equal(new[] {"id: 0 1 2 3", "Timer: 51 49 49 49", "Available: 0 1 1 1"}, frames[1].GetRange(3, 3));
		}
		
		[Fact]
		public void InitialTimerAndMaxLifetimeAreReadPerSliceWithWrapAround()
		{
			// Spread reads wrap, so the third tracker reads slice 2 % 2 = 0 of both pins: 3 and 4.
			var frames = Frames("initial Timer=3 7", "Max Lifetime=4 5", "Pos=0,0 1,1 2,2", "", "", "");
			Assert.Contains("Timer: 3 7 3", frames[0]);
			Assert.Contains("Timer: 4 7 4", frames[2]);
		}
	}
}
