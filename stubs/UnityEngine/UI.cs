// Stand-in for Unity's UI: events (UnityEngine.Events) and the Text, Image, RawImage, Button and Slider components (UnityEngine.UI), state only.
using System.Collections.Generic;

namespace UnityEngine.Events
{
	public delegate void UnityAction();

	public delegate void UnityAction<T0>(T0 arg0);

	public class UnityEvent
	{
		private readonly List<UnityAction> listeners = new List<UnityAction>();

		public void AddListener(UnityAction call) => listeners.Add(call);
		public void RemoveListener(UnityAction call) => listeners.Remove(call);
		public void RemoveAllListeners() => listeners.Clear();

		public void Invoke()
		{
			foreach (UnityAction call in listeners.ToArray())
			{
				call();
			}
		}
	}

	public class UnityEvent<T0>
	{
		private readonly List<UnityAction<T0>> listeners = new List<UnityAction<T0>>();

		public void AddListener(UnityAction<T0> call) => listeners.Add(call);
		public void RemoveListener(UnityAction<T0> call) => listeners.Remove(call);
		public void RemoveAllListeners() => listeners.Clear();

		public void Invoke(T0 arg0)
		{
			foreach (UnityAction<T0> call in listeners.ToArray())
			{
				call(arg0);
			}
		}
	}
}

namespace UnityEngine.UI
{
	using UnityEngine.Events;

	public class Graphic : Behaviour
	{
		public Color color = Color.white;
	}

	public class MaskableGraphic : Graphic
	{
	}

	public class Text : MaskableGraphic
	{
		public string text = "";
		public int fontSize = 14;
	}

	public class Image : MaskableGraphic
	{
		public Sprite sprite;
	}

	public class RawImage : MaskableGraphic
	{
		public Texture texture;
	}

	public class Selectable : Behaviour
	{
		public bool interactable = true;
	}

	public class Button : Selectable
	{
		public class ButtonClickedEvent : UnityEvent
		{
		}

		public ButtonClickedEvent onClick = new ButtonClickedEvent();
	}

	public class Slider : Selectable
	{
		public class SliderEvent : UnityEvent<float>
		{
		}

		public SliderEvent onValueChanged = new SliderEvent();
		private float min, max = 1, current;
		private bool whole;

		// Like Unity, changing the range or wholeNumbers re-clamps the value.
		public float minValue { get => min; set { min = value; Set(current); } }
		public float maxValue { get => max; set { max = value; Set(current); } }
		public bool wholeNumbers { get => whole; set { whole = value; Set(current); } }
		public float value { get => current; set => Set(value); }

		private void Set(float input)
		{
			float next = Mathf.Clamp(input, min, max);
			if (whole)
			{
				next = Mathf.RoundToInt(next);
			}
			if (next != current)
			{
				current = next;
				onValueChanged.Invoke(current);
			}
		}
	}
}
