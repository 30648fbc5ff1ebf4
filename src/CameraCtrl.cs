/*
 * Keeps the camera trailing Target along a stored rotation at a distance that a two-finger pinch
 * changes, and eases it toward that point in every LateUpdate. Each frame it compares screen width
 * with height, and when orientation flips AdapterScreen shifts the distance limits by an offset
 * (zero in landscape, a per-UI value in portrait) and moves the UI cameras. ResetCamera, called
 * when a card is shown, zeroes the distance, reapplies the offset, resets the rotation and sets
 * which clone a tap plays audio on. CheckCameraPos sets a distance directly and slows the easing
 * until the next pinch.
 */
using System.Collections.Generic;
using UnityEngine;

public class CameraCtrl : MonoBehaviour
{
    bool active = false;
    public Transform Target;
    float MaxDistance = 5, MinDistance = -3;
    float Distance;
    public float RealDistance;
    public float RealMaxDistance, RealMinDistance;
    float ZoomSpeed = 0.3f;
    Quaternion mRotation;
    bool isNeedDamping = true;
    public float Damping = 8;
    float MoveSpeed = 1;
    public float Offset = 0;
    /// <summary>
    /// Setting rebases all three real distances on the base values: with Distance 0, Max 5, Min -3
    /// and value 2 they become 2, 7 and -1.
    /// </summary>
    public float AdapterOffset
    {
        set { Offset = value;
            RealDistance = Distance + value;
            RealMaxDistance = MaxDistance + value;
            RealMinDistance = MinDistance + value; }
        get { return Offset; }
    }
    Vector2 mPos;

    bool canWdSaid = true;
    Camera uiCamera;
    Camera BianPaoCamera;
    bool Landscape;
    bool lastScreenRot; //记录上一次旋转状态

    public static CameraCtrl Instance;

    void Awake()
    {
        Application.targetFrameRate = 30;
        Instance = this;
        // The offset starts at zero, so the real values begin equal to the base ones.
        RealDistance = Distance;
        RealMinDistance = MinDistance;
        RealMaxDistance = MaxDistance;
        uiCamera = GameObject.FindGameObjectWithTag("UICamera").GetComponent<Camera>();
        BianPaoCamera = GameObject.FindGameObjectWithTag("BianPaoCamera").GetComponent<Camera>();
        // The launch orientation is locked to whichever screen side is longer; Start then releases
        // it to autorotation.
        Landscape = Screen.width > Screen.height;
        if (Landscape)
        {
            Screen.orientation = ScreenOrientation.LandscapeLeft;
        }
        else
        {
            Screen.orientation = ScreenOrientation.Portrait;
        }
    }
    void Start()
    {
        active = true;
        mRotation = transform.rotation;
        Screen.orientation = ScreenOrientation.AutoRotation;
        Screen.autorotateToPortrait = true;
        Screen.autorotateToLandscapeLeft = true;
        Screen.autorotateToLandscapeRight = true;
        // Every orientation except upside-down portrait may autorotate.
        Screen.autorotateToPortraitUpsideDown = false;
        // Seeding this with the launch state stops LateUpdate from adapting again on the first
        // frame.
        lastScreenRot = Landscape;
        AdapterScreen();
    }

    void AdapterScreen()
    {
        if (Landscape)//横屏
        {
            AdapterOffset = 0;
            uiCamera.orthographicSize = 1f;
            BianPaoCamera.transform.position = new Vector3(-1.15f, 2, -2.8f);
        }
        else//竖屏
        {
            // In portrait the offset depends on the name of the UI currently shown.
            AdapterOffset = GetOffset(UIManager.Instance.GetCurrentUI());
            uiCamera.orthographicSize = 2f;
            BianPaoCamera.transform.position = new Vector3(-4, 2, -2.8f);
        }
    }
    /// <summary>
    /// Names not listed fall to the default 0.5, the same value as the first group.
    /// </summary>
    float GetOffset(string name)
    {
        float ret = 0.5f;
        switch (name)
        {
            case "GongJi":
            case "XiaoHai":
            case "wd26":
            case "wd33":
            case "wd34":
            case "wd35":
                ret = 0.5f;
                break;
            case "wd23":
            case "wd28":
                ret = 0f;
                break;
            case "wd24":
            case "wd25":
            case "wd30":
            case "wd31":
                ret = 2f;
                break;
            case "wd29":
                ret = 1.5f;
                break;
            case "wd27":
                ret = 4f;
                break;
            case "wd32":
                ret = 1f;
                break;
            case "bulutuo":
                ret = 1.5f;
                break;
        }
        return ret;
    }
    string wdName;
    void Update()
    {
        // On a left-button or touch release, toggles the audio of the current wd card's object,
        // found by name each time.
        if (Input.GetMouseButtonUp(0) && canWdSaid && GameObject.Find(wdName) != null)
        {
            AudioSource audiosr;
            audiosr = GameObject.Find(wdName).GetComponent<AudioSource>();
            if (!audiosr.isPlaying)
            {
                audiosr.Play();
            }
            else
            {
                audiosr.Stop();
            }
        }
    }
    static Dictionary<string, int> ee;
    void LateUpdate()
    {
        // AdapterScreen runs only when orientation has changed since the last frame.
        Landscape = Screen.width > Screen.height;
        if (Landscape != lastScreenRot)
        {
            AdapterScreen();
            lastScreenRot = Landscape;
        }

        if (Input.touchCount > 1)
        {
            // A new pinch starts from its own spread when its second finger lands.
            if (Input.touches[0].phase == TouchPhase.Began || Input.touches[1].phase == TouchPhase.Began)
            {
                mPos = Input.touches[1].position - Input.touches[0].position;
            }
            if (Input.touches[0].phase == TouchPhase.Moved || Input.touches[1].phase == TouchPhase.Moved)
            {
                Vector2 tempPos = Input.touches[1].position - Input.touches[0].position;
                // Spreading the fingers moves the camera closer by a fixed 0.3 per moved frame.
                if (tempPos.sqrMagnitude > mPos.sqrMagnitude)
                {
                    RealDistance -= ZoomSpeed;
                }
                else
                {
                    RealDistance += ZoomSpeed;
                }
                // Clamping stops zoom at the offset-shifted limits: at RealMinDistance -3 a
                // further spread gives -3.3, which clamps back to -3.
                RealDistance = Mathf.Clamp(RealDistance, RealMinDistance, RealMaxDistance);
                // Storing the spread means each frame is compared with the previous frame, not
                // with where the pinch began.
                mPos = tempPos;
                // A pinch restores the faster easing that CheckCameraPos turned off.
                isNeedDamping = true;
            }
        }

        // Positive distance puts the camera behind the target along the rotation's forward axis,
        // negative in front: with identity rotation, a target at the origin and RealDistance 2 the
        // goal is (0, 0, -2).
        Vector3 pos = mRotation * new Vector3(0, 0, -RealDistance) + Target.position;
        if (isNeedDamping)
        {
            Damping = 8;
            // At 30 fps the factor is about 0.27, so the camera closes roughly a quarter of the
            // remaining gap each frame; with damping 2 it is about 0.067.
            transform.position = Vector3.Lerp(transform.position, pos, Time.deltaTime * Damping);
        }
        else
        {
            Damping = 2;
            transform.position = Vector3.Lerp(transform.position, pos, Time.deltaTime * Damping);
        }
    }
    float ClampAngle(float angle, float min, float max)
    {
        if (angle < -360F)
            angle += 360F;
        if (angle > 360F)
            angle -= 360F;
        return Mathf.Clamp(angle, min, max);
    }
    public void ResetCamera(string cardName)
    {
        if (cardName.StartsWith("wd"))
        {
            canWdSaid = true;
            // Update looks up the card's object under this suffixed name.
            wdName = cardName + "(Clone)";
        }
        else
        {
            canWdSaid = false;
        }
        // The distance is zeroed before the offset is applied, so RealDistance ends up equal to
        // the offset.
        Distance = 0;
        if (Landscape)
        {
            // Landscape keeps the current offset and only recomputes the real values from the new
            // zero distance.
            AdapterOffset = Offset;
        }
        else
        {
            AdapterOffset = GetOffset(UIManager.Instance.GetCurrentUI());
        }
        if (cardName.Equals("XiaoHai"))
        {
            transform.localEulerAngles = new Vector3(-15, 0, 0);
        }
        else
        {
            transform.localEulerAngles = Vector3.zero;
        }

        // The rotation is captured after the angles are set, so LateUpdate places the camera using
        // the new tilt.
        mRotation = transform.rotation;
    }
    public void SetCameraActive(bool mactive)
    {
    }
    /// <summary>
    /// 退到看一帧识别（失去识别）时的距离 防闪屏
    /// </summary>
    public void CheckCameraPos(float distance)
    {
        // For example 2.6 gives 2; no clamp is applied, and the slower damping of 2 holds until
        // the next pinch.
        RealDistance = distance/1.3f;
        isNeedDamping = false;
    }
}
