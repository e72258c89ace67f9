// The engine host's scenes: builds each scene's root objects in code when Application.LoadLevel asks for it.
using KGui;
using UnityEngine;

/// <summary>
/// Builds each named scene in code: an orthographic camera carrying the scene's manager script,
/// plus textured quads and buttons. Host.Start installs Build as the engine's scene builder, so
/// Application.LoadLevel calls it, and a name it does not know logs an error and builds nothing.
/// </summary>
public static class Scenes
{
    /// <summary>
    /// Buttons sit on this layer; a culling mask of -1 has bit 1 &lt;&lt; 8 set, so Host.CameraFor
    /// finds the menu camera when tapping them.
    /// </summary>
    public const int GuiLayer = 8;

    public static void Build(string name)
    {
        switch (name)
        {
            case "SplashScreen":
                {
                    var cam = NewCamera("Main Camera", -1);
                    var splash = cam.gameObject.AddComponent<SplashManager>();
                    // The logo is parented to the camera, so its local z of 5 puts it 5 units in
                    // front of the camera.
                    splash.logo = Quad("logo", cam.transform, new Vector3(0, 0, 5), new Vector3(4, 2, 1), "Materials/Splash/logo").GetComponent<MeshRenderer>();
                    break;
                }
            case "Loading":
                {
                    var cam = NewCamera("Loading Camera", -1);
                    var loading = cam.gameObject.AddComponent<LoadingManager>();
                    var image = Quad("tranLoading", cam.transform, new Vector3(0, 0, 9), Vector3.one, "Materials/Loading/story_loading_optional");
                    image.AddComponent<KUITexture>().type = KUITexture.Type.Background;
                    loading.tranLoading = image.transform;
                    break;
                }
            case "MainMenu":
                {
                    var cam = NewCamera("Main Camera", -1);
                    cam.gameObject.AddComponent<KUIButtonManager>();
                    var menu = cam.gameObject.AddComponent<MainMenuManager>();
                    // 12.8 by 7.2 fills the view exactly: orthographicSize 3.6 gives a height of
                    // 7.2, and the 1280 by 720 aspect gives a width of 12.8.
                    Quad("background", null, new Vector3(0, 0, 1), new Vector3(12.8f, 7.2f, 1), "Materials/MainMenu/background");
                    menu.btn_Sound = Button("btn_sound", new Vector3(5.4f, -2.6f, 0), new Vector3(1, 1, 1), "Materials/MainMenu/btn_sound_on", "Materials/MainMenu/btn_sound_off");
                    Button("btn_credit", new Vector3(-5.2f, -2.6f, 0), new Vector3(1.6f, 0.8f, 1), "Materials/MainMenu/btn_credit");
                    Button("btn_start", new Vector3(0, -1.8f, 0), new Vector3(3, 1.2f, 1), "Materials/MainMenu/btn_start");
                    break;
                }
            default:
                // Any name that begins with the in-game prefix builds a game scene. Its camera
                // mask of 0 renders no layer, so Host.CameraFor never picks it.
                if (name.StartsWith(SceneManager.Names.Ingame))
                {
                    var cam = NewCamera("Main Camera", 0);
                    cam.gameObject.AddComponent<NormalIngameManager>();
                    var floor = new GameObject("FloorTrigger");
                    floor.transform.position = new Vector3(0, -1.75f, 0);
                    var box = floor.AddComponent<BoxCollider>();
                    // Centred at y -1.75 with a height of 4.1, the trigger spans y -3.8 to 0.3;
                    // its width of 20 exceeds the 12.8-unit view.
                    box.size = new Vector3(20, 4.1f, 1);
                    box.isTrigger = true;
                }
                else
                {
                    Debug.LogError("No scene named " + name);
                }
                break;
        }
    }

    static Camera NewCamera(string name, int cullingMask)
    {
        var cam = new GameObject(name).AddComponent<Camera>();
        cam.transform.position = new Vector3(0, 0, -10);
        cam.orthographic = true;
        cam.orthographicSize = 3.6f;
        cam.cullingMask = cullingMask;
        cam.backgroundColor = Color.black;
        return cam;
    }

    /// <summary>
    /// Position and scale are set after parenting, so they are relative to the parent, and are
    /// world values when the parent is null. A material path that does not load leaves a null
    /// material.
    /// </summary>
    static GameObject Quad(string name, Transform parent, Vector3 position, Vector3 scale, string material)
    {
        var go = new GameObject(name);
        go.transform.parent = parent;
        go.transform.localPosition = position;
        go.transform.localScale = scale;
        go.AddComponent<MeshRenderer>().material = Resources.Load(material, typeof(Material)) as Material;
        return go;
    }

    /// <summary>
    /// At least one path is needed, since situations[0] is the starting material. Each path becomes
    /// one situation, with the path as up and path plus "_down" as down. The box collider is what
    /// Host.ScreenPointOf aims at.
    /// </summary>
    static KUIButton Button(string name, Vector3 position, Vector3 scale, params string[] situations)
    {
        var go = Quad(name, null, position, scale, situations[0]);
        go.layer = GuiLayer;
        go.AddComponent<BoxCollider>();
        var button = go.AddComponent<KUIButton>();
        button.situationMaterials = System.Array.ConvertAll(situations, path => new KUIButton.SituationMaterial
        {
            up = Resources.Load(path, typeof(Material)) as Material,
            down = Resources.Load(path + "_down", typeof(Material)) as Material
        });
        return button;
    }
}
