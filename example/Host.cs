using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using VVVV.PluginInterfaces.V2;
using VVVV.Utils.VMath;

namespace VVVV.Nodes
{
	// Does vvvv's part for a plug-in node: hands each [Input] field a spread holding its default and
	// each [Output] field an empty one, sets input slices from text and calls Evaluate once a frame.
	public class Host
	{
		IPluginEvaluate node;
		Dictionary<string, FieldInfo> inputs = new Dictionary<string, FieldInfo>();
		List<FieldInfo> outputs = new List<FieldInfo>();
		
		public Host(IPluginEvaluate _node)
		{
			node = _node;
			foreach (FieldInfo field in node.GetType().GetFields()){
				InputAttribute input = field.GetCustomAttribute<InputAttribute>();
				if (input == null && field.GetCustomAttribute<OutputAttribute>() == null)
					continue;
				Type type = field.FieldType.GetGenericArguments()[0];
				field.SetValue(node, Activator.CreateInstance(typeof(Spread<>).MakeGenericType(type)));
				if (input == null){
					outputs.Add(field);
					continue;
				}
				inputs[input.Name] = field;
				object value = type == typeof(Vector2D) ? new Vector2D(input.DefaultValues[0], input.DefaultValues[1])
					: type == typeof(bool) ? input.DefaultBoolean : Convert.ChangeType(input.DefaultValue, type);
				SetSlices((dynamic)field.GetValue(node), new List<object> {value});
			}
		}
		
		// "Name=v1 v2 ..." sets the slices of the input pin of that name; false when no input pin has it
		public bool Set(string line)
		{
			string[] parts = line.Split('=', 2);
			FieldInfo field;
			if (parts.Length < 2 || !inputs.TryGetValue(parts[0].Trim(), out field))
				return false;
			Type type = field.FieldType.GetGenericArguments()[0];
			List<object> values = parts[1].Split(' ', StringSplitOptions.RemoveEmptyEntries).Select(text => Parse(text, type)).ToList();
			SetSlices((dynamic)field.GetValue(node), values);
			return true;
		}
		
		// one frame: Evaluate with the largest slice count of the inputs, or 0 when one has no slice;
		// returns each output pin as "Name: v1 v2 ..."
		public List<string> Frame()
		{
			List<int> counts = inputs.Values.Select(field => (int)((dynamic)field.GetValue(node)).SliceCount).ToList();
			node.Evaluate(counts.Min() == 0 ? 0 : counts.Max());
			return outputs.Select(field => field.GetCustomAttribute<OutputAttribute>().Name + ":" + (string)Slices((dynamic)field.GetValue(node))).ToList();
		}
		
		static void SetSlices<T>(ISpread<T> spread, List<object> values)
		{
			spread.SliceCount = values.Count;
			for (var i = 0; i < values.Count; i++)
				spread[i] = (T)values[i];
		}
		
		static object Parse(string text, Type type)
		{
			if (type == typeof(Vector2D)){
				string[] xy = text.Split(',');
				return new Vector2D(double.Parse(xy[0], CultureInfo.InvariantCulture), double.Parse(xy[1], CultureInfo.InvariantCulture));
			}
			if (type == typeof(bool))
				return text == "1";
			return Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
		}
		
		static string Slices<T>(ISpread<T> spread)
		{
			return string.Concat(Enumerable.Range(0, spread.SliceCount).Select(i => " " + Format(spread[i])));
		}
		
		static string Format(object value)
		{
			if (value is Vector2D v)
				return Format(v.x) + "," + Format(v.y);
			if (value is bool b)
				return b ? "1" : "0";
			return Convert.ToString(value, CultureInfo.InvariantCulture);
		}
	}
}
