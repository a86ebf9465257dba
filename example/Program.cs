using System;
using VVVV.Nodes;

// The start: hosts the Tracker node as vvvv would. Each line "Name=v1 v2 ..." sets an input pin,
// each empty line is one frame and prints the output pins.
var host = new Host(new AnimationTrackerNode());
string line;
while ((line = Console.ReadLine()) != null){
	if (line.Trim() == ""){
		foreach (string output in host.Frame())
			Console.WriteLine(output);
		Console.WriteLine();
	}
	else if (!host.Set(line))
		Console.Error.WriteLine("no input pin: " + line);
}
