// Stand-in for the parts of vvvv's plug-in interface (VVVV.PluginInterfaces.V2) that the node calls,
// written from the node's own lines. vvvv itself creates the node, hands it its pins and calls Evaluate.
using System;
using System.Collections.Generic;

namespace VVVV.PluginInterfaces.V2
{
	public interface IPluginEvaluate
	{
		void Evaluate(int SpreadMax);
	}
	
	// a spread is a list of slices; reads wrap around the slice count
	public interface ISpread<T>
	{
		T this[int index] {get; set;}
		int SliceCount {get; set;}
	}
	
	public class Spread<T> : ISpread<T>
	{
		List<T> slices = new List<T>();
		
		public T this[int index]
		{
			get {return slices[index % slices.Count];}
			set {slices[index % slices.Count] = value;}
		}
		
		// growing adds default slices at the end, shrinking drops the last ones
		public int SliceCount
		{
			get {return slices.Count;}
			set {
				if (value < slices.Count)
					slices.RemoveRange(value, slices.Count - value);
				else
					slices.AddRange(new T[value - slices.Count]);
			}
		}
	}
	
	[AttributeUsage(AttributeTargets.Class)]
	public class PluginInfoAttribute : Attribute
	{
		public string Name {get; set;}
		public string Category {get; set;}
		public string Version {get; set;}
		public string Author {get; set;}
		public string Credits {get; set;}
		public string Help {get; set;}
		public string Tags {get; set;}
	}
	
	[AttributeUsage(AttributeTargets.Field)]
	public class InputAttribute : Attribute
	{
		public InputAttribute(string name) {Name = name;}
		
		public string Name {get; private set;}
		public double[] DefaultValues {get; set;}
		public double DefaultValue {get; set;}
		public double MinValue {get; set;}
		public double MaxValue {get; set;}
		public bool IsSingle {get; set;}
		public bool IsToggle {get; set;}
		public bool DefaultBoolean {get; set;}
		public bool IsBang {get; set;}
	}
	
	[AttributeUsage(AttributeTargets.Field)]
	public class OutputAttribute : Attribute
	{
		public OutputAttribute(string name) {Name = name;}
		
		public string Name {get; private set;}
	}
}
