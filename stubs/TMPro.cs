// Stand-in for TextMesh Pro: text components that only hold their text, size and colours.
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
	public abstract class TMP_Text : MaskableGraphic
	{
		public string text { get; set; } = string.Empty;
		public float fontSize { get; set; } = 36f;
		public Color32 faceColor { get; set; } = new Color32(255, 255, 255, 255);
		public Color32 outlineColor { get; set; } = new Color32(255, 255, 255, 255);
	}

	public class TextMeshPro : TMP_Text
	{
	}

	public class TextMeshProUGUI : TMP_Text
	{
	}

	// Only named by a `using static` in PlayerData.
	public class TMP_Dropdown
	{
	}
}
