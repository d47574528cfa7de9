/*
 * Plain stand-in for the Unity engine: immediate-mode GUI (buttons that fire from mouse events,
 * groups, styles and skins) and textures. Nothing is rendered: each call of the Repaint pass is
 * recorded in EngineHost.DrawList as one line of text.
 */
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum EventType { MouseDown, MouseUp, MouseDrag, Repaint, Used }

    public class Event
    {
        public static Event current { get; internal set; }
        Vector2 screenMouse;

        internal Event(EventType type, Vector2 mouse)
        {
            this.type = type;
            screenMouse = mouse;
        }

        public EventType type { get; private set; }

        /// <summary>Origin top-left, relative to the open groups.</summary>
        public Vector2 mousePosition { get { return screenMouse - GUI.offset; } }

        public void Use() { type = EventType.Used; }
    }

    public class GUIStyleState
    {
        public Texture2D background;
    }

    public class GUIStyle
    {
        public string name;
        public GUIStyleState normal = new GUIStyleState(), hover = new GUIStyleState(), active = new GUIStyleState();
        public GUIStyle(string name) { this.name = name; }
    }

    public class GUISkin : Object
    {
        public GUIStyle button = new GUIStyle("Button");
        public GUIStyle[] customStyles = new GUIStyle[0];

        public GUIStyle GetStyle(string styleName)
        {
            if (styleName == "Button") return button;
            GUIStyle style = customStyles.FirstOrDefault(s => s.name == styleName);
            if (style != null) return style;
            Debug.Log("Unable to find style '" + styleName + "' in skin '" + name + "'");
            return new GUIStyle(styleName);
        }
    }

    public static class GUI
    {
        static readonly GUISkin defaultSkin = new GUISkin { name = "Default" };
        static GUISkin currentSkin;
        static readonly Stack<Vector2> groups = new Stack<Vector2>();
        internal static Vector2 offset;
        internal static string pressed;

        /// <summary>A null skin is the default one.</summary>
        public static GUISkin skin { get { return currentSkin ?? defaultSkin; } set { currentSkin = value; } }
        public static Color color;
        public static Matrix4x4 matrix;
        public static int depth;

        /// <summary>Each script's OnGUI starts with a fresh skin, colour, matrix, depth and no group.</summary>
        internal static void BeginScript()
        {
            currentSkin = null;
            color = Color.white;
            matrix = Matrix4x4.identity;
            depth = 0;
            groups.Clear();
            offset = Vector2.zero;
        }

        static Rect OnScreen(Rect r) { return new Rect(r.x + offset.x, r.y + offset.y, r.width, r.height); }

        static void Record(string call, string name, Rect r, string detail)
        {
            if (Event.current.type != EventType.Repaint) return;
            string line = call + " " + (string.IsNullOrEmpty(name) ? "-" : name) + " " + OnScreen(r);
            if (!string.IsNullOrEmpty(detail)) line += " " + detail;
            float angle = Mathf.Atan2(matrix.m10, matrix.m00) * Mathf.Rad2Deg;
            if (Mathf.Abs(angle) > 0.01f) line += string.Format(" rotated {0:0.#}", angle);
            if (color != Color.white) line += " color " + color;
            EngineHost.DrawList.Add(line);
        }

        static string Name(Texture2D t) { return t == null ? null : t.name; }

        public static void DrawTexture(Rect position, Texture2D image) { Record("DrawTexture", Name(image), position, null); }

        public static void DrawTextureWithTexCoords(Rect position, Texture2D image, Rect texCoords)
        {
            Record("DrawTexture", Name(image), position, "uv " + texCoords);
        }

        public static void Label(Rect position, string text, GUIStyle style) { Record("Label", style.name, position, "\"" + text + "\""); }

        public static void Box(Rect position, string text, GUIStyle style) { Record("Box", style.name, position, "\"" + text + "\""); }

        public static bool Button(Rect position, string text) { return Button(position, text, skin.button); }

        /// <summary>True on MouseUp inside when the MouseDown was inside too; both events are used.</summary>
        public static bool Button(Rect position, string text, GUIStyle style)
        {
            string background = Name(style.normal.background);
            Record("Button", style.name + (background == null ? "" : ":" + background), position, string.IsNullOrEmpty(text) ? null : "\"" + text + "\"");
            Event e = Event.current;
            // The pressed button is identified by its on-screen rectangle, so two buttons drawn at
            // the same place share one press; Unity tracks the pressed control by its control ID
            // instead.
            string id = OnScreen(position).ToString();
            if (e.type == EventType.MouseDown && position.Contains(e.mousePosition))
            {
                pressed = id;
                e.Use();
            }
            else if (e.type == EventType.MouseUp && position.Contains(e.mousePosition) && pressed == id)
            {
                pressed = null;
                e.Use();
                return true;
            }
            return false;
        }

        public static void BeginGroup(Rect position)
        {
            groups.Push(offset);
            offset = offset + new Vector2(position.x, position.y);
        }

        public static void EndGroup() { offset = groups.Pop(); }
    }

    public static class GUIUtility
    {
        public static void RotateAroundPivot(float angle, Vector2 pivotPoint)
        {
            GUI.matrix = Matrix4x4.TRS(pivotPoint, Quaternion.Euler(0, 0, angle), Vector3.one)
                * Matrix4x4.TRS(-pivotPoint, Quaternion.identity, Vector3.one) * GUI.matrix;
        }
    }

    public enum TextureFormat { RGBA32 }

    public enum TextureWrapMode { Repeat, Clamp }

    public class Texture2D : Object
    {
        static int nextId;
        readonly int id = ++nextId;
        Color[] pixels;
        bool readable = true;

        public int width { get; private set; }
        public int height { get; private set; }
        public TextureFormat format { get; private set; }
        public TextureWrapMode wrapMode { get; set; }

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }

        public Texture2D(int width, int height, TextureFormat format, bool mipmap)
        {
            this.width = width;
            this.height = height;
            this.format = format;
        }

        /// <summary>
        /// Returns a number counted up from 1 for each texture created, not a graphics-API handle
        /// as in Unity.
        /// </summary>
        public int GetNativeTextureID() { return id; }

        /// <summary>Pixels are made on first use; a texture that is not readable throws.</summary>
        Color[] Pixels
        {
            get
            {
                if (!readable) throw new UnityException("Texture '" + name + "' is not readable, the texture memory can not be accessed from scripts.");
                return pixels ?? (pixels = new Color[width * height]);
            }
        }

        int Index(int x, int y)
        {
            // Out-of-range coordinates always clamp to the nearest edge pixel, whatever wrapMode
            // is set to; Unity clamps or repeats according to the texture's wrap mode.
            return Mathf.RoundToInt(Mathf.Clamp(y, 0, height - 1)) * width + Mathf.RoundToInt(Mathf.Clamp(x, 0, width - 1));
        }

        public Color GetPixel(int x, int y) { return Pixels[Index(x, y)]; }
        public void SetPixel(int x, int y, Color color) { Pixels[Index(x, y)] = color; }
        public Color[] GetPixels() { return (Color[])Pixels.Clone(); }

        public Color[] GetPixels(int x, int y, int blockWidth, int blockHeight)
        {
            Color[] block = new Color[blockWidth * blockHeight];
            for (int j = 0; j < blockHeight; j++)
                for (int i = 0; i < blockWidth; i++) block[j * blockWidth + i] = GetPixel(x + i, y + j);
            return block;
        }

        public void SetPixels(Color[] colors) { colors.CopyTo(Pixels, 0); }
        /// <summary>
        /// Does nothing in this stub, while Unity uploads the changed pixels to the graphics card
        /// here.
        /// </summary>
        public void Apply() { }

        /// <summary>With makeNoLongerReadable the pixels can no longer be read from scripts.</summary>
        public void Apply(bool updateMipmaps, bool makeNoLongerReadable) { if (makeNoLongerReadable) readable = false; }
    }
}
