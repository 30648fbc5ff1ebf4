/*
 * Actor built on BaseActor's state machine. Init registers the Idle, Tweet, MoveTo and ZhuoDan
 * states and their handlers, and UpdateObj turns pointer releases into orders. OnCreatEgg launches
 * an egg from an edge of a play rectangle. When the egg comes to rest it calls OnMsg_ZhuoDan,
 * which walks Ji to it with ZhuoDan as the follow-up, and ZhuoDan then pokes the egg and plays an
 * xjbn line. The rectangle surrounds the ground point under the screen centre and is recomputed
 * before each launch.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Ji : BaseActor
{
    /// <summary>
    /// True for ordinary moves, which taps may interrupt even during "lock" states; false on the
    /// way to an egg and after OnEnable.
    /// </summary>
    private bool m_canbreakMove;
    private Vector3 m_originalPos;
    private Quaternion m_originalRot;
    private GameObject Egg;
    private GameObject E_jiaoxia;
    private GameObject E_jiantou;
    private List<GameObject> Eggs;

    /// <summary>
    /// OnCreatEgg shows a tip and refuses once this many eggs exist.
    /// </summary>
    private const int EggMax = 10;
    private Vector3 m_MoveToPos;
    /// <summary>
    /// Set on each MoveTo_Enter: 1 for zou and 2 for pao.
    /// </summary>
    private float m_MoveSpeed = 2;
    private const float m_paoSpeed = 2;
    private const float m_zouSpeed = 1;

    public static Ji Instance;

    /// <summary>
    /// Handed out as xjbn1 to xjbn10 in order, then at random.
    /// </summary>
    private List<string> XJSounds;
    private bool jidanAudioPlayed;

    private bool isCanMove = true;

    public override void Init(string objName)
    {
        base.Init(objName);
        RegistState(eCmd.Idle, Idle_Enter);
        RegistState(eCmd.Tweet, Tweet_Enter, Tweet_Update, Tweet_Exit);
        RegistState(eCmd.MoveTo, MoveTo_Enter, MoveTo_Update, MoveTo_Exit);
        RegistState(eCmd.ZhuoDan, ZhuoDan_Enter, ZhuoDan_Update, null);

        RegisterMsgHandler(eCmd.Idle, OnMsg_Idle);
        RegisterMsgHandler(eCmd.Tweet, OnMsg_Tweet);
        RegisterMsgHandler(eCmd.MoveTo, OnMsg_MoveTo);
        RegisterMsgHandler(eCmd.ZhuoDan, OnMsg_ZhuoDan);

        InitXJSounds();
    }

  
    /// <summary>
    /// Init runs on every enable, so states are registered again and the xjbn list restarts; the
    /// pose goes back to what Awake recorded.
    /// </summary>
    void OnEnable()
    {
        Init("Ji");
        m_canbreakMove = false;
        transform.localPosition = m_originalPos;
        transform.localRotation = m_originalRot;
    }

    /// <summary>
    /// Destroys every launched egg and clears bzhuodanLock, so a new egg can be launched after
    /// re-enable.
    /// </summary>
    void OnDisable()
    {
        Egg = null;
        bzhuodanLock = false;
        for (int i = 0; i < Eggs.Count; i++) 
        {
            Destroy(Eggs[i]);
        }
        Eggs.Clear ();
        gameObject.GetComponent<Rigidbody>().velocity = Vector3.zero;
    }
    void Awake()
    {
        Instance = this;
        Eggs = new List<GameObject>();
        m_originalPos = transform.localPosition;
        m_originalRot = transform.localRotation;

        E_jiaoxia = transform.Find("E_jiaoxia").gameObject;
        E_jiantou = ObjectManager.GetUniObj("Effects/E_jiantou");
        // Corners are computed here and again before each launch, so a change in screen or
        // orientation is picked up.
        CalculateCorners();
    }
    void InitXJSounds()
    {
        XJSounds = new List<string>();
        for(int i=10;i>0;i--)
        {
            XJSounds.Add("xjbn" + i);
        }
    }
    /// <summary>
    /// Example: a fresh list gives xjbn1 first. After xjbn10 the list stays empty, and each call
    /// draws 1 to 10, since integer Random.Range excludes 11.
    /// </summary>
    string GetXJSoundName()
    {
        string soundname = string.Empty;
        if (XJSounds.Count > 0)
        {
            int index = XJSounds.Count - 1;
            soundname = XJSounds[index];
            XJSounds.Remove(soundname);
        }
        else
        {
            int index = UnityEngine.Random.Range(1, 11);
            soundname = "xjbn" + index;
        }
        return soundname;
    }
    protected override void UpdateObj(float delta)
    {
        base.UpdateObj(delta);
        // chuchang hands over to Tweet once its clip passes 95 percent.
        if(animator.GetCurrentAnimatorStateInfo(0).IsName("chuchang"))
        {
            if (animator.GetCurrentAnimatorStateInfo(0).normalizedTime > 0.95f)
            {
                OnMsg_Tweet(null);
            }
        }

        if (Input.touchCount > 1)
        {
            isCanMove = false;
            return;
        }
        else if (Input.touchCount == 0)
        {
            isCanMove = true;
        }

        // A "lock"-tagged state blocks taps only while m_canbreakMove is false.
        if (animator.GetCurrentAnimatorStateInfo(0).IsTag("lock") && !m_canbreakMove)
        {
            return;
        }

        if (UICamera.selectedObject != null && !UICamera.selectedObject.name.Equals("UI Root"))
        {
            return;
        }

        if (Input.GetMouseButtonUp(0) && isCanMove)
        {
            RaycastHit hitInfo;
            if (Physics.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out hitInfo))
            {
                // Hits are matched by collider name; a Bip001 hit expects its parent to carry an
                // Egg.
                if (hitInfo.collider.name.Equals ("gongji")) {
                    OnMsg_Tweet(null);
                }
                if (hitInfo.collider.name.Equals ("Bip001")) {

                    AudioManager.Instance.PlaySound(GetXJSoundName());
                    hitInfo.collider.transform.parent.GetComponent<Egg> ().PlayXJSoundAnim ();
                }
                // Only a layer-8 hit produces a move; other hits end here after the name checks.
                if (hitInfo.collider.gameObject.layer != 8)
                {
                    return;
                }
                else {
                    MoveTo_MsgData msg = new MoveTo_MsgData
                    {
                        targetPos = hitInfo.point,
                        nextCmd = eCmd.Idle
                    };
                    OnMsg_MoveTo(msg);
                }


            }
        }
    }
    void Idle_Enter(object[] param)
    {
        PlayTriggerAnim("daiji", 1);
        // Zeroing velocity stops the Rigidbody from sliding on after a move.
        gameObject.GetComponent<Rigidbody>().velocity = Vector3.zero;
    }
    void ZhuoDan_Enter(object[] param)
    {
        PlayTriggerAnim("zhuodan", 1);
        jidanAudioPlayed = false;

    }
    /// <summary>
    /// At 80 percent of the zhuodan clip, triggers poke on the most recent egg and plays danke and
    /// an xjbn line on it. jidanAudioPlayed limits this to once per ZhuoDan entry.
    /// </summary>
    void ZhuoDan_Update(float delta)
    {
        if(!jidanAudioPlayed)
        {
            if(animator.GetCurrentAnimatorStateInfo(0).IsName("zhuodan"))
            {
                if (animator.GetCurrentAnimatorStateInfo(0).normalizedTime > 0.8f)
                {
                    Egg.GetComponent<Animator>().SetTrigger("poke");
                    AudioManager.Instance.PlaySound("danke");
                    
                    #region add egg xj
                    AudioManager.Instance.PlaySound(GetXJSoundName(),Egg);
                    #endregion

                    jidanAudioPlayed = true;
                }
            }
        }
    }
    void Tweet_Enter(object[] param)
    {
        AudioManager.Instance.PlaySound("jijiao");
        PlayTriggerAnim("mingjiao", 1);
        E_jiaoxia.SetActive(true);
    }
    void Tweet_Update(float delta)
    {
        if (animator.GetCurrentAnimatorStateInfo(0).IsName("mingjiao"))
        {
            if (animator.GetCurrentAnimatorStateInfo(0).normalizedTime > 0.95f)
            {
                // Tweet lasts one mingjiao clip; leaving it runs Tweet_Exit.
                ChangeState(eCmd.Idle);
            }
        }
    }
    void Tweet_Exit()
    {
        AudioManager.Instance.StopSound();
        E_jiaoxia.SetActive(false);
    }
    void MoveTo_Enter(object[] param)
    {
        // Targets closer than 2.3 units use zou at speed 1, and farther ones use pao at speed 2;
        // E_jiantou is placed on the target.
        if (Vector3.Distance(transform.position, m_MoveToPos) < 2.3f)
        {
            PlayTriggerAnim("zou", 1);
            m_MoveSpeed = m_zouSpeed;
        }
        else
        {
            PlayTriggerAnim("pao", 1);
            m_MoveSpeed = m_paoSpeed;
        }
        E_jiantou.SetActive(true);
        E_jiantou.transform.position = m_MoveToPos;
    }
    void MoveTo_Update(float delta)
    {
        // The follow-up passed to ChangeState arrives as the first state parameter. An egg target
        // counts as reached within 1.2 units, while other targets need 0.1.
        bool boozhuodan = ((eCmd)m_Curparam[0] == eCmd.ZhuoDan) ? true : false;
        float offV = boozhuodan ? 1.2f : 0.1f;

        if (Vector3.Distance(transform.position, m_MoveToPos) <= offV)
        {
            if (boozhuodan == true)
            {
                ChangeState(eCmd.ZhuoDan);
            }
            else ChangeState(eCmd.Idle);
        }
        else
        {
            Vector3 dir = m_MoveToPos - transform.position;
            dir.Normalize();
            // Velocity is set toward the target every frame, so a collision does not leave Ji off
            // course.
            gameObject.GetComponent<Rigidbody>().velocity = dir * m_MoveSpeed;

        }
    }
    /// <summary>
    /// Hides E_jiantou and stops the body whichever state comes next.
    /// </summary>
    void MoveTo_Exit()
    {
        E_jiantou.SetActive(false);
        gameObject.GetComponent<Rigidbody>().velocity = Vector3.zero;
    }
    void OnMsg_Idle(IBaseMsgData bmd)
    {
        ChangeState(eCmd.Idle);
    }
    void OnMsg_Tweet(IBaseMsgData bmd)
    {
        ChangeState(eCmd.Tweet);
    }
    void OnMsg_MoveTo(IBaseMsgData bmd)
    {
        MoveTo_MsgData msgdata = (MoveTo_MsgData)bmd;
        // Setting y to Ji's own height keeps the motion horizontal and makes the arrival check a
        // ground distance.
        msgdata.targetPos.y = transform.position.y;
        Turn(msgdata.targetPos);
        m_MoveToPos = msgdata.targetPos;
        // A ZhuoDan move cannot be broken by taps during "lock" states; any other follow-up can
        // be.
        m_canbreakMove = bmd.GetNextCmd() == eCmd.ZhuoDan ? false : true;
        ChangeState(eCmd.MoveTo, bmd.GetNextCmd());
    }
    /// <summary>
    /// Set when an egg is launched and cleared when an egg reports rest, so only one egg is in
    /// flight at a time.
    /// </summary>
    bool bzhuodanLock;
    public void OnMsg_ZhuoDan(IBaseMsgData bmd)
    {
        OnMsg_MoveTo(bmd);
        bzhuodanLock = false;
    }
    public void OnCreatEgg()
    {
        if (bzhuodanLock)
        {
            return;
        }
        if (Eggs.Count >= EggMax)
        {
            UIManager.Instance.ShowTip("小鸡太多啦");
            return;
        }
        if (animator.GetCurrentAnimatorStateInfo(0).IsTag("lock"))
        {
            return;
        }

        bzhuodanLock = true;
        // The first egg also asks the camera to check its position.
        if (Eggs.Count == 0)
        {
            CameraCtrl.Instance.CheckCameraPos(CameraCtrl.Instance.RealMaxDistance);
        }



        GameObject egg = ObjectManager.GetObj("Prefabs/dan");
        egg.transform.parent = transform.parent;
        egg.transform.localScale = Vector3.one;
        this.Egg = egg;
        Eggs.Add(egg);
        // GetEggVelocity also moves this.Egg to the launch point, so Egg must be assigned before
        // it is called.
        egg.GetComponent<Rigidbody>().velocity = GetEggVelocity();
    }
    private Vector3 center;
    private Vector3 leftUp;
    private Vector3 leftDown;
    private Vector3 rightUp;
    private Vector3 rightDown;
    /// <summary>
    /// Picks the rectangle edge farthest from Ji and launches the egg inward from it. Example in
    /// landscape, with centre (0,0,0) and corners at ±2: Ji at (1.5, y, 0.5) is 3.5 from the left,
    /// 0.5 from the right, 1.5 from the top and 2.5 from the bottom. Left wins, so the egg starts
    /// at x -2 with z drawn from -2 to -1, which is min(2, 0.5) minus 1.5. It flies right at 4 to
    /// 4.5, because Ji is more than 1 unit off centre.
    /// </summary>
    Vector3 GetEggVelocity()
    {
        CalculateCorners();
        //通过随机放大,使鸡蛋弹起
        Vector3 targetPos, dir;
        float offset = 1.5f, disclosest = Mathf.Abs(transform.position.x - leftUp.x);
        float max = disclosest;
        targetPos = leftDown;
        float temp = leftUp.z;
        if (transform.position.z < leftUp.z)
        {
            temp = transform.position.z;
        }
        // If that range would be empty or reversed, z is drawn from up to 0.5 below the bottom
        // corner instead.
        if (temp - offset > leftDown.z)
        {
            temp -= offset;
            targetPos.z = UnityEngine.Random.Range(leftDown.z, temp);
        }
        else
        {
            targetPos.z = UnityEngine.Random.Range(leftDown.z - 0.5f, leftDown.z);
        }

        Egg.transform.position = targetPos;
        dir = Vector3.right;
        disclosest = Mathf.Abs(transform.position.x - rightUp.x);
        if (max < disclosest)
        {
            max = disclosest;
            targetPos = rightDown;
            float tempz = rightUp.z;
            if (transform.position.z < rightUp.z)
            {
                tempz = transform.position.z;
            }
            if (tempz - offset > rightDown.z)
            {
                tempz -= offset;
                targetPos.z = UnityEngine.Random.Range(rightDown.z, tempz);
            }
            else
            {
                targetPos.z = UnityEngine.Random.Range(rightDown.z - 0.5f, rightDown.z);
            }

            Egg.transform.position = targetPos;
            dir = Vector3.left;
        }
        // The top edge wins when it is farther than the sides; the egg starts on the side opposite
        // Ji and flies across.
        disclosest = Mathf.Abs(transform.position.z - leftUp.z);
        if (max < disclosest)
        {
            max = disclosest;
            targetPos = leftUp;
            if (transform.position.x > center.x)
            {
                targetPos.x = leftDown.x;
            }
            else targetPos.x = rightDown.x; ;
            Egg.transform.position = targetPos;
            if (targetPos.x < center.x)
            {
                dir = Vector3.right;
            }
            else dir = Vector3.left;
        }
        // The bottom edge, when farthest, starts the egg at the bottom corner opposite Ji and
        // throws it forward.
        disclosest = Mathf.Abs(transform.position.z - leftDown.z);
        if (max < disclosest)
        {
            max = disclosest;
            targetPos = leftDown;
            if (transform.position.x > center.x)
            {
                targetPos.x = leftDown.x;
            }
            else targetPos.x = rightDown.x;
            Egg.transform.position = targetPos;
            dir = Vector3.forward;
        }
        // A Ji within 1 unit of the centre's x gets a gentler launch of 2 to 2.5.
        if (transform.position.x - center.x <= 1 && transform.position.x - center.x >= -1)
        {
            return dir * UnityEngine.Random.Range(2, 2.5f);
        }
        return dir * UnityEngine.Random.Range(4, 4.5f);
    }
    /// <summary>
    /// The centre is the layer-8 hit under the screen centre; the rectangle is 4 by 4 in landscape
    /// and 4 wide by 6 deep in portrait.
    /// </summary>
    void CalculateCorners()
    {
        center = CalculateCorner(new Vector3(Screen.width / 2, Screen.height / 2));
        if (UIManager.Instance.GetIsLandScape())
        {
            float length = 2;
            //测试参数*************************
            leftUp = new Vector3(center.x - length, center.y, center.z + length);
            leftDown = new Vector3(center.x - length, center.y, center.z - length);
            rightUp = new Vector3(center.x + length, center.y, center.z + length);
            rightDown = new Vector3(center.x + length, center.y, center.z - length);
            //*********************************
        }
        else
        {
            float length = 2;
            float height = 3;
            //测试参数*************************
            leftUp = new Vector3(center.x - length, center.y, center.z + height);
            leftDown = new Vector3(center.x - length, center.y, center.z - height);
            rightUp = new Vector3(center.x + length, center.y, center.z + height);
            rightDown = new Vector3(center.x + length, center.y, center.z - height);
            //*********************************
        }
    }
    Vector3 CalculateCorner(Vector3 Screen)
    {
        Ray ray = Camera.main.ScreenPointToRay(Screen);
        RaycastHit hitInfo;
        // Only layer 8 is tested, and a miss yields Vector3.zero as the centre.
        if (Physics.Raycast(ray, out hitInfo, float.PositiveInfinity, 1 << 8))
        {
            return hitInfo.point;
        }
        else return Vector3.zero;
    }
    Vector3 GetEggPos()
    {
        Vector3 temp = Vector3.zero;
        Vector3 gjPos = transform.localPosition;
        if (gjPos.x < 0)
        {
            if (gjPos.z < 2)
            {
                temp.x = UnityEngine.Random.Range(1f, 2);
                temp.z = UnityEngine.Random.Range(1f, 2);
            }
            else
            {
                temp.x = UnityEngine.Random.Range(1f, 2);
                temp.z = UnityEngine.Random.Range(2f, 4);
            }
        }
        else if (gjPos.z < 2)
        {
            temp.x = UnityEngine.Random.Range(-1f, -2);
            temp.z = UnityEngine.Random.Range(1f, 2);
        }
        else
        {
            temp.x = UnityEngine.Random.Range(-1f, -2);
            temp.z = UnityEngine.Random.Range(2f, 4);
        }
        temp.y = gjPos.y;
        return temp;
    }
}
