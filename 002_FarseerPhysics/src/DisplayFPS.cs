/*
 * Draws the frame rate as an on-screen label at a chosen corner or edge and keeps a ring of recent
 * readings that fade with age, plus minimum and maximum values. OnGUI rebuilds the label rect when
 * position changes, samples a reading through _UpdateFPS once per updateInterval, stores it in the
 * ring and draws all entries. The cheat GUI toggles visibility, resets min and max, and edits
 * entry count, interval and smoothing. Awake disables the component, so nothing draws until
 * ToggleVisibility enables it.
 */
using TordeRel.CheatGui;
using System.Collections.Generic;
using UnityEngine;

public class DisplayFPS : SingletonMonoBehaviour<DisplayFPS> {
    public enum Position {
        Disabled,
        LeftTop,
        RightTop,
        CenterTop,
        LeftBottom,
        RightBottom,
        CenterBottom
    }

    public Position position = Position.LeftTop;
    public Color color = new Color(1.0f, 1.0f, 1.0f);
    public bool smoothed = true;

    public float updateInterval = 0.2f;

    [CheatGuiDisplayable()]
    public float maxFPS = -1;

    [CheatGuiDisplayable()]
    public float minFPS = -1;

    /// <summary>
    /// Size of the reading ring; curIdx is the slot the next reading goes into and wraps to 0 after
    /// entries-1.
    /// </summary>
    public int entries = 1;

    private int curIdx = 0;
    private float dt;
    private List<string> values = new List<string>();
    private GUIStyle _textStyle = new GUIStyle();

    protected float _lastUpdateTime = 0;

    private Rect rec;

    private float h;
    private float w;
    private float o = 2.0f;

    /// <summary>
    /// Starts at Disabled, the enum's default, so the first OnGUI with any other position builds
    /// rec.
    /// </summary>
    private Position oldPos;

    [CheatGuiInvokable()]
    public void ResetMinMax() {
        maxFPS = -1;
        minFPS = -1;
    }

    [CheatGuiDisplayable()]
    public bool isVisible {
        get;
        private set;
    }

    public float lastFPS { get; private set; } // current fps
    protected override void Awake() {
        base.Awake();
        // Font size is 2% of screen height, e.g. 1080 pixels gives 21; it is set only here.
        _textStyle.fontSize = (int)(Screen.height * 0.02f);
        this.enabled = false;
    }

    void OnGUI() {
        h = Screen.height * 0.02f;
        w = Screen.width;

        // Rect and alignment are rebuilt only when position changes, so h and w only reach rec
        // here.
        if (oldPos != position) {
            switch (position) {
                case Position.LeftTop:
                    _textStyle.alignment = TextAnchor.UpperLeft;
                    rec = new Rect(o, o, w, h);
                    break;

                case Position.LeftBottom:
                    _textStyle.alignment = TextAnchor.LowerLeft;
                    rec = new Rect(o, Screen.height - o - h, w, h);
                    break;

                case Position.CenterBottom:
                    _textStyle.alignment = TextAnchor.MiddleCenter;
                    rec = new Rect(Screen.width / 2 - w / 2.0f, Screen.height - o - h, w, h);
                    break;

                case Position.RightTop:
                    _textStyle.alignment = TextAnchor.UpperRight;
                    rec = new Rect(Screen.width - o - w, o, w, h);
                    break;

                case Position.CenterTop:
                    _textStyle.alignment = TextAnchor.UpperCenter;
                    rec = new Rect(Screen.width / 2 - w / 2.0f, o, w, h);
                    break;

                case Position.RightBottom:
                    _textStyle.alignment = TextAnchor.LowerRight;
                    rec = new Rect(Screen.width - o - w, Screen.height - o - h, w, h);
                    break;

                // Switching to Disabled returns before oldPos is updated, so each later OnGUI
                // exits here without sampling or drawing.
                default:
                    return;
            }
            oldPos = position;
        }

        // An interval of zero or less samples on every OnGUI call; between samples the stored
        // labels are redrawn unchanged.
        if (updateInterval <= 0 || Time.time - _lastUpdateTime > updateInterval) {
            _UpdateFPS();
            _lastUpdateTime = Time.time;
            string fpsStr = GetFPSString(lastFPS);

            // The list grows by one while the ring fills, then the slot at curIdx is overwritten.
            if (this.curIdx + 1 > this.values.Count) {
                this.values.Add(fpsStr);
            }
            else {
                this.values[this.curIdx] = fpsStr;
            }

            DrawEntries(rec);
            // Advanced after drawing, e.g. with entries 3 a curIdx of 2 wraps to 0.
            this.curIdx = (this.curIdx + 1) % this.entries;
        }
        else {
            DrawEntries(rec);
        }
    }

    private string GetFPSString(float fps) {
        // Truncates to thousandths before formatting with two decimals, e.g. 59.9876 becomes
        // 59.987 and prints as "59.99 FPS".
        return (((int)(fps * 1000.0f)) / (1000.0f)).ToString("0.00") + " FPS";
    }

    public void DrawEntries(Rect rect) {
        int prints = Mathf.Min(this.entries, this.values.Count);
        float alpha = 1.0f;
        // Walks i downward with idx rotated by curIdx, e.g. prints 3 and curIdx 2 read slots 1, 0,
        // 2, the first at full alpha.
        for (int i = prints - 1; i >= 0; i--) {
            var idx = (i + this.curIdx) % prints;

            color.a = alpha;
            _textStyle.normal.textColor = color;
            GUI.Label(rect, this.values[idx], _textStyle);

            switch (position) {
                case Position.LeftBottom:
                case Position.RightBottom:
                case Position.CenterBottom:
                    // Each further line steps by the label height, upward for bottom anchors and
                    // downward for top anchors.
                    rect.y -= Screen.height * 0.02f;
                    break;

                case Position.LeftTop:
                case Position.RightTop:
                case Position.CenterTop:
                    rect.y += Screen.height * 0.02f;
                    break;
            }
            // Opacity falls by 0.8/prints per line, e.g. 3 lines get 1, about 0.73 and about 0.47.
            alpha -= (1.0f / (float)prints) * 0.8f;
        }
    }

    void _UpdateFPS() {
        if (this.smoothed) {
            this.dt = Time.smoothDeltaTime;
        }
        else {
            this.dt = Time.deltaTime;
        }

        // A zero delta, as when time is paused, keeps the previous lastFPS instead of dividing by
        // zero.
        if (this.dt > 0.0f) {
            lastFPS = (1.0f / (this.dt));
        }

        // Min and max change only while the cheat GUI is disabled; -1 marks unset, so the first
        // reading sets both.
        if (SingletonMonoBehaviour<TordeRel.CheatGui.CheatGui>.Instance.enabled == false) {
            if (lastFPS > maxFPS || maxFPS == -1) {
                maxFPS = lastFPS;
            }
            if (lastFPS < minFPS || minFPS == -1) {
                minFPS = lastFPS;
            }
        }
    }

    [CheatGuiInvokable()]
    private void ToggleVisibility() {
        isVisible = !isVisible;
        this.enabled = isVisible;
    }

    [CheatGuiCustomContent()]
    TordeRel.CheatGui.Cursor DrawValueButtons(TordeRel.CheatGui.Cursor cursor, bool isRenderPass) {
        Rect rect = cursor.Allocate(TordeRel.CheatGui.CheatGui.buttonHeight);
        if (isRenderPass) {
            int val = 1;

            rect.width /= 2.0f;

            GUI.Label(rect, "Number of entries to show: ");
            rect.x += rect.width;

            string text = GUI.TextField(rect, this.entries.ToString());
            // Non-numeric or non-positive text resets entries to 1, which keeps the modulo in
            // OnGUI from dividing by zero.
            if (int.TryParse(text, out val) && val > 0) {
                this.entries = val;
            }
            else {
                this.entries = 1;
            }


            rect = cursor.Allocate(TordeRel.CheatGui.CheatGui.buttonHeight);
            float val2 = 0.2f;

            rect.width /= 2.0f;

            GUI.Label(rect, "Update interval: ");
            rect.x += rect.width;

            text = GUI.TextField(rect, this.updateInterval.ToString());
            // Any parseable number is kept, including zero or negatives, which make OnGUI sample
            // every call; unparseable text resets to 0.2.
            if (float.TryParse(text, out val2)) {
                this.updateInterval = val2;
            }
            else {
                this.updateInterval = 0.2f;
            }

            rect = cursor.Allocate(TordeRel.CheatGui.CheatGui.buttonHeight);
            this.smoothed = GUI.Toggle(rect, this.smoothed, "Smoothed deltatime");
        }
        return cursor;
    }
}
