// Stand-in for the Unity engine: cameras, GUI elements, assets and the animator. Nothing is drawn;
// a GUIText prints a line with its object's name, screen position and text when its text changes.
using System;
using System.Linq;

namespace UnityEngine
{
    public enum CameraClearFlags { Depth = 3 }

    public enum TextAnchor { MiddleLeft = 3, MiddleCenter = 4 }

    public enum ScaleMode { StretchToFill }

    public class Texture : Object { }

    public class Font : Object { }

    public class Sprite : Object { }

    public class Material : Object { }

    public class MeshFilter : Component { }

    public class ParticleSystemRenderer : Component { }

    public class SkinnedMeshRenderer : Component { }

    public class TextAsset : Object
    {
        public TextAsset(byte[] bytes)
        {
            this.bytes = bytes;
        }

        public byte[] bytes { get; }
        public string text => System.Text.Encoding.UTF8.GetString(bytes);
    }

    public class Camera : Behaviour
    {
        public int cullingMask { get; set; } = -1;
        public float depth { get; set; }
        public CameraClearFlags clearFlags { get; set; }

        public static Camera[] allCameras => EngineLoop.Running().OfType<Camera>().ToArray();

        // Viewport (0..1) to screen pixels.
        public Vector3 ViewportToScreenPoint(Vector3 position)
        {
            // This scales by the whole screen size; Unity maps through the camera's own pixel
            // rectangle.
            return new Vector3(position.x * Screen.width, position.y * Screen.height, position.z);
        }
    }

    public class GUILayer : Behaviour { }

    public class GUITexture : Behaviour
    {
        public Texture texture { get; set; }
        public RectOffset border { get; set; }
    }

    public class GUIText : Behaviour
    {
        string content = string.Empty;

        public Font font { get; set; }
        public int fontSize { get; set; }
        public TextAnchor anchor { get; set; }
        public Color color { get; set; }

        public string text
        {
            get => content;
            set
            {
                if (content == value)
                    return;
                content = value;
                Vector3 p = transform.position;
                Console.WriteLine("[GUIText] " + name + " (" + Math.Round(p.x * Screen.width) + ", "
                    + Math.Round(p.y * Screen.height) + "): " + value);
            }
        }
    }

    public static class GUI
    {
        public static void DrawTexture(Rect position, Texture image, ScaleMode scaleMode) { }
    }

    public static class GUIUtility
    {
        /// <summary>
        /// This does nothing in this stub; Unity changes the GUI matrix here.
        /// </summary>
        public static void RotateAroundPivot(float angle, Vector2 pivotPoint) { }
    }

    public class Animator : Behaviour
    {
        // Stand-in only: the state that the last CrossFade started, 0 before any.
        public int playingStateHash { get; private set; }

        public static int StringToHash(string name)
        {
            unchecked
            {
                int hash = (int)2166136261;
                foreach (char c in name)
                    hash = (hash ^ c) * 16777619;
                return hash;
            }
        }

        public void CrossFade(int stateHashName, float normalizedTransitionDuration, int layer, float normalizedTimeOffset)
        {
            // The duration, layer and time offset are ignored here; Unity blends into the state
            // over the given duration.
            playingStateHash = stateHashName;
        }
    }
}
