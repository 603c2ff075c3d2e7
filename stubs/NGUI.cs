// Stand-in for NGUI 2.x (Tasharen's UI kit): a small working replacement, not the library. Only the members
// the game calls. As in NGUI 2.x a widget's size is its transform.localScale and alpha is color.a; nothing is
// drawn (no atlas, no draw calls), the values are kept for the game and the host to read.
using System;
using System.Collections.Generic;
using UnityEngine;

public class UIWidget : MonoBehaviour {
	Color mColor = new Color(1f, 1f, 1f, 1f);
	int mDepth;

	public Color color { get { return mColor; } set { mColor = value; } }
	public float alpha { get { return mColor.a; } set { Color c = mColor; c.a = value; mColor = c; } }
	public int depth { get { return mDepth; } set { mDepth = value; } }

	// No atlas here: the size stays as it is, rounded to whole pixels as NGUI does.
	public virtual void MakePixelPerfect() {
		Vector3 p = transform.localPosition;
		transform.localPosition = new Vector3(Round(p.x), Round(p.y), Round(p.z));
		Vector3 s = transform.localScale;
		transform.localScale = new Vector3(Round(s.x), Round(s.y), 1f);
	}

	// Asks NGUI to rebuild the draw buffers; nothing is drawn here.
	public virtual void MarkAsChanged() { }

	static float Round(float f) { return (float)Math.Round(f); }
}

public class UISprite : UIWidget {
	public string spriteName { get; set; }
}

public class UIFilledSprite : UISprite {
	float mFill = 1f;
	public float fillAmount { get { return mFill; } set { mFill = Math.Clamp(value, 0f, 1f); } }
}

public class UILabel : UIWidget {
	string mText = "";
	public string text { get { return mText; } set { mText = value ?? ""; } }
}

// Swaps its target sprite's name on hover and press, as NGUI's image button does.
public class UIImageButton : MonoBehaviour {
	public UISprite target;
	public string normalSprite, hoverSprite, pressedSprite, disabledSprite;
	bool mEnabled = true;

	public bool isEnabled {
		get { return mEnabled; }
		set { mEnabled = value; SetSprite(value ? normalSprite : disabledSprite); }
	}

	void OnHover(bool isOver) { if (mEnabled) SetSprite(isOver ? hoverSprite : normalSprite); }
	void OnPress(bool pressed) { if (mEnabled) SetSprite(pressed ? pressedSprite : normalSprite); }
	void SetSprite(string name) { if (target != null && !string.IsNullOrEmpty(name)) target.spriteName = name; }
}

public class UIPanel : MonoBehaviour {
	// Clip rectangle: centre x, centre y, width, height.
	public Vector4 clipRange { get; set; }
}

public class UIRoot : MonoBehaviour {
	public int manualHeight = 720;
}

// Lays out its children by localPosition in rows (Horizontal) or columns (Vertical) of cells.
public class UIGrid : MonoBehaviour {
	public enum Arrangement { Horizontal, Vertical }
	public Arrangement arrangement = Arrangement.Horizontal;
	public int maxPerLine = 0;
	public float cellWidth = 200f;
	public float cellHeight = 200f;
	public bool sorted = false;
	public bool hideInactive = true;
	public bool repositionNow = false;

	void Start() { Reposition(); }
	void Update() { if (repositionNow) { repositionNow = false; Reposition(); } }

	public void Reposition() {
		List<Transform> list = new List<Transform>();
		for (int i = 0; i < transform.childCount; i++) {
			Transform t = transform.GetChild(i);
			if (!hideInactive || t.gameObject.activeSelf) list.Add(t);
		}
		if (sorted) list.Sort((a, b) => string.CompareOrdinal(a.name, b.name));
		int x = 0, y = 0;
		foreach (Transform t in list) {
			float z = t.localPosition.z;
			t.localPosition = arrangement == Arrangement.Horizontal
				? new Vector3(cellWidth * x, 0f - cellHeight * y, z)
				: new Vector3(cellWidth * y, 0f - cellHeight * x, z);
			if (++x >= maxPerLine && maxPerLine > 0) { x = 0; ++y; }
		}
	}
}

// A clipped panel whose contents move when dragged; the clip rectangle moves the other way.
public class UIDraggablePanel : MonoBehaviour {
	public Vector3 scale = new Vector3(0f, 1f, 0f);
	public bool pressed { get; private set; }

	public void Press(bool isPressed) { pressed = isPressed; }
	public void Drag(Vector2 delta) { MoveRelative(new Vector3(delta.x * scale.x, delta.y * scale.y, 0f)); }

	public void MoveRelative(Vector3 relative) {
		transform.localPosition = transform.localPosition + relative;
		UIPanel panel = GetComponent(typeof(UIPanel)) as UIPanel;
		if (panel == null) return;
		Vector4 cr = panel.clipRange;
		panel.clipRange = new Vector4(cr.x - relative.x, cr.y - relative.y, cr.z, cr.w);
	}
}

// On a row of a draggable list: pressing and dragging the row drags the panel.
public class UIDragPanelContents : MonoBehaviour {
	public UIDraggablePanel draggablePanel;

	void OnPress(bool isPressed) { if (draggablePanel != null) draggablePanel.Press(isPressed); }
	void OnDrag(Vector2 delta) { if (draggablePanel != null) draggablePanel.Drag(delta); }
}

// A widget that shows a whole texture; nothing is drawn, the texture is kept for the game and the host to read.
public class UITexture : UIWidget {
	public Texture mainTexture { get; set; }
}
