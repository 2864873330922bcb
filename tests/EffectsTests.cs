/*
 * Scenario tests for the game's visual effects: water that follows the player ship, firing and
 * enemy cones, lightmaps restored on prefab instances, lightning, rain and clouds, ship flags and
 * bow spray, billboards and cull distances, spline scrolling by touch, and effects played by id.
 * Most objects are created inactive so their fields can be set before the components start, then
 * the engine is stepped with EngineHost.Frame, Frames or RunFor, and transforms, materials and
 * components are asserted. The beforeFrame hook feeds player input each frame, and Dispose removes
 * it. BuildShipArt registers the Erie hull and its guns in the Database, and SpawnPlayer depends
 * on it.
 */
using System;
using System.Reflection;
using FluffyUnderware.Curvy;
using MissionMap;
using UnityEngine;
using UnityEngine.EventSystems;
using WelbeVel.Curvy;
using WelbeVel.Effects.Impl;
using WelbeVel.LightMap;
using WelbeVel.Water;
using Xunit;
using static Scene;

public class EffectsTests : GameTest
{
    /// <summary>
    /// Input hook currently subscribed to EngineHost.BeforeFrame; it is held in a field so Dispose
    /// can take it off even when a test fails before doing so itself.
    /// </summary>
    private Action beforeFrame;

    public override void Dispose()
    {
        // Removed ahead of base.Dispose so the hook cannot fire in any later frame.
        if (beforeFrame != null)
        {
            EngineHost.BeforeFrame -= beforeFrame;
            beforeFrame = null;
        }
        base.Dispose();
    }

    // ---- scene-building helpers -------------------------------------------------------------

    private static GameObject Inactive(string name, Transform parent = null)
    {
        // Starts inactive so the components added next can be configured before they start.
        GameObject go = new GameObject(name);
        go.SetActive(false);
        // With a parent, SetParent(parent, false) keeps the local position, rotation and scale as
        // they are set, and the object is then switched on; whether it runs still depends on the
        // parent being active.
        if (parent != null)
        {
            go.transform.SetParent(parent, false);
            go.SetActive(true);
        }
        return go;
    }

    private static Camera MainCamera(Vector3 position, Quaternion rotation)
    {
        GameObject go = new GameObject("Main Camera");
        // The MainCamera tag is what makes Camera.main return this camera.
        go.tag = "MainCamera";
        go.transform.position = position;
        go.transform.rotation = rotation;
        return go.AddComponent<Camera>();
    }

    private static void Close(Vector3 expected, Vector3 actual, float tolerance = 0.001f)
    {
        // Compares by distance, not per component: with tolerance 0.001, vectors off by 0.0006 on
        // two axes (distance about 0.00085) pass, and a distance of exactly the tolerance fails.
        Assert.True((expected - actual).magnitude < tolerance, "expected " + expected + " but was " + actual);
    }

    // ---- J12.1 ----

    [Fact]
    public void J12_1_KeepTheWaterAroundThePlayerShip()
    {
        GameObject sun = new GameObject("Directional Light");
        sun.transform.rotation = Quaternion.Euler(50f, -30f, 0f);
        Material waterMaterial = new Material(Shader.Find("Custom/Water"));

        GameObject waterGo = Inactive("Water");
        waterGo.transform.position = new Vector3(0f, -0.5f, 0f);
        PlayerWater water = waterGo.AddComponent<PlayerWater>();
        // Scale is the grid step the water snaps to, as the positions asserted below show.
        water.Scale = 10f;
        WaterLichtSource licht = waterGo.AddComponent<WaterLichtSource>();
        // The light direction handed to the shader is the sun's forward axis, which the last line
        // of the test compares.
        licht.LichtSource = sun.transform;
        licht.WaterMaterial = waterMaterial;
        // Activated only after both components are wired, so they start with the light source and
        // material already set.
        waterGo.SetActive(true);
        EngineHost.Frame();

        // The player's ship spawns: the water jumps to the nearest grid step under it at once, keeping its height.
        Player player = SpawnPlayer(new Vector3(14f, 0f, 27f));
        // Snaps to the nearest multiple of 10 on x and z: 14 goes to 10 and 27 goes to 30, while y
        // keeps the water's own -0.5.
        Assert.Equal(new Vector3(10f, -0.5f, 30f), waterGo.transform.position);

        // The ship sails on: each frame the water follows in steps of Scale.
        player.transform.position = new Vector3(16f, 0f, 24f);
        EngineHost.Frame();
        // Ship at (16, 24): 1.6 and 2.4 steps both round to 2, giving (20, 20).
        Assert.Equal(new Vector3(20f, -0.5f, 20f), waterGo.transform.position);
        player.transform.position = new Vector3(18f, 0f, 21f);
        EngineHost.Frame();
        // Ship at (18, 21) still rounds to (20, 20): the water moves only when the nearest grid
        // point changes, not by the ship's own travel.
        Assert.Equal(new Vector3(20f, -0.5f, 20f), waterGo.transform.position);

        // The water shader lights the waves from the light source's direction.
        Close(sun.transform.rotation * Vector3.forward, (Vector3)waterMaterial.GetVector("_WorldLightDir"));
    }

    [Fact]
    public void WaterWithoutTargetOrLightStaysAsItIs()
    {
        Material waterMaterial = new Material(Shader.Find("Custom/Water"));
        GameObject waterGo = Inactive("Water");
        waterGo.transform.position = new Vector3(3f, 0f, 4f);
        // A plain Water with no target gets a Scale of 10 while it sits at (3, 0, 4), off the
        // grid.
        waterGo.AddComponent<Water>().Scale = 10f;
        // The light source was not dragged in: the material is left alone.
        waterGo.AddComponent<WaterLichtSource>().WaterMaterial = waterMaterial;
        waterGo.SetActive(true);
        // Two frames, so any per-frame update has had its chance to run.
        EngineHost.Frames(2);

        // On a 10-unit grid (3, 4) would have snapped to (0, 0); an unchanged position means no
        // snapping happens without a target.
        Assert.Equal(new Vector3(3f, 0f, 4f), waterGo.transform.position);
        // HasProperty being false shows the direction was never written at all, not that it was
        // written as zero.
        Assert.False(waterMaterial.HasProperty("_WorldLightDir"));
    }

    // ---- J12.2 ----

    private static TriggerEvents Cone(string name, Transform parent, Material shared)
    {
        // Each cone is its own child object carrying the shared material, a trigger collider and a
        // TriggerEvents relay.
        GameObject go = Child(name, parent);
        go.AddComponent<MeshRenderer>().sharedMaterial = shared;
        go.AddComponent<BoxCollider>().isTrigger = true;
        TriggerEvents t = go.AddComponent<TriggerEvents>();
        // Unity's serializer creates the events of a scene object.
        t.OnTriggerEnterEvent = new UnityEngine.Events.UnityEvent();
        t.OnTriggerExitEvent = new UnityEngine.Events.UnityEvent();
        t.OnObjectEnteredTriggerEvent = new TriggerEvents.TriggeredObjectEvent();
        t.OnObjectExitedTriggerEvent = new TriggerEvents.TriggeredObjectEvent();
        return t;
    }

    [Fact]
    public void J12_2_ShowFiringCones()
    {
        Material shared = new Material(Shader.Find("Custom/Cone"));
        // Gray marks the asset's own colour; it is checked again later to prove the effect wrote
        // only to its copy.
        shared.SetColor("_Color", Color.gray);

        // The ship stays inactive until every reference below is in place, so FiringConeFx starts
        // fully configured.
        GameObject ship = Inactive("PlayerShip");
        GameObject cones = Child("FiringCones", ship.transform);
        FiringConeFx fx = cones.AddComponent<FiringConeFx>();
        fx.ConeMaterial = shared;
        fx.Color1 = new Color(1f, 0f, 0f, 0.8f);
        fx.Color2 = new Color(1f, 1f, 0f, 0.8f);
        fx.PulseSpeed = 2f;
        fx.Min = 0.5f;
        fx.Max = 2f;
        fx.FrontTrigger = Cone("Front", cones.transform, shared);
        fx.BackTrigger = Cone("Back", cones.transform, shared);
        fx.LeftTrigger = Cone("Left", cones.transform, shared);
        fx.RightTrigger = Cone("Right", cones.transform, shared);
        // Each cone and its trigger are the same object here, so a hidden cone's trigger collider
        // is inactive too.
        fx.FrontCone = fx.FrontTrigger.transform;
        fx.BackCone = fx.BackTrigger.transform;
        fx.LeftCone = fx.LeftTrigger.transform;
        fx.RightCone = fx.RightTrigger.transform;
        fx.OnObjectEnteredTriggerEvent = new TriggerEvents.TriggeredObjectEvent();
        fx.OnObjectExitedTriggerEvent = new TriggerEvents.TriggeredObjectEvent();
        ship.SetActive(true);

        // The cones start hidden and share one copy of the material, so the asset is never touched.
        Assert.False(fx.FrontCone.gameObject.activeSelf);
        Assert.False(fx.RightCone.gameObject.activeSelf);
        Material own = fx.FrontCone.GetComponent<Renderer>().sharedMaterial;
        // The copy differs from the asset but is the same object on the front and left cones: one
        // copy is made and shared by the cones.
        Assert.NotSame(shared, own);
        Assert.Same(own, fx.LeftCone.GetComponent<Renderer>().sharedMaterial);

        // Without a pulse the cone shows Color1 and scrolls its pulse offset from Min.
        EngineHost.RunFor(0.5f);
        Assert.Equal(fx.Color1, own.GetColor("_Color"));
        Assert.Equal(Color.gray, shared.GetColor("_Color"));
        // Mathf.Repeat wraps time into 0..Max, so with Min 0.5 and Max 2 the offset climbs from
        // 0.5 to 2.5 and drops back every 2 seconds; it is compared to four decimals.
        Assert.Equal(fx.Min + Mathf.Repeat(Time.time, fx.Max), own.GetFloat("_PulseOffset"), 4);

        // The pulse fades in over a second and blends toward Color2 (SetPulse is public; nothing in src calls it).
        fx.SetPulse(true);
        // 1.2 s is past the one-second fade-in, so the fade is complete.
        EngineHost.RunFor(1.2f);
        Color pulsed = own.GetColor("_Color");
        // Color1 has green 0 and Color2 has green 1, so green above 0.4 shows the colour has moved
        // well toward Color2; both alphas are 0.8, so alpha must stay 0.8.
        Assert.True(pulsed.g > 0.4f, "pulse colour " + pulsed);
        Assert.Equal(fx.Color1.a, pulsed.a, 3);
        fx.SetPulse(false);
        EngineHost.RunFor(1.2f);
        // After another 1.2 s with the pulse off, the colour is exactly Color1 again.
        Assert.Equal(fx.Color1, own.GetColor("_Color"));
    }

    [Fact]
    public void SideConesWidenPerEnemyShipTypeAndTheConeMatrixFollowsItsPoint()
    {
        GameObject enemyGo = Inactive("EnemyShip");
        enemyGo.AddComponent<Rigidbody>();
        enemyGo.AddComponent<EnemyHealth>().StartHealth = 100f;
        enemyGo.AddComponent<Enemy>().ShipType = ShipType.Arizona;
        GameObject cones = Child("Cones", enemyGo.transform);
        ConeSize size = cones.AddComponent<ConeSize>();
        // One entry per ship type up to Arizona, with entry i being i × 0.5, so the Arizona entry
        // is half that type's enum value.
        for (int i = 0; i <= (int)ShipType.Arizona; i++)
        {
            size.SideConeSize.Add(i * 0.5f);
        }
        Transform left = Child("Left", cones.transform).transform;
        Transform right = Child("Right", cones.transform).transform;
        Transform front = Child("Front", cones.transform).transform;
        // Only the left cone gets a starting position, so the test can show below that x is kept
        // while z is replaced.
        left.localPosition = new Vector3(-3f, 0f, 0f);

        // The cone shader's point sits on the ship; the drawer follows the ship as water does.
        Material coneShader = new Material(Shader.Find("Custom/ConeShade"));
        Transform point = Child("ConePoint", enemyGo.transform).transform;
        // The cone point sits 2 ahead of the ship's origin, so with the ship unrotated at (40, 0,
        // 12) the point is at world (40, 0, 14).
        point.localPosition = new Vector3(0f, 0f, 2f);
        GameObject drawerGo = Inactive("ConeDrawer");
        ConeDrawer drawer = drawerGo.AddComponent<ConeDrawer>();
        // Scale 1 makes the drawer's grid one unit wide, so a whole-number ship position is
        // reproduced exactly.
        drawer.Scale = 1f;
        drawer.Target = enemyGo.transform;
        drawer.Point = point;
        drawer.Material = coneShader;
        drawerGo.SetActive(true);

        enemyGo.transform.position = new Vector3(40f, 0f, 12f);
        enemyGo.SetActive(true);
        // Two frames let the cone sizing and the drawer's follow both run.
        EngineHost.Frames(2);

        // Arizona is a kai ship: its side cones are widened by its entry and pulled back to z = -7.
        float widen = size.SideConeSize[(int)ShipType.Arizona];
        // Side cones widen on x only, to 1 + widen, with y and z left at 1; the front cone keeps
        // its unit scale.
        Assert.Equal(new Vector3(1f + widen, 1f, 1f), left.localScale);
        Assert.Equal(new Vector3(1f + widen, 1f, 1f), right.localScale);
        Assert.Equal(Vector3.one, front.localScale);
        // x keeps its -3, and z is pulled back to -7.
        Assert.Equal(new Vector3(-3f, 0f, -7f), left.localPosition);

        // With Scale 1, 40 and 12 are already on the grid, so the drawer sits exactly on the ship.
        Assert.Equal(new Vector3(40f, 0f, 12f), drawerGo.transform.position);
        Matrix4x4 m = coneShader.GetMatrix("_Transform");
        // _Transform takes world points into a frame whose origin is the cone point: the point
        // maps to zero, and a point one unit forward maps to (0, 0, 1), so the forward axis is
        // neither turned nor scaled.
        Close(Vector3.zero, m.MultiplyPoint(point.position));
        Close(new Vector3(0f, 0f, 1f), m.MultiplyPoint(point.position + Vector3.forward));
    }

    // ---- J12.3 ----

    [Fact]
    public void J12_3_RestoreBakedLightmaps()
    {
        // These 1×1 textures serve only as identities for the Same checks on the lightmap array.
        Texture2D bakedColor = new Texture2D(1, 1);
        Texture2D bakedDir = new Texture2D(1, 1);
        Texture2D sceneColor = new Texture2D(1, 1);

        // In the editor, the island was baked with lightmap 0 and its data captured by ticking FillData.
        LightmapSettings.lightmaps = new[] { new LightmapData { lightmapColor = bakedColor, lightmapDir = bakedDir } };
        GameObject baking = Inactive("Island");
        MeshRenderer ground = baking.AddComponent<MeshRenderer>();
        // Ground and rock use lightmap 0 with different scale-offsets; the buoy below keeps the
        // renderer's default.
        ground.lightmapIndex = 0;
        ground.lightmapScaleOffset = new Vector4(0.5f, 0.5f, 0f, 0f);
        MeshRenderer rock = Child("Rock", baking.transform).AddComponent<MeshRenderer>();
        rock.lightmapIndex = 0;
        rock.lightmapScaleOffset = new Vector4(0.25f, 0.25f, 0.5f, 0.5f);
        Child("Buoy", baking.transform).AddComponent<MeshRenderer>();
        LightMapScript script = baking.AddComponent<LightMapScript>();
        baking.SetActive(true);
        // Sending OnDrawGizmos by hand plays the editor's gizmo pass; the test expects FillData to
        // clear itself once the data is taken.
        script.FillData = true;
        baking.SendMessage("OnDrawGizmos");
        Assert.False(script.FillData);

        // Saved as a prefab; another scene holds its own lightmap, and the prefab's renderers carry no bake.
        GameObject island = UnityEngine.Object.Instantiate(baking, Assets());
        // The copy under Assets() plays the saved prefab. Destroy takes effect at the end of a
        // frame, so the next frame removes the baking island before the scene's lightmaps change.
        UnityEngine.Object.Destroy(baking);
        EngineHost.Frame();
        LightmapSettings.lightmaps = new[] { new LightmapData { lightmapColor = sceneColor } };
        // Every renderer, inactive ones included, loses its bake, so only LightMapScript's
        // captured data can restore the indices and scale-offsets.
        foreach (MeshRenderer r in island.GetComponentsInChildren<MeshRenderer>(true))
        {
            r.lightmapIndex = -1;
            r.lightmapScaleOffset = new Vector4(1f, 1f, 0f, 0f);
        }

        // The instance is checked after a single frame.
        GameObject first = UnityEngine.Object.Instantiate(island);
        EngineHost.Frame();

        LightmapData[] maps = LightmapSettings.lightmaps;
        // The captured map is appended after the scene's own: the scene map keeps index 0, the
        // baked one takes index 1, and renderers baked against the old index 0 now point at 1,
        // with their scale-offset restored.
        Assert.Equal(2, maps.Length);
        Assert.Same(sceneColor, maps[0].lightmapColor);
        Assert.Same(bakedColor, maps[1].lightmapColor);
        Assert.Same(bakedDir, maps[1].lightmapDir);
        Assert.Equal(1, first.GetComponent<MeshRenderer>().lightmapIndex);
        MeshRenderer rockClone = first.transform.Find("Rock").GetComponent<MeshRenderer>();
        Assert.Equal(1, rockClone.lightmapIndex);
        Assert.Equal(new Vector4(0.25f, 0.25f, 0.5f, 0.5f), rockClone.lightmapScaleOffset);
        // The buoy was never lightmapped and is left alone.
        Assert.Equal(-1, first.transform.Find("Buoy").GetComponent<MeshRenderer>().lightmapIndex);

        // A second island reuses the lightmap already merged.
        GameObject second = UnityEngine.Object.Instantiate(island);
        EngineHost.Frame();
        // Still two entries: the map already merged is found again rather than appended, and the
        // rock still gets index 1.
        Assert.Equal(2, LightmapSettings.lightmaps.Length);
        Assert.Equal(1, second.transform.Find("Rock").GetComponent<MeshRenderer>().lightmapIndex);
    }

    // ---- J12.4 ----

    private Lightning BuildStorm(out AudioSource audio)
    {
        // Prefab gives the bolt template; Lightning keeps its own instance, which the tests read
        // back from the private _lightningObj field.
        GameObject bolt = Prefab("Bolt");
        bolt.AddComponent<SpriteRenderer>();
        GameObject go = Inactive("Storm");
        audio = go.AddComponent<AudioSource>();
        Lightning lightning = go.AddComponent<Lightning>();
        lightning.LightningPrefab = bolt.GetComponent<SpriteRenderer>();
        lightning.YOffset = 60f;
        // A minimum and maximum that are both 2 fix the wait between flashes at exactly 2 s.
        lightning.RandomTimeMin = 2f;
        lightning.RandomTimeMax = 2f;
        Texture2D tex = new Texture2D(1, 1);
        // Two sprites on one texture, so a flash may show either; the test checks that the one
        // shown comes from this array.
        lightning.Sprites = new[] { Sprite.Create(tex, new Rect(0, 0, 1, 1), Vector2.zero), Sprite.Create(tex, new Rect(0, 0, 1, 1), Vector2.zero) };
        // One second of mono audio: 44100 samples at 44100 Hz.
        lightning.AudioClips = new[] { AudioClip.Create("Thunder", 44100, 1, 44100, false) };
        go.SetActive(true);
        return lightning;
    }

    [Fact]
    public void J12_4_ShowWeather()
    {
        // Read before the storm exists, to show that the storm then installs a sky of its own.
        Material sceneSky = RenderSettings.skybox;
        Camera cam = MainCamera(new Vector3(0f, 20f, 0f), Quaternion.Euler(10f, 0f, 0f));
        AudioSource audio;
        Lightning lightning = BuildStorm(out audio);
        SpriteRenderer bolt = Field<SpriteRenderer>(lightning, "_lightningObj");

        // The storm works on its own copy of the sky, at normal exposure, and waits before the first flash.
        Assert.NotSame(sceneSky, RenderSettings.skybox);
        // Exposure starts at 1, the level the sky returns to after each flash.
        Assert.Equal(1f, RenderSettings.skybox.GetFloat("_Exposure"));
        // Thunder is expected only as one-shots per flash, never on awake.
        Assert.False(audio.playOnAwake);
        // At 1.9 s the 2 s delay has not run out yet.
        EngineHost.RunFor(1.9f);
        Assert.False(bolt.gameObject.activeSelf);

        // The flash: a bolt on the horizon at YOffset, a bright sky and a thunder clap.
        EngineHost.RunFor(0.2f);
        // At 2.1 s the first flash is on.
        Assert.True(bolt.gameObject.activeSelf);
        Assert.Equal(60f, bolt.transform.position.y);
        Vector3 flat = bolt.transform.position - cam.transform.position;
        flat.y = 0f;
        // Only the horizontal distance is measured, since y is fixed at YOffset: beyond 700 units
        // yet inside the far clip plane, so the bolt stands on the horizon and is still drawn.
        Assert.True(flat.magnitude > 700f && flat.magnitude < cam.farClipPlane, "bolt distance " + flat.magnitude);
        Assert.True(RenderSettings.skybox.GetFloat("_Exposure") > 1f);
        // Exactly one clap for one flash.
        Assert.Equal(1, audio.oneShotsPlaying);
        Assert.Contains(bolt.sprite, lightning.Sprites);

        // The bolt fades out, the sky settles, and the next flash comes after the delay.
        EngineHost.RunFor(1f);
        // At 3.1 s the bolt is gone and exposure is back to 1; by the timing counted in the next
        // test (flashes at 2 s and 4.8 s), this point lies between flashes.
        Assert.False(bolt.gameObject.activeSelf);
        Assert.Equal(1f, RenderSettings.skybox.GetFloat("_Exposure"));
        EngineHost.RunFor(2f);
        // At 5.1 s, past 4.8 s, the second flash is on.
        Assert.True(bolt.gameObject.activeSelf);

        // Rain stays in front of the camera as it moves and turns.
        GameObject rainGo = Inactive("Rain");
        RainEffectObject rain = rainGo.AddComponent<RainEffectObject>();
        // The offset is in camera space: 5 up and 10 ahead.
        rain.Offset = new Vector3(0f, 5f, 10f);
        rainGo.SetActive(true);
        cam.transform.position = new Vector3(100f, 20f, -40f);
        cam.transform.rotation = Quaternion.Euler(0f, 90f, 0f);
        EngineHost.Frame();
        // Turned 90 degrees about y, the camera's forward is world +x, so (0, 5, 10) becomes (10,
        // 5, 0) and the rain sits at (110, 25, -40).
        Close(new Vector3(110f, 25f, -40f), rainGo.transform.position);
    }

    [Fact]
    public void LightningStopsWhenTheStormIsSwitchedOff()
    {
        MainCamera(Vector3.zero, Quaternion.identity);
        AudioSource audio;
        Lightning lightning = BuildStorm(out audio);
        SpriteRenderer bolt = Field<SpriteRenderer>(lightning, "_lightningObj");

        // Switched off while the first flash is pending: no flash comes.
        EngineHost.RunFor(1f);
        // Switched off at 1 s, while the first 2 s wait is still running.
        lightning.gameObject.SetActive(false);
        // Three more seconds reach 4 s, well past when the flash was due.
        EngineHost.RunFor(3f);
        Assert.False(bolt.gameObject.activeSelf);
        // No thunder either, so the pending flash was dropped, not just hidden.
        Assert.Equal(0, audio.oneShotsPlaying);

        // Switched on again: one loop, one flash per delay.
        lightning.gameObject.SetActive(true);
        int flashes = 0;
        bool was = false;
        // 360 frames, which is six seconds if a frame is 1/60 s, counting each frame where the
        // bolt turns from hidden to shown.
        for (int i = 0; i < 60 * 6; i++)
        {
            EngineHost.Frame();
            bool now = bolt.gameObject.activeSelf;
            // Counting only rising edges means a bolt held on over many frames counts once.
            if (now && !was)
            {
                flashes++;
            }
            was = now;
        }
        // Flashes at 2 s and at 2 + 0.8 + 2 = 4.8 s.
        Assert.Equal(2, flashes);
    }

    [Fact]
    public void CloudsFadeWithTheMapZoom()
    {
        Material cloudMaterial = new Material(Shader.Find("Custom/Cloud"));
        // The asset's own alpha of 0.8 is the value each cloud's copy is scaled from.
        cloudMaterial.SetFloat("_Alpha", 0.8f);
        GameObject high = Inactive("CloudHigh");
        high.AddComponent<MeshRenderer>().sharedMaterial = cloudMaterial;
        // Identity curve: the alpha factor equals the zoom.
        high.AddComponent<CloudFade>().alphaCurve = AnimationCurve.Linear(0f, 0f, 1f, 1f);
        GameObject low = Inactive("CloudLow");
        low.AddComponent<MeshRenderer>().sharedMaterial = cloudMaterial;
        // Flat curve: the factor is 0.2 at any zoom.
        low.AddComponent<CloudFade>().alphaCurve = AnimationCurve.Linear(0f, 0.2f, 1f, 0.2f);
        high.SetActive(true);
        low.SetActive(true);

        GameObject camGo = Inactive("MapCamera");
        camGo.AddComponent<Camera>();
        MissionMapCamera mapCamera = camGo.AddComponent<MissionMapCamera>();
        mapCamera.Target = new GameObject("PlayerMapShip").transform;
        // Equal min and max limits leave the map camera no room to move.
        mapCamera.MapLimitsMin = mapCamera.MapLimitsMax = new Vector3(500f, 0f, 500f);
        camGo.SetActive(true);
        EngineHost.Frame();

        // The map camera opens at 80 degrees (zoom 0.75): each cloud fades its own copy of the material.
        Material highOwn = high.GetComponent<MeshRenderer>().material;
        // Zoom 0.75 through the identity curve gives 0.75, and 0.75 times the asset's 0.8 is 0.6;
        // renderer.material hands back the cloud's own instance.
        Assert.Equal(0.6f, highOwn.GetFloat("_Alpha"), 4);
        Assert.True(high.GetComponent<MeshRenderer>().enabled);
        // The shared asset is still at 0.8.
        Assert.Equal(0.8f, cloudMaterial.GetFloat("_Alpha"));
        // A cloud faded to 0.2 or less is not drawn.
        Assert.Equal(0.16f, low.GetComponent<MeshRenderer>().material.GetFloat("_Alpha"), 4);
        // 0.2 × 0.8 = 0.16, which is at or below 0.2, so the renderer is switched off.
        Assert.False(low.GetComponent<MeshRenderer>().enabled);
    }

    // ---- J12.5 ----

    private bool shipArtBuilt;
    /// <summary>
    /// Kept so the flag-lowering check can compare against this exact texture.
    /// </summary>
    private Texture defaultFlag;
    private Material flagMaterial;

    /// <summary>
    /// The "Erie" hull the Database points at, with its guns, a cloth flag and a speed spray.
    /// </summary>
    private void BuildShipArt()
    {
        // A second call would create new prefabs and reassign them in the Database, so this flag
        // keeps it to one build per test instance.
        if (shipArtBuilt)
        {
            return;
        }
        shipArtBuilt = true;
        Database db = Database.Instance;
        // Each gun gets a prefab with a Gun component and a Muzzle child, set as that gun's
        // Database prefab.
        foreach (string gun in new[] { "US_A1", "US_A2", "US_D" })
        {
            GameObject g = Prefab(gun);
            g.AddComponent<Gun>();
            Child("Muzzle", g.transform);
            db.GetGun(gun).Prefab = g;
        }

        GameObject hull = Prefab("Erie");
        hull.AddComponent<ShipObject>().ShipData = db.GetShip("Erie").Data;
        hull.AddComponent<ShipInfo>();
        Child("US_A1", hull.transform);
        Child("US_A1 (1)", hull.transform);
        Child("US_D", hull.transform);
        // A 10 × 10 × 30 box, longest along z.
        hull.AddComponent<BoxCollider>().size = new Vector3(10f, 10f, 30f);

        GameObject flag = Child("Flag", hull.transform);
        flag.AddComponent<SkinnedMeshRenderer>();
        // Base wind (0, 0, -6) and random push (2, 0, 0) are given for an unturned ship; the test
        // checks that both turn with the ship's heading.
        flag.AddComponent<Cloth>().externalAcceleration = new Vector3(0f, 0f, -6f);
        flag.GetComponent<Cloth>().randomAcceleration = new Vector3(2f, 0f, 0f);
        flag.AddComponent<FlagDirection>();
        Flag f = flag.AddComponent<Flag>();
        defaultFlag = new Texture2D(1, 1);
        flagMaterial = new Material(Shader.Find("Custom/Flag"));
        f.mat = flagMaterial;
        f.Default = defaultFlag;

        GameObject spray = Child("SpeedSpray", hull.transform);
        ParticleSystem ps = spray.AddComponent<ParticleSystem>();
        ParticleSystem.MainModule main = ps.main;
        // Not playing on awake, so any spray seen is what FXShipSpeed starts.
        main.playOnAwake = false;
        // A Treshold of 20 is the speed the asserts measure against.
        spray.AddComponent<FXShipSpeed>().Treshold = 20f;

        db.GetShip("Erie").Prefab = hull;
    }

    private Player SpawnPlayer(Vector3 at)
    {
        // The hull art is registered before the spawner goes active.
        BuildShipArt();
        MainCamera(new Vector3(0f, 30f, -30f), Quaternion.Euler(45f, 0f, 0f));
        GameObject spawn = PlayerSpawner(at);
        spawn.SetActive(true);
        // Two frames for the spawn to happen; the Player is then found anywhere in the scene.
        EngineHost.Frames(2);
        return UnityEngine.Object.FindObjectOfType<Player>();
    }

    [Fact]
    public void J12_5_ShowShipVisualEffects()
    {
        Texture british = new Texture2D(1, 1);
        // The flag texture for the id saved with the current ship, set before the spawn reads it.
        Database.Instance.GetFlag("UnitedKingdom").Texture = british;
        Account.Instance.CurrentShipSaveData.FlagId = "UnitedKingdom";
        Player player = SpawnPlayer(Vector3.zero);
        // The player hides the flag for three frames after the spawn to settle its cloth.
        EngineHost.Frames(3);

        // The hull flies the flag saved with the ship.
        Transform flag = player.GetComponentInChildren<Flag>().transform;
        Assert.Same(british, flag.GetComponent<SkinnedMeshRenderer>().material.mainTexture);
        ParticleSystem spray = player.GetComponentInChildren<FXShipSpeed>().GetComponent<ParticleSystem>();
        // At rest, below Treshold, the spray is not playing.
        Assert.False(spray.isPlaying);

        // Full sail with the rudder over: past the threshold the bow throws spray, and the flag's wind turns with the ship.
        beforeFrame = () =>
        {
            // Sent again every frame, so throttle and rudder stay full for the whole RunFor.
            EventManager.UpdateThrottleInputChanged(1f);
            EventManager.UpdateSteeringInputChanged(1f);
        };
        // Held in beforeFrame so Dispose can remove it if an assert below fails.
        EngineHost.BeforeFrame += beforeFrame;
        EngineHost.RunFor(2f);
        // Above the Treshold of 20 set in BuildShipArt.
        Assert.True(player.CurrentSpeed > 20f);
        Assert.True(spray.isPlaying);
        Cloth cloth = flag.GetComponent<Cloth>();
        float heading = player.transform.eulerAngles.y;
        // The ship must have turned more than 5 degrees, or the wind checks below would pass with
        // no rotation at all.
        Assert.True(Mathf.Abs(Mathf.DeltaAngle(0f, heading)) > 5f);
        // The wind is turned by the heading: at 90 degrees, (0, 0, -6) would become (-6, 0, 0).
        Close(Quaternion.Euler(0f, heading, 0f) * new Vector3(0f, 0f, -6f), cloth.externalAcceleration);
        Close(Quaternion.Euler(0f, heading, 0f) * new Vector3(2f, 0f, 0f), cloth.randomAcceleration);

        // Braking below the threshold stops the spray.
        EngineHost.BeforeFrame -= beforeFrame;
        // The throttle hook was taken off first, or throttle would keep being pushed alongside the
        // brake.
        beforeFrame = () => EventManager.UpdateBrakeInputChanged(1f);
        EngineHost.BeforeFrame += beforeFrame;
        EngineHost.RunFor(2f);
        // Below 20 after two seconds of braking.
        Assert.True(player.CurrentSpeed < 20f);
        Assert.False(spray.isPlaying);

        // Lowering the flag (the ship's save record changes to the default flag) shows the Inspector default.
        ShipStats stats = player.ShipSaveStats;
        stats.FlagId = "Default";
        // Written back through the ShipSaveStats setter, and the flag is checked with no frame in
        // between, so the change is expected to show at once.
        player.ShipSaveStats = stats;
        Assert.Same(defaultFlag, flag.GetComponent<SkinnedMeshRenderer>().material.mainTexture);
    }

    [Fact]
    public void EnemyShipsFlyTheirFactionFlagAndThrowNoSpray()
    {
        // Enemy ships use the same registered Erie hull.
        BuildShipArt();
        Texture pirate = new Texture2D(1, 1);
        Database.Instance.GetFlag("Pirate").Texture = pirate;

        GameObject go = Inactive("EnemyShip");
        go.tag = "Enemy";
        go.AddComponent<Rigidbody>();
        go.AddComponent<EnemyHealth>().StartHealth = 100f;
        Enemy enemy = go.AddComponent<Enemy>();
        enemy.ShipType = ShipType.Erie;
        enemy.Faction = FactionType.Pirate;
        go.SetActive(true);
        // Two frames before the hull and flag are checked.
        EngineHost.Frames(2);

        Flag flag = go.GetComponentInChildren<Flag>();
        // The Pirate faction flag, not the player's saved one.
        Assert.Same(pirate, flag.GetComponent<SkinnedMeshRenderer>().material.mainTexture);
        // The spray is for the player's ship only: on an enemy it switches itself off.
        Assert.Null(go.GetComponentInChildren<FXShipSpeed>());
        // GetComponentInChildren skips inactive objects, so the Null above already holds once the
        // spray object is off; this line finds the hull child by its (Clone) name and shows the
        // spray object is still there, only inactive.
        Assert.False(go.transform.Find("Erie(Clone)/SpeedSpray").gameObject.activeSelf);
    }

    // ---- J12.6 ----

    [Fact]
    public void J12_6_BillboardsSpinnersCullDistancesAndUnscaledParticles()
    {
        Camera cam = MainCamera(new Vector3(0f, 10f, -10f), Quaternion.Euler(30f, 20f, 0f));
        GameObject camGo = cam.gameObject;
        // Deactivated while LayerDistance is added and set, so it starts with both layer names and
        // the range.
        camGo.SetActive(false);
        LayerDistance cull = camGo.AddComponent<LayerDistance>();
        cull.Layer = "Water";
        cull.Layer2 = "Guns";
        cull.Range = 45f;
        camGo.SetActive(true);

        GameObject label = new GameObject("HealthBar");
        label.transform.position = new Vector3(4f, 2f, 6f);
        label.AddComponent<CameraFacingBillboard>();
        GameObject marker = new GameObject("Marker");
        marker.transform.position = new Vector3(-5f, 0f, 5f);
        marker.AddComponent<LookRotation>();
        GameObject wheel = new GameObject("Wheel");
        // Direction is in degrees per second: 90 about y.
        wheel.AddComponent<Rotate>().Direction = new Vector3(0f, 90f, 0f);
        EngineHost.RunFor(0.5f);

        // The label faces along the camera's view; the marker looks at the camera; the wheel turns 90 degrees a second.
        Close(cam.transform.forward, label.transform.forward);
        Close(cam.transform.up, label.transform.up);
        // The marker instead points from itself to the camera.
        Close((cam.transform.position - marker.transform.position).normalized, marker.transform.forward);
        // 90 degrees a second for 0.5 s is 45 degrees, checked to one decimal.
        Assert.Equal(45f, Quaternion.Angle(Quaternion.identity, wheel.transform.localRotation), 1);

        // Only the two named layers are culled at Range; the rest use the far plane.
        float[] distances = cam.layerCullDistances;
        Assert.Equal(45f, distances[LayerMask.NameToLayer("Water")]);
        Assert.Equal(45f, distances[LayerMask.NameToLayer("Guns")]);
        // Index 0 holds 0, which tells the camera to use its far plane for that layer.
        Assert.Equal(0f, distances[0]);

        // The game is paused: a menu burst still plays on real time and dies out.
        GameObject burstGo = Inactive("MenuBurst");
        ParticleSystem burst = burstGo.AddComponent<ParticleSystem>();
        ParticleSystem.MainModule main = burst.main;
        // No loop, a one-second duration and a one-second lifetime: emission ends at 1 s and the
        // last particles die by about 2 s.
        main.loop = false;
        main.duration = 1f;
        main.startLifetimeMultiplier = 1f;
        burstGo.AddComponent<ParticleSystemUnscaledTime>();
        burstGo.SetActive(true);
        // With timeScale at 0, scaled time stands still, so only real time can advance the burst.
        Time.timeScale = 0f;
        EngineHost.Frame();
        Assert.True(burst.IsAlive());
        EngineHost.RunFor(0.5f);
        // Over 0.4 after half a second of real time; scaled time would have left it at 0.
        Assert.True(burst.time > 0.4f, "particle time " + burst.time);
        EngineHost.RunFor(2f);
        // After 2.5 s of real time, past duration plus lifetime, nothing is left.
        Assert.False(burst.IsAlive());
        // timeScale is global, so it is set back to 1.
        Time.timeScale = 1f;
    }

    // ---- J12.7 ----

    [Fact]
    public void J12_7_ScrollAlongASplineByDragging()
    {
        GameObject ui = Inactive("TouchPanel");
        CameraTouchPanel panel = ui.AddComponent<CameraTouchPanel>();
        ui.SetActive(true);
        GameObject camGo = Inactive("MapCameraRig");
        SplineTouchController controller = camGo.AddComponent<SplineTouchController>();
        controller.CameraTouchPanel = panel;
        // Length 500 with Position 250 starts the camera mid-spline, with room to move both ways.
        controller.MaxSpeed = 2f;
        controller.Length = 500f;
        controller.Position = 250f;
        camGo.SetActive(true);
        EngineHost.Frame();
        // No drag yet, so a frame leaves it at 250.
        Assert.Equal(250f, controller.Position);

        // The finger drags right: the camera runs back along the spline, against the finger.
        PointerEventData drag = new PointerEventData(null);
        // A positive x delta is a drag to the right.
        drag.delta = new Vector2(3f, 0f);
        panel.OnPointerDown(drag);
        panel.OnDrag(drag);
        EngineHost.Frame();
        // A right drag gives positive Speed but Direction -1, so the position falls.
        Assert.True(controller.Speed > 0f);
        Assert.Equal(-1, controller.Direction);
        Assert.True(controller.Position < 250f);

        // Dragging left sends it forward; after the release the drag dies away and the camera stops.
        drag.delta = new Vector2(-6f, 0f);
        panel.OnDrag(drag);
        // Released right after the left drag, so what follows is the drag's decay.
        panel.OnPointerUp(drag);
        float before = controller.Position;
        EngineHost.Frame();
        // Negative Speed with Direction 1, and the position rises.
        Assert.True(controller.Speed < 0f);
        Assert.Equal(1, controller.Direction);
        Assert.True(controller.Position > before);
        EngineHost.RunFor(2f);
        // Two seconds after release, the speed has decayed to 0 at two decimals.
        Assert.Equal(0f, controller.Speed, 2);
        // Speed is MaxSpeed times the panel's remaining DragForce.x, equal to four decimals; a
        // DragForce.x of -0.001 would give -0.002.
        Assert.Equal(controller.MaxSpeed * panel.DragForce.x, controller.Speed, 4);
    }

    // ---- J12.8 ----

    /// <summary>An effect handler with its particle effect on a child, as its prefab holds it.</summary>
    private static EffectHandler EffectWithParticles(string name)
    {
        GameObject go = Inactive(name);
        GameObject particles = Child("Particles", go.transform);
        // The ParticleSystem read next is expected on this object once ParticleEffect is added.
        particles.AddComponent<ParticleEffect>();
        ParticleSystem.MainModule main = particles.GetComponent<ParticleSystem>().main;
        // Off on awake, so each system starts stopped until the collection plays it.
        main.playOnAwake = false;
        EffectHandler handler = go.AddComponent<EffectHandler>();
        // _effectGO is non-public, so reflection sets it to the particle child before the handler
        // goes active.
        typeof(EffectHandler).GetField("_effectGO", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(handler, particles);
        go.SetActive(true);
        return handler;
    }

    [Fact]
    public void J12_8_PlayEffectsById()
    {
        EffectHandlerCollection effects = new GameObject("Effects").AddComponent<EffectHandlerCollection>();
        effects.Instantiation(false);
        EffectHandler explosion = EffectWithParticles("Explosion");
        EffectHandler splash = EffectWithParticles("Splash");
        // IDs 1 and 2; each handler is then registered under its ID.
        explosion.Instantiation(1);
        splash.Instantiation(2);
        effects.Add(explosion.ID, explosion);
        effects.Add(splash.ID, splash);
        ParticleSystem fire = explosion.GetComponentInChildren<ParticleSystem>();
        ParticleSystem water = splash.GetComponentInChildren<ParticleSystem>();
        EngineHost.Frame();
        // Nothing plays before Play is called.
        Assert.False(fire.isPlaying);

        effects.Play(1, new Vector3(5f, 0f, 9f));
        EngineHost.Frame();
        // Only effect 1 plays, and its particles are moved to the given position.
        Assert.True(effects.IsPlaying(1));
        Assert.True(fire.isPlaying);
        Assert.False(effects.IsPlaying(2));
        Assert.False(water.isPlaying);
        Close(new Vector3(5f, 0f, 9f), fire.transform.position);

        effects.PauseAll();
        Assert.True(fire.isPaused);
        // A paused effect does not count as playing.
        Assert.False(effects.IsPlaying(1));

        effects.PlayAll();
        Assert.True(fire.isPlaying);
        // PlayAll also starts the splash, which had never been played.
        Assert.True(water.isPlaying);

        effects.StopAll();
        Assert.False(effects.IsPlaying(1));
        // isEmitting is checked, which is false whether the systems stopped outright or only
        // stopped emitting.
        Assert.False(fire.isEmitting);
        Assert.False(water.isEmitting);
    }
}
