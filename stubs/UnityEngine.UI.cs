// Stand-in for Unity's UI module (UnityEngine.UI), not Unity's code: only what src/ uses.
using System;

namespace UnityEngine.UI
{
	public class Image : Behaviour
	{
		float fill = 1;
		public Sprite sprite;
		/// <summary>Clamped to 0..1, as Unity clamps it.</summary>
		public float fillAmount { get => fill; set => fill = Math.Clamp(value, 0f, 1f); }
	}

	public class Text : Behaviour
	{
		public string text = "";
	}

	public class Slider : Behaviour
	{
		public float value, minValue, maxValue = 1;
	}

	public class Button : Behaviour { }

	public class Toggle : Behaviour { }
}
