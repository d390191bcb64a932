/*
 * A stage's shared line material, visualization and width are held in this asset. GetLineStyle
 * builds a fresh LineStyle from them on each call and colours it from Palette by line type.
 */
using UnityEngine;

[CreateAssetMenu]
public class StageStyle : ScriptableObject
{
	public ColorPalette Palette { get; set; }
	public enum LineTypes
	{
		Input,
		Output,
		Answer,
		Loading,
		Hidden
	}

	public enum Visualizations
	{
		Lines,
		Blobs
	}

	public Material Material;
	public Visualizations Visualization;
	[Range(0.1f, 10f)]
	public float LineWidth;

	/// <summary>
	/// Without a palette every type is red. Output uses the translucent palette colour for Blobs.
	/// Hidden has no case, so its colour is whatever a new LineStyle holds.
	/// </summary>
	public LineStyle GetLineStyle(LineTypes type)
	{
		LineStyle ret = new LineStyle();
		ret.Visualization = this.Visualization;
		ret.LineWidth = LineWidth;
		ret.Material = this.Material;
		if (Palette != null)
		{
			switch (type)
			{
				case LineTypes.Input: ret.Color = Palette.GetInputColor(); break;
				case LineTypes.Output: ret.Color = this.Visualization == Visualizations.Blobs ? Palette.OutputColorTranslucent : Palette.OutputColor; break;
				case LineTypes.Answer: ret.Color = Palette.AnswerColor; break;
				case LineTypes.Loading: ret.Color = Palette.LoadingColor; break;
			}
		}
		else
		{
			ret.Color = Color.red;
		}

		return ret;
	}
}
