/*
 * Applies one color, border width, corner radius and falloff to every procedural image, corner
 * modifier and vertical layout group below this object, in edit mode as well, reapplying on enable
 * and every Update. The component lists are found once and cached until a destroyed image clears
 * the cache. Sizes can scale with a reference rect's width.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.ProceduralImage;


[ExecuteInEditMode]
public class LogoSettings : MonoBehaviour
{


	ProceduralImage[] proceduralImages;
	ProceduralImage[] ProceduralImages { get {
			if( proceduralImages==null )
				proceduralImages = GetComponentsInChildren<ProceduralImage>();
			return proceduralImages;
		} }

	ProceduralImageModifier[] proceduralImageModifiers;
	ProceduralImageModifier[] ProceduralImageModifiers { get {
			if( proceduralImageModifiers==null )
				proceduralImageModifiers = GetComponentsInChildren<ProceduralImageModifier>();
			return proceduralImageModifiers;
		} }
	
	VerticalLayoutGroup[] verticalLayoutGroups;
	VerticalLayoutGroup[] VerticalLayoutGroups { get {
			if( verticalLayoutGroups==null )
				verticalLayoutGroups = GetComponentsInChildren<VerticalLayoutGroup>();
			return verticalLayoutGroups;
		} }
	
	public RectTransform RelativeTo;
	public Color Color = Color.white;
	[Range(0.1f,20)] public float BorderWidth = 15;
	[Range(0.1f,100)] public float BorderRadius = 10;
	[Range(0.01f,10)] public float FalloffDistance = 1;
	
	void ClearCache()
	{
		proceduralImages = null;
		proceduralImageModifiers = null;
		verticalLayoutGroups = null;
	}
	
	
	void UpdateProperties()
	{
		float borderWidth = BorderWidth;
		float borderRadius = BorderRadius;
		if( RelativeTo!=null )
		{
			// Values are authored for a 512-wide reference; a 256-wide rect gives scale 0.5,
			// turning a border of 15 into 7.5.
			float scale = RelativeTo.rect.width/512;
			// Very small or not yet laid-out rects skip the update entirely.
			if( scale<0.01f ) return;
			borderWidth *= scale;
			borderRadius *= scale;
		}
		
		for( int i = ProceduralImages.Length-1; i>=0; i-- )
		{
			ProceduralImage image = ProceduralImages[i];
			if( image==null )
			{
				// A destroyed child invalidates the cached lists; they are gathered again on the
				// next call.
				ClearCache();
				return;
			}
			
			image.color = Color;
			// Images with no border are resized along their narrower axis to 1.4 times the border
			// width and centered.
			if( image.BorderWidth <= 0  )
			{
				var rt = image.GetComponent<RectTransform>();
				rt.SetSizeWithCurrentAnchors( rt.rect.width < rt.rect.height ? RectTransform.Axis.Horizontal : RectTransform.Axis.Vertical, borderWidth*1.4f );
				rt.anchoredPosition = Vector2.zero;
			}
			else
				image.BorderWidth = borderWidth;
			image.FalloffDistance = FalloffDistance;
		}
		
		for( int i = ProceduralImageModifiers.Length-1; i>=0; i-- )
		{
			ProceduralImageModifier pim = ProceduralImageModifiers[i];
			FreeModifier free = pim as FreeModifier;
			if( free!=null )
			{
				var r = free.Radius;
				// Only corners that already have a radius are changed, so corners authored as zero
				// stay square.
				r.x = r.x>0 ? borderRadius : 0;
				r.y = r.y>0 ? borderRadius : 0;
				r.z = r.z>0 ? borderRadius : 0;
				r.w = r.w>0 ? borderRadius : 0;
				free.Radius = r;
			}
			else
			{
				UniformModifier mod = pim as UniformModifier;
				if( mod!=null )
				{
					mod.Radius = mod.Radius>0 ? borderRadius : 0;
				}
				else
				{
					OnlyOneEdgeModifier edge = pim as OnlyOneEdgeModifier;
					if( edge!=null )
					{
						edge.Radius = edge.Radius>0 ? borderRadius : 0;
					}
				}
			}
		}
		
		for( int i = VerticalLayoutGroups.Length-1; i>=0; i-- )
		{
			VerticalLayoutGroup vlg = VerticalLayoutGroups[i];
			// Negative spacing pulls stacked children together by the border width plus both
			// falloffs.
			vlg.spacing = -borderWidth-FalloffDistance*2;
		}
	}
	
	void OnEnable()
	{
		UpdateProperties();
	}
	
	void Update()
	{
		UpdateProperties();
	}
}
