using UnityEngine;

#if UNITY_EDITOR
using UnityEditor;
using GardeVik;
#endif


public class LineStyle
{
	public StageStyle.Visualizations Visualization;
	public Material Material;
	public float LineWidth;
	public Color Color;
}
