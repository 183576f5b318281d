// Stand-in for Unity's UI (UnityEngine.UI, RectTransform, CanvasGroup; Unity cannot be had here):
// state and plain layout, not pixels.
using System.Collections.Generic;
using UnityEngine.UI;

namespace UnityEngine
{
	public class RectTransform : Transform
	{
		public Vector2 anchorMin = new Vector2(0.5f, 0.5f);
		public Vector2 anchorMax = new Vector2(0.5f, 0.5f);
		public Vector2 pivot = new Vector2(0.5f, 0.5f);
		public Vector2 anchoredPosition;
		public Vector2 sizeDelta = new Vector2(100f, 100f);

		private Vector2 ParentSize
		{
			get
			{
				Rect r = ((RectTransform)parent).rect;
				return new Vector2(r.width, r.height);
			}
		}

		// a canvas (no RectTransform above it) covers the screen
		public Rect rect
		{
			get
			{
				if (!(parent is RectTransform))
				{
					return new Rect(0f, 0f, Screen.width, Screen.height);
				}
				Vector2 ps = ParentSize;
				float w = ps.x * (anchorMax.x - anchorMin.x) + sizeDelta.x;
				float h = ps.y * (anchorMax.y - anchorMin.y) + sizeDelta.y;
				return new Rect(-pivot.x * w, -pivot.y * h, w, h);
			}
		}

		public Vector2 offsetMin
		{
			get { return anchoredPosition - Vector2.Scale(sizeDelta, pivot); }
			set
			{
				Vector2 offset = value - offsetMin;
				sizeDelta = sizeDelta - offset;
				anchoredPosition = anchoredPosition + Vector2.Scale(offset, Vector2.one - pivot);
			}
		}

		public Vector2 offsetMax
		{
			get { return anchoredPosition + Vector2.Scale(sizeDelta, Vector2.one - pivot); }
			set
			{
				Vector2 offset = value - offsetMax;
				sizeDelta = sizeDelta + offset;
				anchoredPosition = anchoredPosition + Vector2.Scale(offset, pivot);
			}
		}
	}

	public class CanvasGroup : Component
	{
		public float alpha = 1f;
	}

	public struct UIVertex
	{
	}
}

namespace UnityEngine.UI
{
	public class Graphic : MonoBehaviour
	{
		public Color color = Color.white;

		public RectTransform rectTransform
		{
			get { return transform as RectTransform; }
		}

		public Rect GetPixelAdjustedRect()
		{
			return rectTransform.rect;
		}

		public virtual bool Raycast(Vector2 sp, Camera eventCamera)
		{
			// Always false in this stub, whereas Unity's usually reports a hit for an active
			// graphic.
			return false;
		}

		protected virtual void OnFillVBO(List<UIVertex> vbo)
		{
		}
	}

	public class Text : Graphic
	{
		public string text = string.Empty;
		public Font font;
	}

	public class Image : Graphic
	{
	}

	public class RawImage : Graphic
	{
		public Texture texture;
	}

	// Lays its RectTransform out when its mode or ratio is set
	public class AspectRatioFitter : MonoBehaviour
	{
		/// <summary>
		/// Only two of Unity's five aspect modes exist here.
		/// </summary>
		public enum AspectMode
		{
			None,
			FitInParent
		}

		private AspectMode mode;
		private float ratio = 1f;

		public AspectMode aspectMode
		{
			// Layout runs only when a mode or ratio is set, whereas Unity's fitter also updates
			// when the parent's size changes.
			set { mode = value; Layout(); }
		}

		public float aspectRatio
		{
			set { ratio = value; Layout(); }
		}

		private void Layout()
		{
			RectTransform rt = transform as RectTransform;
			if (mode != AspectMode.FitInParent || rt == null)
			{
				return;
			}
			rt.anchorMin = Vector2.zero;
			rt.anchorMax = Vector2.one;
			rt.anchoredPosition = Vector2.zero;
			rt.sizeDelta = Vector2.zero;
			Rect parent = rt.rect;
			Vector2 size = parent.width / parent.height > ratio ? new Vector2(parent.height * ratio, parent.height) : new Vector2(parent.width, parent.width / ratio);
			rt.sizeDelta = size - new Vector2(parent.width, parent.height);
		}
	}
}
