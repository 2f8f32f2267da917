// Stand-in for the Unity engine (UnityEngine): Material, Camera, Canvas and CanvasGroup. They
// keep their state; nothing is drawn.
namespace UnityEngine
{
    public class Material : Object
    {
        public Material(Material source)
        {
            name = source != null ? source.name : "";
        }
    }

    public sealed class Camera : Behaviour
    {
        public RenderTexture targetTexture { get; set; }

        public float orthographicSize { get; set; } = 5f;

        public Color backgroundColor { get; set; } = new Color(0.19f, 0.3f, 0.47f, 0f);

        /// <summary>The enabled camera tagged "MainCamera" on an active object, else any such camera, else null.</summary>
        public static Camera main
        {
            get
            {
                Camera any = null;
                foreach (Camera camera in SceneRegistry.FindAll<Camera>(false))
                {
                    if (!camera.enabled)
                    {
                        continue;
                    }
                    if (camera.gameObject.tag == "MainCamera")
                    {
                        return camera;
                    }
                    if (any == null)
                    {
                        any = camera;
                    }
                }
                return any;
            }
        }

        /// <summary>There is no renderer here: the target texture is left as it is.</summary>
        public void Render()
        {
        }
    }

    public sealed class Canvas : Behaviour
    {
        public RenderMode renderMode { get; set; }

        public Camera worldCamera { get; set; }

        public bool overrideSorting { get; set; }

        /// <summary>Canvases aren't built here, so there is nothing to bring up to date.</summary>
        public static void ForceUpdateCanvases()
        {
        }

        /// <summary>A root canvas covers the screen, with its lower-left corner at (0, 0) as screen points are.</summary>
        internal override void OnAddedToGameObject()
        {
            FitToScreen();
        }

        /// <summary>Screen.SetResolution resizes the root canvases, as the player window does.</summary>
        internal static void FitRootCanvasesToScreen()
        {
            foreach (Canvas canvas in SceneRegistry.FindAll<Canvas>(true))
            {
                canvas.FitToScreen();
            }
        }

        private void FitToScreen()
        {
            RectTransform rt = transform as RectTransform;
            if (rt != null && rt.parent == null && renderMode != RenderMode.WorldSpace)
            {
                rt.pivot = new Vector2(0.5f, 0.5f);
                rt.anchorMin = new Vector2(0.5f, 0.5f);
                rt.anchorMax = new Vector2(0.5f, 0.5f);
                rt.sizeDelta = new Vector2(Screen.width, Screen.height);
                rt.anchoredPosition = new Vector2(Screen.width / 2f, Screen.height / 2f);
            }
        }
    }

    public sealed class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1f;

        public bool interactable { get; set; } = true;

        public bool blocksRaycasts { get; set; } = true;
    }
}
