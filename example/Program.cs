// The start: plays the Unity player's part for the app. It builds the scene, runs frames of 1/60 s,
// and turns commands read one a line from standard input into what the camera, the touch screen
// and the keys would deliver; `look` prints what the screen would show.
// Options: --no-record (a device that can't record), --seed N (the random generator's seed).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using EasyAR;
using UnityEngine;
using UnityEngine.EventSystems;

static class Program
{
    static readonly CultureInfo Invariant = CultureInfo.InvariantCulture;

    static void Main(string[] args)
    {
        Console.OutputEncoding = Encoding.UTF8;
        Time.deltaTime = 1f / GeneralDefine.FrameRate;
        // Matched anywhere among the arguments, so the flag can come before or after --seed;
        // clearing ShareREC.available makes RecManager take its unsupported-device branch instead
        // of recording.
        if (Array.IndexOf(args, "--no-record") >= 0) cn.sharerec.ShareREC.available = false;
        int seed = Array.IndexOf(args, "--seed");
        // The seed is read from the argument right after the flag, so the same seed and the same
        // commands replay the same random choices.
        if (seed >= 0) UnityEngine.Random.InitState(int.Parse(args[seed + 1]));

        Player.Load(Scene.Build);
        // One frame runs before the first command is read, so the scene's objects have had a frame
        // before any command looks them up.
        Frames(1);
        string line;
        // Reading stops at the end of input or as soon as the player has quit, whichever comes
        // first.
        while (!Player.HasQuit && (line = Console.ReadLine()) != null)
        {
            line = line.Trim();
            // Blank lines and lines starting with # are skipped without being echoed or costing a
            // frame.
            if (line.Length == 0 || line.StartsWith("#")) continue;
            Console.WriteLine("> " + line);
            try
            {
                // Runs of spaces give no empty words; a command missing an argument throws here,
                // is logged below, and the loop goes on with the next line.
                Run(line.Split(' ', StringSplitOptions.RemoveEmptyEntries));
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
            // Every command, failed ones included, is followed by one frame; Tap and Drag only set
            // the release, and this frame is the one that delivers it.
            Frames(1);
        }
    }

    static void Frames(int count)
    {
        for (int i = 0; i < count && !Player.HasQuit; i++)
        {
            Player.Frame();
            // Press, release and key-up are one-frame signals cleared after each frame, while
            // mouseHeld stays set until a command clears it.
            Input.mouseDown = Input.mouseUp = false;
            Input.keyUp = KeyCode.None;
        }
    }

    static float F(string s)
    {
        return float.Parse(s, Invariant);
    }

    static GameObject Named(string name)
    {
        GameObject go = GameObject.Find(name);
        if (go == null) throw new ArgumentException("nothing named " + name + " is shown");
        return go;
    }

    // A shown object of that name with a collider (a card's model before its card), else any.
    static GameObject Tappable(string name)
    {
        foreach (GameObject go in Player.Objects)
        {
            // Instantiated prefabs carry the "(Clone)" suffix, so a card's model name matches
            // either way; only objects with a collider qualify here.
            if ((go.name == name || go.name == name + "(Clone)") && go.GetComponent<Collider>() != null) return go;
        }
        // With no collider match, any shown object of that name is used, and an unknown name
        // throws.
        return Named(name);
    }

    static Vector3 Center(GameObject go)
    {
        Collider collider = go.GetComponent<Collider>();
        // The collider's center is turned by the object's rotation but not scaled; the hen's
        // "gongji" box, centered 0.3 up, gives its position plus 0.3 on y when unrotated.
        return collider ? go.transform.position + go.transform.rotation * collider.center : go.transform.position;
    }

    static void Run(string[] cmd)
    {
        switch (cmd[0])
        {
            case "found":
            case "lost":
                var target = Named(cmd[1]).GetComponent<ImageTargetBaseBehaviour>();
                if (cmd[0] == "found") target.Found();
                else target.Lost();
                break;
            case "click":
                Click(Named(cmd[1]));
                break;
            case "tap":
                // Three numbers after "tap" are taken as a world point, as in "tap 0 0 1";
                // otherwise the word names the object whose center is tapped.
                Tap(cmd.Length == 4 ? new Vector3(F(cmd[1]), F(cmd[2]), F(cmd[3])) : Center(Tappable(cmd[1])));
                break;
            case "drag":
                Drag(Named(cmd[1]), Named(cmd[2]));
                break;
            case "pinch":
                Pinch(cmd[1] == "out");
                break;
            case "back":
                Input.keyUp = KeyCode.Escape;
                break;
            case "screen":
                Screen.width = int.Parse(cmd[1]);
                Screen.height = int.Parse(cmd[2]);
                break;
            case "wait":
                // Seconds become whole frames by rounding: at 60 frames a second, "wait 0.5" runs
                // 30 frames and "wait 0.01" runs 1.
                Frames((int)Math.Round(F(cmd[1]) * GeneralDefine.FrameRate));
                break;
            case "look":
                Look();
                break;
            default:
                Console.WriteLine("Unknown command: " + cmd[0] + " (found, lost, click, tap, drag, pinch, back, screen, wait, look)");
                break;
        }
    }

    // A press on an NGUI button: it becomes the selected object, and its release clicks it.
    static void Click(GameObject button)
    {
        UIEventListener listener = button.GetComponent<UIEventListener>();
        if (listener == null) throw new ArgumentException(button.name + " is not a button");
        // The button must be the selected object and the pointer must count as over the UI during
        // the press frame.
        UICamera.selectedObject = button;
        UICamera.isOverUI = true;
        Input.mouseDown = Input.mouseHeld = true;
        Frames(1);
        Input.mouseHeld = false;
        Input.mouseUp = true;
        if (listener.onClick != null) listener.onClick(button);
        Frames(1);
        UICamera.isOverUI = false;
    }

    // A tap on the 3D world through the main camera; released over the object it pressed, it
    // clicks the nearest IPointerClickHandler from the hit collider up its parents.
    static void Tap(Vector3 world)
    {
        Camera camera = Camera.main;
        Vector3 screen = camera.WorldToScreenPoint(world);
        // The UI Root, not a button, is selected, so the press reads as a tap outside any control.
        UICamera.selectedObject = GameObject.Find("UI Root");
        Input.mousePosition = new Vector3(screen.x, screen.y, 0);
        Collider pressed = Hit(camera, screen);
        Input.mouseDown = Input.mouseHeld = true;
        Frames(1);
        Input.mouseHeld = false;
        Input.mouseUp = true;
        Collider released = Hit(camera, screen);
        // A click is delivered only when press and release hit the same collider, and only to the
        // first handler found going up from it.
        if (released != null && released == pressed)
        {
            for (Transform t = released.transform; t != null; t = t.parent)
            {
                IPointerClickHandler handler = t.GetComponent<IPointerClickHandler>();
                if (handler == null) continue;
                handler.OnPointerClick(new PointerEventData { position = screen });
                break;
            }
        }
    }

    static Collider Hit(Camera camera, Vector3 screen)
    {
        RaycastHit hit;
        // Limited to the layers the camera draws and unlimited in distance; no hit gives null.
        return Physics.Raycast(camera.ScreenPointToRay(screen), out hit, Mathf.Infinity, camera.cullingMask) ? hit.collider : null;
    }

    // Presses on one object, drags to another and holds there, through the firecracker camera
    // that ClickMove drags in.
    static void Drag(GameObject from, GameObject to)
    {
        Camera camera = Named("BianPaoCamera").GetComponent<Camera>();
        Vector3 a = camera.WorldToScreenPoint(Center(from)), b = camera.WorldToScreenPoint(Center(to));
        UICamera.selectedObject = GameObject.Find("UI Root");
        Input.mousePosition = new Vector3(a.x, a.y, 0);
        Input.mouseDown = Input.mouseHeld = true;
        Frames(1);
        // The pointer moves over 20 frames, since Vector3.Lerp clamps its fraction: i = 10 is
        // halfway and from i = 20 on it stays on the target for 60 more frames.
        for (int i = 1; i <= 80; i++)
        {
            Vector3 p = Vector3.Lerp(a, b, i / 20f);
            Input.mousePosition = new Vector3(p.x, p.y, 0);
            Frames(1);
        }
        Input.mouseHeld = false;
        Input.mouseUp = true;
    }

    // Two fingers put down, then moving apart (out) or together (in) for nine frames, then lifted.
    static void Pinch(bool spread)
    {
        for (int i = 0; i < 10; i++)
        {
            // Half the gap between the fingers: spreading goes 100, 120 … 280 pixels, pinching in
            // goes 400, 380 … 220, around the screen's center.
            float half = spread ? 100 + 20 * i : 400 - 20 * i;
            TouchPhase phase = i == 0 ? TouchPhase.Began : TouchPhase.Moved;
            Input.touches = new[]
            {
                new Touch { position = new Vector2(Screen.width / 2 - half, Screen.height / 2), phase = phase },
                new Touch { position = new Vector2(Screen.width / 2 + half, Screen.height / 2), phase = phase }
            };
            Frames(1);
        }
        // An empty array lifts both fingers for the next frame.
        Input.touches = new Touch[0];
    }

    static string Num(float f)
    {
        // At most two decimals with trailing zeros dropped: 3 prints "3", 2.5 prints "2.5", 1/3
        // prints "0.33".
        return f.ToString("0.##", Invariant);
    }

    static float Degrees(double radians)
    {
        // Rounds to whole degrees.
        return (float)Math.Round(radians * 180 / Math.PI);
    }

    static void Look()
    {
        Console.WriteLine("== look at " + Num(Time.time) + " s, screen " + Screen.width + "x" + Screen.height);
        GameObject uiRoot = GameObject.Find("UI Root");
        var buttons = new List<string>();
        var menus = new List<string>();
        foreach (GameObject go in Player.Objects)
        {
            // Only descendants of the UI Root are listed.
            if (go == uiRoot || !go.transform.IsChildOf(uiRoot.transform)) continue;
            UITweener tween = go.GetComponent<UITweener>();
            // Every tweened object except Tips is a menu, open once its tween has moved off 0.
            if (tween != null && go.name != "Tips") menus.Add(go.name + (tween.tweenFactor > 0 ? " open" : " closed"));
            UITweener menu = go.transform.parent.GetComponent<UITweener>();
            // A button is listed only if it has a listener and its parent is not a fully closed
            // menu.
            if (go.GetComponent<UIEventListener>() == null || menu != null && menu.tweenFactor == 0) continue;
            UISprite sprite = go.GetComponent<UISprite>();
            buttons.Add(go.name + (sprite != null ? "[" + sprite.spriteName + "]" : ""));
        }
        Console.WriteLine("layout: " + (GameObject.Find("Landscape") != null ? "Landscape" : GameObject.Find("Portrait") != null ? "Portrait" : "none"));
        Console.WriteLine("buttons: " + string.Join(" ", buttons));
        Console.WriteLine("menus: " + string.Join(", ", menus));
        if (GameObject.Find("HelpCont") != null) Console.WriteLine("HelpCont shown");
        GameObject tips = GameObject.Find("Tips");
        // Line breaks in the tip are shown as " / " to keep it on one line.
        if (tips != null) Console.WriteLine("tip: " + tips.transform.Find("Label").GetComponent<UILabel>().text.Replace("\n", " / "));
        GameObject videoTime = GameObject.Find("VideoTime");
        if (videoTime != null) Console.WriteLine("VideoTime: " + videoTime.GetComponent<UILabel>().text);

        CameraCtrl ctrl = CameraCtrl.Instance;
        Quaternion tilt = ctrl.transform.localRotation;
        // Twice atan2(x, w) is the angle of a rotation about the x axis alone: 45° about x has x ≈
        // 0.383, w ≈ 0.924 and prints 45.
        Console.WriteLine("camera: at " + ctrl.transform.position + " tilt " + Degrees(2 * Math.Atan2(tilt.x, tilt.w)) + " offset " + Num(ctrl.Offset) + " distance " + Num(ctrl.RealDistance)
            + " (" + Num(ctrl.RealMinDistance) + " to " + Num(ctrl.RealMaxDistance) + ")");
        Quaternion turn = GameObject.Find("CameraBackground").transform.localRotation;
        Console.WriteLine("UICamera size " + Num(GameObject.Find("UICamera").GetComponent<Camera>().orthographicSize) + ", BianPaoCamera at " + GameObject.Find("BianPaoCamera").transform.position
            + ", background width " + GameObject.Find("CameraBackground").GetComponent<UITexture>().width + " turned " + Degrees(2 * Math.Atan2(turn.z, turn.w)));

        foreach (GameObject go in Player.Objects)
        {
            // Only top-level instantiated prefabs are printed as models, each with its shown parts
            // below it.
            if (go.transform.parent == null && go.name.EndsWith("(Clone)")) Model(go.transform, 0);
        }
        var sounds = new List<string>();
        foreach (GameObject go in Player.Objects)
        {
            foreach (AudioSource source in go.GetComponents<AudioSource>())
            {
                // A source counts only when it is enabled and playing.
                if (source.enabled && source.isPlaying) sounds.Add(source.clip.name + "@" + go.name);
            }
        }
        Console.WriteLine("sounds: " + string.Join(", ", sounds));
    }

    // A shown model and its shown parts: position, facing (degrees about the vertical) and
    // animator state.
    static void Model(Transform t, int depth)
    {
        Vector3 f = t.forward;
        // Facing is the heading of the forward vector about the vertical: 0 along +z, 90 along +x,
        // -90 along -x.
        string line = (depth == 0 ? "model " : new string(' ', 2 * depth)) + t.name + " at " + t.position + " facing " + Degrees(Math.Atan2(f.x, f.z));
        Animator animator = t.GetComponent<Animator>();
        if (animator != null)
        {
            AnimatorStateInfo state = animator.GetCurrentAnimatorStateInfo(0);
            line += " [" + state.name + " " + Num(state.normalizedTime) + "]";
        }
        Console.WriteLine(line);
        foreach (Transform child in t)
        {
            // Inactive parts and everything under them are left out.
            if (child.gameObject.activeSelf) Model(child, depth + 1);
        }
    }
}
