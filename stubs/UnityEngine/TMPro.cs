// Stand-in for TextMeshPro (namespace TMPro): text components that keep their values; nothing is rendered.
using UnityEngine.UI;

namespace TMPro
{
	public class TMP_Text : MaskableGraphic
	{
		public virtual string text { get; set; } = "";
		public float fontSize { get; set; } = 36;
	}

	public class TextMeshProUGUI : TMP_Text { }
}
