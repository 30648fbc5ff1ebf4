// The app's scene and prefabs in their plainest form: only the objects and components that the
// scripts look up, with the animator states that they check. Art and sounds are blank
// placeholders.
using EasyAR;
using UnityEngine;

static class Scene
{
    /// <summary>
    /// Layer numbers; Build gives them their names so lookups by name find them.
    /// </summary>
    public const int GroundLayer = 8, BulutuoLayer = 9;
    /// <summary>
    /// The card names double as the prefab names under Prefabs/ and pick each card's BGM in Build.
    /// </summary>
    public static readonly string[] Cards = { "GongJi", "XiaoHai", "bulutuo", "wd23", "wd27" };
    public static readonly string[] Firecrackers = { "dahong", "xiaohong" };

    static GameObject Obj(string name, GameObject parent = null, float x = 0, float y = 0, float z = 0)
    {
        var go = new GameObject(name);
        if (parent != null) go.transform.SetParent(parent.transform);
        go.transform.localPosition = new Vector3(x, y, z);
        // Each object starts unrotated relative to its parent.
        go.transform.localRotation = Quaternion.identity;
        return go;
    }

    static GameObject Hidden(GameObject go)
    {
        go.SetActive(false);
        return go;
    }

    static BoxCollider Box(GameObject go, float sx, float sy, float sz, float cy = 0, bool trigger = false)
    {
        var box = go.AddComponent<BoxCollider>();
        box.size = new Vector3(sx, sy, sz);
        // Only a vertical offset is supported, enough to lift a box so its bottom sits at the
        // object's feet.
        box.center = new Vector3(0, cy, 0);
        box.isTrigger = trigger;
        return box;
    }

    // Each state as "name length [tag|-] [loop|next state]".
    static Animator Anim(GameObject go, params string[] states)
    {
        var animator = go.AddComponent<Animator>();
        foreach (string state in states)
        {
            string[] p = state.Split(' ');
            string tag = p.Length > 2 && p[2] != "-" ? p[2] : null;
            string next = p.Length > 3 && p[3] != "loop" ? p[3] : null;
            // "zou 1 lock loop" gives a looping state of 1 s tagged lock; "chuchang 2 - daiji" an
            // untagged 2 s state going on to daiji; "poke 1" a 1 s state with neither. Invariant
            // parsing keeps "0.6" the same in any locale.
            animator.AddState(p[0], float.Parse(p[1], System.Globalization.CultureInfo.InvariantCulture), tag, p.Length > 3 && p[3] == "loop", next);
        }
        return animator;
    }

    static void Prefab(string path, GameObject go)
    {
        // Registered under its path so a load by that path returns this object.
        Resources.Register(path, go);
    }

    public static void Build()
    {
        LayerMask.layerNames[GroundLayer] = "Ground";
        LayerMask.layerNames[BulutuoLayer] = "Bulutuo";

        GameObject easyAR = Obj("EasyAR");
        var device = Obj("CameraDevice", easyAR).AddComponent<CameraDeviceBaseBehaviour>();

        GameObject manager = Obj("Manager");
        manager.AddComponent<GameManager>();
        manager.AddComponent<RecManager>();
        manager.AddComponent<ChangeCamera>().CameraDevice = device;

        GameObject rig = Obj("CameraRig", null, 0, 4, -4);
        // The rig sits 4 up and 4 back, tilted 45° down toward the origin.
        rig.transform.localRotation = Quaternion.Euler(45, 0, 0);
        GameObject mainCamera = Obj("Main Camera", rig);
        // The tag is what lets Camera.main, used by Tap, find this camera.
        mainCamera.tag = "MainCamera";
        mainCamera.AddComponent<Camera>();
        mainCamera.AddComponent<CameraCtrl>().Target = Obj("CameraTarget", rig).transform;

        GameObject uiCamera = Obj("UICamera");
        uiCamera.tag = "UICamera";
        var ortho = uiCamera.AddComponent<Camera>();
        ortho.orthographic = true;
        // The interface camera is orthographic, with a size of 1.
        ortho.orthographicSize = 1;
        uiCamera.AddComponent<UICamera>();

        GameObject bianpaoCamera = Obj("BianPaoCamera", null, -1.15f, 2, -2.8f);
        bianpaoCamera.tag = "BianPaoCamera";
        bianpaoCamera.AddComponent<Camera>();

        GameObject uiRoot = Obj("UI Root");
        uiRoot.AddComponent<UIManager>();
        // BuildLayout returns the MainGrid, so PriviNexSB sits on the landscape MainGrid.
        BuildLayout(uiRoot, "Landscape").AddComponent<PriviNexSB>();
        BuildLayout(uiRoot, "Portrait");
        // Tips starts hidden, and its tween lasts 3 seconds.
        GameObject tips = Hidden(Obj("Tips", uiRoot));
        tips.AddComponent<UITweener>().duration = 3;
        Obj("Label", tips).AddComponent<UILabel>();
        Hidden(Obj("VideoTime", uiRoot)).AddComponent<UILabel>();
        Obj("HelpButton", uiRoot);
        Obj("HelpCont", uiRoot);
        GameObject background = Obj("CameraBackground", uiRoot);
        var texture = background.AddComponent<UITexture>();
        texture.width = 1920;
        texture.height = 1080;
        background.AddComponent<ScreenAdapt>();

        GameObject ground = Obj("Ground", null, 0, -0.05f, 0);
        ground.layer = GroundLayer;
        // Centered 0.05 below the origin and 0.1 thick, the ground's top lies exactly at y = 0.
        Box(ground, 40, 0.1f, 40);

        GameObject tracker = Obj("ImageTracker", easyAR);
        tracker.AddComponent<ImageTrackerBaseBehaviour>();
        foreach (string card in Cards)
        {
            // Cards are children of the tracker, whose Start finds and loads them through
            // GetComponentsInChildren.
            var target = Obj(card, tracker).AddComponent<CardImageTarget>();
            // GongJi plays Testmusic, XiaoHai Testmusic_1, bulutuo bulutuoBGM, and a wd card swaps
            // its prefix, so wd23 plays BGM23.
            target.BGM = card == "GongJi" ? "Testmusic" : card == "XiaoHai" ? "Testmusic_1" : card == "bulutuo" ? "bulutuoBGM" : card.Replace("wd", "BGM");
        }

        // The prefabs are registered after the scene objects.
        BuildPrefabs();
    }

    // MainGrid with the buttons, VideoGrid (buttons named by their seconds) and BianPaoGrid.
    static GameObject BuildLayout(GameObject uiRoot, string name)
    {
        GameObject layout = Obj(name, uiRoot);
        GameObject grid = Obj("MainGrid", layout);
        grid.AddComponent<UIGrid>();
        foreach (string button in new[] { "AudioButton", "VideoButton", "ScreenButton", "JidanButton", "BianPaoButton", "ChangeButton", "BackButton" })
        {
            GameObject go = Obj(button, grid);
            // Only AudioButton gets a sprite, so it is the one button Look prints with a sprite
            // name.
            if (button == "AudioButton") go.AddComponent<UISprite>();
        }
        GameObject video = Obj("VideoGrid", layout);
        video.AddComponent<UITweener>().duration = 0.3f;
        // The video buttons are named by their seconds, 10 and 30.
        Obj("10", video);
        Obj("30", video);
        GameObject bianpao = Obj("BianPaoGrid", layout);
        bianpao.AddComponent<UITweener>().duration = 0.3f;
        Obj("YanHuaButton", bianpao);
        foreach (string firecracker in Firecrackers) Obj(firecracker, bianpao);
        return grid;
    }

    static void BuildPrefabs()
    {
        GameObject hen = Obj("GongJi");
        hen.AddComponent<Ji>();
        // Walking, running and egg laying carry the lock tag; appearing, crowing and egg laying
        // fall back to daiji when done.
        Anim(hen, "chuchang 2 - daiji", "daiji 2 - loop", "mingjiao 1.5 - daiji", "zou 1 lock loop", "pao 0.6 lock loop", "zhuodan 1.5 lock daiji");
        hen.AddComponent<Rigidbody>();
        Hidden(Obj("E_jiaoxia", hen));
        Box(Obj("gongji", hen), 0.5f, 0.6f, 0.5f, 0.3f);
        Prefab("Prefabs/GongJi", hen);

        GameObject egg = Obj("dan");
        egg.AddComponent<Egg>();
        // Drag 2 slows the egg's rigidbody.
        egg.AddComponent<Rigidbody>().drag = 2;
        Anim(egg, "dan 1 - loop", "poke 1", "daiji0 2 daiji", "daiji1 2 daiji", "daiji2 2 daiji");
        Box(Obj("Bip001", egg), 0.3f, 0.3f, 0.3f, 0.15f);
        Prefab("Prefabs/dan", egg);

        GameObject xiaohai = Obj("XiaoHai");
        var children = xiaohai.AddComponent<Children>();
        children.nan = BuildChild(Obj("NanSlot", xiaohai, 0.6f, 0, 0), "nan");
        children.nv = BuildChild(Obj("NvSlot", xiaohai, -0.6f, 0, 0), "nv");
        GameObject guadian = Obj("guadian", xiaohai);
        Obj("nanhai", guadian, 0.4f, 0, 1.2f);
        Obj("nvhai", guadian, -1.8f, 0, 1.2f);
        GameObject playPos = Obj("bianpao", guadian, -1.15f, 1.5f, 1.5f);
        GameObject match = Hidden(Obj("E_huochai", playPos, 0.8f, -1.2f, 0));
        match.AddComponent<ClickMove>();
        // A trigger box, so it reports overlaps without blocking.
        Box(match, 0.1f, 0.1f, 0.1f, 0, true);
        Prefab("Prefabs/XiaoHai", xiaohai);

        foreach (string name in Firecrackers)
        {
            GameObject firecracker = Obj("E_bianpao_" + name);
            Box(Obj("CollidePlane", firecracker, 0, -1.2f, 0), 0.2f, 0.2f, 0.2f);
            GameObject fire = Obj("huo", firecracker, 0, -1.15f, 0);
            // Climbing 0.5 a second for 3 seconds lifts the fire 1.5, from -1.15 to 0.35, past all
            // five crackers below.
            fire.AddComponent<DestroyByCollide>().UpTime = 3;
            Box(fire, 0.05f, 0.05f, 0.05f, 0, true);
            // Crackers pao1 to pao5 hang 0.2 to 1.0 below the root, siblings of the fire so its
            // trigger bursts them.
            for (int i = 1; i <= 5; i++) Box(Obj("pao" + i, firecracker, 0, -0.2f * i, 0), 0.1f, 0.1f, 0.1f);
            Prefab("Prefabs/E_bianpao_" + name, firecracker);
        }

        GameObject dog = Obj("bulutuo");
        dog.layer = BulutuoLayer;
        var bulutuo = dog.AddComponent<Bulutuo>();
        Anim(dog, "birth 1.1 - idle", "idle 1.6 - loop", "newyear1 0.9", "newyear3 0.97", "bark 2", "SIT1 0.67", "SIT3 0.6", "smell1 0.47", "smell4 4.4", "walk 1.07 - loop");
        // The dog's audio source does not play on its own when the dog appears.
        dog.AddComponent<AudioSource>().playOnAwake = false;
        Box(dog, 0.8f, 0.6f, 0.8f, 0.3f);
        bulutuo.hongbaoParent = Obj("hongbaoParent", dog, 0, 0.5f, 0.3f).transform;
        bulutuo.yuanbaoParent = Obj("yuanbaoParent", dog, 0, 0, -0.6f).transform;
        // Just under the ground: a tap hits the ground first, and only the dog's own raycast finds it.
        GameObject plane = Obj("Plane", dog, 0, -0.05f, 0);
        plane.layer = BulutuoLayer;
        Box(plane, 20, 0.02f, 20);
        Prefab("Prefabs/bulutuo", dog);

        foreach (string name in new[] { "E_walkfudai", "E_walkhongbao", "E_xiuchuyuanbao" })
        {
            GameObject gift = Obj(name);
            gift.AddComponent<yuanbao>();
            // Five ingots spaced 0.1 apart; yuanbaocount decides how many of them are shown.
            for (int i = 1; i <= 5; i++) Obj("ingot" + i, gift, 0.1f * i, 0, 0);
            Prefab("Prefabs/" + name, gift);
        }

        foreach (string card in Cards)
        {
            if (!card.StartsWith("wd")) continue;
            GameObject model = Obj(card);
            // The talk state lasts 4 s and loops.
            Anim(model, "talk 4 - loop");
            var voice = model.AddComponent<AudioSource>();
            voice.clip = new AudioClip(card + "voice", 5);
            voice.playOnAwake = false;
            var player = model.AddComponent<AnimPlayManager>();
            player.animName = "talk";
            // The voice clip lasts 5 s and the play spacing is set to 6 s.
            player.animPlaySpaceTime = 6;
            player.q = Obj("q", model, 0, 1.5f, 0);
            Prefab("Prefabs/" + card, model);
        }
    }

    static Child BuildChild(GameObject slot, string name)
    {
        GameObject child = Obj(name, slot);
        var actor = child.AddComponent<Child>();
        // The same movement states as the hen, plus couplet, bow and fireworks-watching states.
        Anim(child, "chuchang 3 - daiji", "daiji 2 - loop", "zou 1 lock loop", "pao 0.6 lock loop", "chunlian 2 lock daiji", "jugong 1.5 lock daiji", "kanyanhua 2 - loop");
        child.AddComponent<Rigidbody>();
        child.AddComponent<AudioSource>();
        // One unit tall and lifted 0.5, the box runs from the feet at 0 up to 1.
        Box(child, 0.5f, 1, 0.5f, 0.5f);
        Hidden(Obj("chunlian", child));
        return actor;
    }
}
