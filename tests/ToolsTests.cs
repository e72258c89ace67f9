/*
 * Checks scene tools one at a time, each added to a hand-built GameObject on a freshly reset
 * engine with a 1280x720 screen. Time is advanced by stepping frames through EngineHost. The tools
 * covered are the data generators, the FPS text colour, GUI layout with touch handling, and the
 * Star's timed removal.
 */
using KGui;
using UnityEngine;
using Xunit;

/// <summary>Job 17: the tools the scenes carry, each on a GameObject as a scene holds it.</summary>
public class ToolsTests
{
    [Fact]
    public void GeneratorsLoadTheirTableWhenReadIsSet()
    {
        var go = Scene("Generators");
        var skill = go.AddComponent<SkillDataGenerator>();
        var wave = go.AddComponent<WaveDataGenerator>();
        var ufo = go.AddComponent<UfoDataGenerator>();
        var basic = go.AddComponent<BasicAttackDataGenerator>();
        EngineHost.Frame(0.1f);
        // A frame with read still unset must leave the table unloaded.
        Assert.Null(skill.data);
        skill.read = wave.read = ufo.read = basic.read = true;
        EngineHost.Frame(0.1f);

        Assert.Equal(3, skill.data.skills.Length);
        Assert.Equal(WaveData.GetMaxWave(), wave.waves.Length);
        Assert.Equal(13, ufo.data.Length);
        Assert.Equal(BasicAttackData.Get(), basic.data);
        // Loading clears each read flag, so a table loads once per request.
        Assert.False(skill.read || wave.read || ufo.read || basic.read);
    }

    [Fact]
    public void FpsTextTurnsGreenAtSixtyFramesAndRedAtFive()
    {
        var go = Scene("FPS");
        var text = go.AddComponent<TextMesh>();
        // The text needs this material so its colour can be read back.
        go.renderer.sharedMaterial = (Material)Resources.Load("Fonts/font", typeof(Material));
        go.AddComponent<HUDFPSText>().text = text;
        Run(1, 1 / 60f);
        Assert.Equal(Color.green, go.renderer.sharedMaterial.color);
        Run(1, 1 / 5f);
        Assert.Equal(Color.red, go.renderer.sharedMaterial.color);
    }

    [Fact]
    public void ScalePrefabSceneLaysOutTheGuiAndRegistersItsButtons()
    {
        var cam = Scene("Camera").AddComponent<Camera>();
        cam.transform.position = new Vector3(0, 0, -10);
        cam.orthographicSize = 3.6f;
        cam.gameObject.AddComponent<KUIButtonManager>();
        cam.gameObject.AddComponent<ScalePrefabScene>();
        var go = new GameObject("button");
        go.AddComponent<MeshRenderer>().material = (Material)Resources.Load("Materials/up", typeof(Material));
        go.AddComponent<BoxCollider>();
        var button = go.AddComponent<KUIButton>();
        button.situationMaterials = new[] { new KUIButton.SituationMaterial { up = go.renderer.sharedMaterial, down = (Material)Resources.Load("Materials/down", typeof(Material)) } };
        button.verticalAlign = KGuiBase.AlignVertical.Top;
        button.horizontalAlign = KGuiBase.AlignHorizontal.Left;
        EngineHost.Frame(0.1f);
        // The camera spans ±6.4 by ±3.6 world units (3.6 × 1280/720 = 6.4), so the button sits 0.5
        // inside the top-left corner.
        Assert.Equal(new Vector3(-5.9f, 3.1f, 0), go.transform.position);

        // At 0.01 units per pixel, (50, 670) maps to -6.4+0.5 = -5.9 and -3.6+6.7 = 3.1, the
        // button's centre.
        EngineHost.SetTouches(new Touch(0, new Vector2(50, 670), Vector2.zero, TouchPhase.Began));
        EngineHost.Frame(0.1f);
        Assert.Equal(KUIButton.Status.Pressed, button.currentStatus);
        Assert.Equal("Materials/down", go.renderer.sharedMaterial.name);
    }

    [Fact]
    public void StarGoesFiveSecondsAfterItsFirstCollision()
    {
        var star = Scene("Star");
        star.AddComponent<BoxCollider>();
        star.AddComponent<Star>();
        var other = new GameObject("Other");
        other.transform.position = new Vector3(3, 0, 0);
        other.AddComponent<BoxCollider>();
        Run(1, 0.1f);
        other.transform.position = new Vector3(0.5f, 0, 0);
        Run(4.8f, 0.1f);
        // Unity's bool conversion turns false once the object is destroyed. The star survives 4.8
        // seconds after the overlap and is gone by 5.2.
        Assert.True(star);
        Run(0.4f, 0.1f);
        Assert.False(star);
    }

    static GameObject Scene(string name)
    {
        EngineHost.Reset(TestData.NewDir());
        EngineHost.SetScreen(1280, 720);
        return new GameObject(name);
    }

    static void Run(float seconds, float frame)
    {
        // Stopping half a frame early absorbs float drift, so 1 second at 0.1 runs exactly 10
        // frames.
        for (float t = 0; t < seconds - frame / 2; t += frame)
            EngineHost.Frame(frame);
    }
}
