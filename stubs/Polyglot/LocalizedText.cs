// Stand-in for Polyglot's text component: localizes a UI Text, aligned to the reading direction.
using UnityEngine;
using UnityEngine.UI;

namespace Polyglot
{
	public class LocalizedText : LocalizedTextComponent<Text>
	{
		protected override void SetText(Text component, string value)
		{
			component.text = value;
		}

		protected override void UpdateAlignment(Text component, LanguageDirection direction)
		{
			component.alignment = direction == LanguageDirection.RightToLeft ? TextAnchor.UpperRight : TextAnchor.UpperLeft;
		}
	}
}
