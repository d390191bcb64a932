// Stand-in for Polyglot's text component: localizes a UI Text, aligned to the reading direction.
using UnityEngine;
using UnityEngine.UI;

namespace Polyglot
{
	public class LocalizedText : LocalizedTextComponent<Text>
	{
		protected override void SetText(Text component, string value)
		{
			if (component != null) component.text = value;
		}

		protected override void UpdateAlignment(Text component, LanguageDirection direction)
		{
			// Keeps the row (upper, middle, lower) and moves a left or right anchor to the reading side; centred stays.
			if ((int)component.alignment % 3 == 1) return;
			int row = (int)component.alignment / 3;
			component.alignment = (TextAnchor)(row * 3 + (direction == LanguageDirection.RightToLeft ? 2 : 0));
		}
	}
}
