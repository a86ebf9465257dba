using System;
using System.Collections.Generic;
using System.Linq;
using VVVV.PluginInterfaces.V1;
using VVVV.PluginInterfaces.V2;
using VVVV.Core.Logging;
using VVVV.Utils.VMath;

namespace VVVV.Nodes
{
	//Class Rectangle for 3rd Party Developers
	public class Rectangle
	{
		public double x {get; set;}
		public double y {get; set;}
		public double width {get; set;}
		public double height {get; set;}
		
		public Vector2D pos {get {return new Vector2D(x, y);}}
		public Vector2D size {get {return new Vector2D(width, height);}}
		public double area {get{return width*height;}}
		public double max {get{return Math.Max(width,height);}}
		
		//full constructor
		public Rectangle (double _x, double _y, double _w, double _h) 
		{
			this.x = _x;
			this.y = _y;
			this.width = _w;
			this.height = _h;
		}
		
		//second constructor
		public Rectangle (Vector2D pos, Vector2D size)
		{
			this.x = pos.x;
			this.y = pos.y;
			this.width = size.x;
			this.height = size.y;
		}
	}
	
	//Class Track itself
	public class Tracker
	{
		public Rectangle r {get; set;}
		public Rectangle target {get; set;}
		public double searchRadius {get; set;}
		public bool available;
		public bool delete;
		public int id;
		public int timer = 127;
		public int maxLifetime = 127;
		
		// Full Constructor
		public Tracker(double x, double y, double w, double h, int _id, int _timer, int _maxLifetime){
			r = new Rectangle(x, y, w, h);
			// Target and r start as the same object, so smoothing in run() moves target too until
			// update() gives the tracker a new rectangle; the second constructor shares the
			// caller's rectangle in the same way.
			target = r;      // Starting out, target is the same as current
			available = true;
			delete = false;
			id = _id;
			timer = _timer;
			maxLifetime = _maxLifetime;
		}
		
		// Second Constructor
		public Tracker(Rectangle _r, int _id, int _timer, int _maxLifetime){
			r= _r;
			target = _r;
			available = true;
			delete = false;
			id = _id;
			timer = _timer;
			maxLifetime = _maxLifetime;
		}		
		
		// Update the target of the tracker
		public void update(Rectangle newTarget) {
			this.target = newTarget;

			// Each match raises the timer by one, capped at maxLifetime; a tracker created with a
			// timer above maxLifetime keeps that timer until countdowns bring it down.
			if (timer < maxLifetime) {
				timer = timer + 1;
			}
		}
		
		public void countDown(){
			timer--;
		}
		
		//a check if Tracker is already dead
		public bool dead(){
			// Dead only below zero: a timer of 50 survives 50 unmatched frames and is dropped on
			// the 51st.
			if (timer < 0) {
				return true;
			}
			return false;
		}
		
		// sets the search radius and smooths the rectangle towards its target
		public void run(double smoothing, double _searchRadius, bool searchPercent) {
			// if input uses percenting, calculate search Radius from the max value of it's
			// width or height
			if (searchPercent){
				// In percent mode the radius scales with the larger side, e.g. factor 1 on a 0.2 x
				// 0.6 rect gives 0.6.
				this.searchRadius = _searchRadius * r.max;
			}else{
				this.searchRadius = _searchRadius;
			}
			
			// smoothing of all values. I didn't bother to generalize it.
			this.r.x = smoothing * r.x + (1 - smoothing) * target.x;
			this.r.y = smoothing * r.y + (1 - smoothing) * target.y;
			this.r.width = smoothing * r.width + (1 - smoothing) * target.width;
			this.r.height = smoothing * r.height + (1 - smoothing) * target.height;
		}
	}
	
	#region node source
	
	//we want to track people
	[PluginInfo(Name = "Tracker", Category = "Animation", Version = "Size", Author = "quavevia", Credits = "Sam Example", Help = "Tracks 'objects' (read Rectangles)", Tags = "detect, pedestrian, blob, face, tracking")]
	public class AnimationTrackerNode : IPluginEvaluate
	{
		#region fields & pins
		
		
		#region input pins
		[Input("Pos", DefaultValues = new double[] {0,0})]
		public ISpread<Vector2D> FInPos;
		
		[Input("Size", DefaultValues = new double[] {0.2, 0.6})]
		public ISpread<Vector2D> FInSize;

		[Input("initial Timer", DefaultValue = 50)]
		public ISpread<int> FInTimer;
		
		[Input("Max Lifetime", DefaultValue = 200)]
		public ISpread<int> FInMaxLifetime;
		
		[Input("Smoothing", MinValue = 0, MaxValue = 1, DefaultValue = 0.9, IsSingle = true)]
		public ISpread<double> FInSMoothing;

		[Input("Search Radius", MinValue = 0.01, DefaultValue = 1, IsSingle = true)]
		public ISpread<double> FInSearchRadius;
		
		[Input("Search Radius in Percent", IsToggle = true, DefaultBoolean = true, IsSingle = true)]
		public ISpread<bool> FInSearchRadiusPercent;
		
		[Input("Fitness Threshold", MinValue=0.01, DefaultValue=0.3, IsSingle = true)]
		public ISpread<double> FInFitnessThreshold;
		
		[Input("Reset Counter", IsBang = true, IsSingle = true)]
		public ISpread<bool> FInResetCounter;
		
		#endregion input pins
		
		#region output pins
		
		[Output("Pos")]
		public ISpread<Vector2D> FOutPos;
		
		[Output("Size")]
		public ISpread<Vector2D> FOutSize;
		
		[Output("Search Radius")]
		public ISpread<double> FOutSearchRadius;
		
		[Output("id")]
		public ISpread<int> FOutId;
		
		[Output("Timer")]
		public ISpread<int> FOutTimer;
		
		[Output("Available")]
		public ISpread<bool> FOutAvailable;
		
		[Output("FaceCounter")]
		public ISpread<int> FOutFaceCount;
		
		
		#endregion output pins
		
		#endregion fields & pins
		
		public int trackCount = 0;
		public List<Rectangle> rects;
		
		// Each incoming set of reactangles has to be converted to a system.generic.list
		// So we first convert using new List<Recangle>(SpreadMax)
		// SpreadMax determines the maximum amount of input to be read.
		public void Evaluate(int SpreadMax)
		{

			
			
			// reset the tracker list if the bang is true. the bang is a single pin.
			// this is the reset function
			if (FInResetCounter[0]){
				// The counter restarts at 0, so ids issued after a reset repeat earlier ones.
				trackCount = 0;
				trackerList.Clear();
			}
			
			rects = new List<Rectangle>(SpreadMax);
			
			// we populate the Rectangle List with class Rectangle. we use the input pins
			// also we use the Vector2D from VVVV.Utils.VMath;
			for (var i = 0; i < SpreadMax; i++)
			{
				// SpreadMax covers all input pins, so Pos and Size are read with wraparound when
				// their slice counts differ.
				rects.Add(new Rectangle(FInPos[i], FInSize[i]));
			}

			// the tracking happens in this function
			// we need to send everything so we can convert it inside the function
			track(rects, FInTimer, FInMaxLifetime);
			// now we run the additional functions of the Tracker Class to smooth values and do other stuff like radius searching
			foreach (Tracker tracker in trackerList){
				tracker.run(FInSMoothing[0], FInSearchRadius[0], FInSearchRadiusPercent[0]);
			}
			int tCount = trackerList.Count;
			FOutPos.SliceCount = tCount;
			FOutSize.SliceCount = tCount;
			FOutSearchRadius.SliceCount = tCount;
			FOutId.SliceCount = tCount;
			FOutTimer.SliceCount = tCount;
			FOutAvailable.SliceCount = tCount;

			for (var i = 0; i < tCount; i++)
			{
				FOutPos[i] = trackerList[i].r.pos;
				FOutSize[i] = trackerList[i].r.size;
				FOutSearchRadius[i] = trackerList[i].searchRadius;
				FOutId[i] = trackerList[i].id;
				FOutTimer[i] = trackerList[i].timer;
				FOutAvailable[i] = trackerList[i].available;
			}
			FOutFaceCount.SliceCount = 1;
			// This is the total of trackers ever created since the last reset, not the number
			// currently alive.
			FOutFaceCount[0] = trackCount;
		}//end evaluate
		
		// Helper Function to calculate the distance
		public static double CalculateDistance (Vector2D location1, Vector2D location2){
			return (location1 - location2).Length;
		}
		
		
		// calculates the difference between two given rectangles
		public double CheckSimilar (Rectangle rect1, Rectangle rect2){
			// Only width and height are compared; position is checked separately against the
			// search radius.
			return (rect1.size - rect2.size).Length;
		}

		public List<Tracker> trackerList = new List<Tracker>();
		
		
		private void track (List<Rectangle> rects, ISpread<int> timers, ISpread<int> maxLifetimes) {
			
			// if trackerList is empty, write incoming rects to Tracker
			if (trackerList.Count == 0){
				
				for (var i = 0; i < rects.Count; i++){
					// Timers and lifetimes are read per rect index, so with several rects each new
					// tracker takes the slice at its own index, which VVVV spreads wrap around.
					trackerList.Add(new Tracker(rects[i], trackCount, timers[i], maxLifetimes[i]));
					trackCount++;
				}
			}
			// if there are less trackers than rects. we run the first nested thing. if it's equal 
			// or "more" we run the second nested thing
			else if (trackerList.Count <= rects.Count) {
				bool[] known = new bool[rects.Count];
				// Go over every Tracker and check all rects to see which is the closest one.
				// if a rects has a values smaller than the initial value, that means it
				// is closer, we can ignore all below
				foreach (Tracker tracker in trackerList){
					
					// 50000 is only a starting bound; the fitness threshold check already rejects
					// any size difference at or above FInFitnessThreshold.
					double closest = 50000;
					int closestRectID = -1;
					
					for (var i = 0; i < rects.Count; i++){
						double distance = CheckSimilar(rects[i], tracker.r);
						double distanceLocation = CalculateDistance(rects[i].pos, tracker.r.pos);
						
						//the first check is the rect is the closest one compared to the last two rects
						//the second value checks: if the rect already has a value, if it doesnt, we are
						//good. the third check - checks if the location is out of searchRadius which is 
						// set through pin from incoming percent value - and the last one
						// defines the percentage of how strong things need to match. a smaller value
						// in Fitness Threshold means things need to be more similar to each other 
						if (distance < closest && !known[i] && distanceLocation < tracker.searchRadius && distance < FInFitnessThreshold[0]){
							
							// if a rect is already closer the current closest entry will get  overwritten
							// and until another data set is better, this will be the full rect entry
							closest = distance;
							closestRectID = i;
						}
					}
					
					// this is an additional step to be shure that we don't have a faulty entry.
					if (closestRectID != -1){
						
						// if this reactangle is the closest one we mark it as known (so we don't want
						// to run through it once again
						// then we update the tracker to the new datas
						known[closestRectID] = true;
						tracker.update(rects[closestRectID]);
					}
				}
				
				// add all non-known rectangles to the tracker list
				for (var i = 0; i < rects.Count; i++){
					if (!known[i]) {
						trackerList.Add(new Tracker(rects[i], trackCount, timers[i], maxLifetimes[i]));
						trackCount++;
						}
				}
				
			}else{
				// we now check if the rects we recieved are the same as the ones we have saved.
				// in this case we have more current trackers than the incoming rects
				// all trackers are available by default
				foreach(Tracker tracker in trackerList){
					// Every tracker is reset each frame; available stays true only for trackers no
					// rect claimed, and those get counted down below.
					tracker.available = true;
				}
				
				//same as above. we go throw the rects to find relations to trackers. 
				{
					bool[] known = new bool[rects.Count];

					for (var i = 0; i < rects.Count; i++){
						double closest = 50000;
						int closestTrackerID = -1;
						
						for (var j = 0; j < trackerList.Count; j++){
							Tracker tracker = trackerList[j];
							double distance = CheckSimilar(rects[i], tracker.r);
							double distanceLocation = CalculateDistance(rects[i].pos, tracker.r.pos);
							
							// Trackers are taken greedily in rect order, so an earlier rect can
							// claim the tracker that a later rect fits better.
							if (distance < closest && tracker.available && distanceLocation < tracker.searchRadius && distance < FInFitnessThreshold[0]){
								closest = distance;
								closestTrackerID = j;
							}
						}
						
						// if there is a close tracker, we update it, otherwise the rect
						// stays unknown and gets a new tracker
						if (closestTrackerID != -1){
							
							Tracker trackerUpdater = trackerList[closestTrackerID];
							// Marking the tracker unavailable keeps two rects from updating the
							// same tracker in one frame.
							trackerUpdater.available = false;
							trackerUpdater.update(rects[i]);
							known[i] = true;	
						}
						else {
							// Redundant with the array's default false, but makes every index
							// explicitly set.
							known[i] = false;
						}
					}

					//if the Rectangles aren't matching with the trackers, it means that
					// a new Tracker needs to be created
					for (var i = 0; i < rects.Count; i++){
						if (known[i] == false) {
							trackerList.Add(new Tracker(rects[i], trackCount, timers[i], maxLifetimes[i]));
							trackCount++;
							}
					}
					
					// if a tracker didn't get any updated entry we want to decrement
					// its timer and mark it as deleted if it's 100% time is out
					foreach (Tracker tracker in trackerList){
						// Trackers just created in this frame are still available, so they are
						// counted down once right away; with an initial timer of 0 they reach -1
						// and are removed in the same frame they appear.
						if (tracker.available) {
							tracker.countDown();
							if (tracker.dead()){
								tracker.delete = true;
							}
						}
					}
					
					
					// remove the trackers marked for deletion, going backwards so the
					// indices stay valid while removing
					for (var i = trackerList.Count-1; i >= 0; i--){
						if(trackerList[i].delete){
							trackerList.RemoveAt(i);
						}
					}
				}
			}
		} //end track
	}//end class
	
	#endregion node source
} //end namespace
