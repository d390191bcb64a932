/*
 * Returns a new array of the Shapes whose MinimumStage is at most the given stage, keeping their
 * order.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[CreateAssetMenu]
public class WaveShapeCollection : ScriptableObject
{
	public WaveShape[] Shapes;

	public WaveShape[] AllowedForStage(int stageIndex)
	{
		List<WaveShape> shapes = new List<WaveShape>();
		foreach (var shape in Shapes)
		{
			if (shape.MinimumStage <= stageIndex)
			{
				shapes.Add(shape);
			}
		}
		return shapes.ToArray();
	}
}
