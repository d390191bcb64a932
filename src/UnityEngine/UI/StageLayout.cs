using System.Collections.Generic;
using Galsafen;
using UnityEngine;
using UnityEngine.UI;

namespace UnityEngine.UI
{
	public class StageLayout : LayoutGroup
	{
		private float WaveSpacing { get { return GardeVik.Singleton<GalsafenGameManager>.Instance.WaveSpacing; } }

		private RectTransform FindResultGroup(List<RectTransform> rectChildren)
		{
			foreach (var child in rectChildren)
			{
				if (child.CompareTag("Result"))
				{
					return child;
				}
			}
			return null;
		}

		private bool IsVisible(RectTransform child)
		{
			return !child.CompareTag("Invisible");
		}

		private int GetVisibleChildCount(List<RectTransform> children)
		{
			int ret = 0;
			foreach (var child in children)
			{
				if (IsVisible(child))
				{
					ret++;
				}
			}
			return ret;
		}

		private void RefreshLayout()
		{
			int dimension = GalsafenGameManager.IsLandscape ? 0 : 1;
			int otherDimension = 1 - dimension;

			// How many visible charts have been added?
			int visibleChildren = GetVisibleChildCount(rectChildren);

			// How big can the charts get?
			Vector2 groupSize = rectTransform.rect.size;
			groupSize[dimension] -= WaveSpacing * (visibleChildren - 1);
			Vector2 chartSize = groupSize;
			chartSize[dimension] /= 5;

			// How far from the edges do we need to start?
			// This determines whether or not the first and last charts are in the middle or at the edge of the allocated area
			float startOffset = ((5 - visibleChildren) / 2f) * chartSize[dimension];

			// Reorder results
			var resultGroup = FindResultGroup(rectChildren);
			if (resultGroup != null)
			{
				bool isChartFirst = rectChildren.IndexOf(resultGroup) == 0;
				if (isChartFirst != GalsafenGameManager.IsPortrait)
				{
					rectChildren.Reverse();
				}
			}

			int visibleCounter = -1;
			foreach (var rect in rectChildren)
			{
				if (!IsVisible(rect))
				{
					continue;
				}
				visibleCounter++;
				this.SetChildAlongAxis(rect, dimension, startOffset + visibleCounter * chartSize[dimension], chartSize[dimension]);
				this.SetChildAlongAxis(rect, otherDimension, 0, chartSize[otherDimension]);
				startOffset += WaveSpacing;
			}
		}

		public override void CalculateLayoutInputVertical()
		{
			CalculateLayoutInputHorizontal();
		}

		public override void SetLayoutHorizontal()
		{
			RefreshLayout();
		}

		public override void SetLayoutVertical()
		{
			RefreshLayout();
		}
	}
}
