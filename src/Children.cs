/*
 * Drives the two Child actors, nv and nan, from one place. Update turns pointer releases into
 * raycasts: a ground tap moves the nearer child, or both while GetBianPaoActive is true, and a tap
 * on a child advances a staged click sequence. Staged actions set a flag and send both children to
 * a waiting spot. They fire only once both report IsWaiting, which also raises clickCount to the
 * next stage. PlayBianPao stages a BianPao prefab under PlayPos and shows HuoChai once the
 * children wait, and DianHuo lights it and frees input again.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class Children : MonoBehaviour
{
    //nv and nan
    private  Animator animator;
    private AudioSource m_audio;

    /// <summary>
    /// Keeps the chuchang sound to one play per enable; OnDisable clears it.
    /// </summary>
    private bool isplayed;
    public Child nv;
    public Child nan;
    private Transform PosNv;
    private Transform PosNan;
    public Transform PlayPos;
    private GameObject HuoChai;
    private Vector3 HuoChaiInirPos;

    /// <summary>
    /// Stage of the tap sequence: 0 before ChunLian, 1 before JuGong, 2 or more for voice lines.
    /// Only Update raises it, once a staged action has been delivered.
    /// </summary>
    private int clickCount;
    private bool bBianPao;
    /// <summary>
    /// Number of pointer releases Update ignores; PlayBianPao sets it to 2 and SetBianPaoUnLock
    /// resets it to 0.
    /// </summary>
    private int bianpaoClick;
    private GameObject BianPao;
    private bool bChunLian;
    private bool bJuGong;
    public static Children Instance;

    /// <summary>
    /// Names are taken from the end of the list, so they come out in ascending order; the list is
    /// rebuilt when empty.
    /// </summary>
    private List<string> boySounds;
    private List<string> girlSounds;

    /// <summary>
    /// Goes false when a second finger touches and stays false until every finger lifts, so a pinch
    /// never ends in a move.
    /// </summary>
    private bool isCanMove = true;

    /// <summary>
    /// False while a ChunLian is pending or nan's current state carries the "lock" tag; PlayYanHua
    /// and PlayBianPao stage nothing unless this is true.
    /// </summary>
    private bool IsIdle
    {
        get
        {
            return (bChunLian || animator.GetCurrentAnimatorStateInfo(0).IsTag("lock")) ? false : true;
        }
    }
    void Awake()
    {
        Instance = this;
        animator = nan.GetComponent<Animator>();
       
        m_audio = GetComponent<AudioSource>();

        // The wait spots and PlayPos are found by path under this object, and HuoChai under
        // PlayPos.
        PosNv = transform.Find("guadian/nvhai");
        PosNan = transform.Find("guadian/nanhai");
       

        PlayPos = transform.Find("guadian/bianpao");
        HuoChai = PlayPos.Find("E_huochai").gameObject;
        // Stored so that PlayBianPao can put HuoChai back at its starting spot each time.
        HuoChaiInirPos = HuoChai.transform.localPosition;

    }
    public void InitChildSounds()
    {
        InitBoySounds();
        InitGirlSounds();
    }
    void InitBoySounds()
    {
        boySounds = new List<string>();
        // Builds boysay11 down to boysay0; since GetChildSoundName takes the last element, the
        // first call yields boysay0.
        for(int i= 12 - 1; i >= 0; i--)
        {
            boySounds.Add("boysay" + i);
        }

    }
    void InitGirlSounds()
    {
        girlSounds = new List<string>();
        for (int i = 12 - 1; i >= 0; i--)
        {
            girlSounds.Add("girlsay" + i);
        }
    }
    /// <summary>
    /// Index 0 picks from the boy list and 1 from the girl list. Example: a fresh list gives
    /// boysay0, then boysay1, up to boysay11, and the thirteenth call rebuilds the list and returns
    /// boysay0 again.
    /// </summary>
    string GetChildSoundName(int index)
    {
        string soundname = string.Empty;
        if(index == 0)
        {
            if (boySounds.Count <= 0)
            {
                InitBoySounds();
            }
            int ind = boySounds.Count - 1;
            soundname = boySounds[ind];
            // Remove drops the first equal string; names are unique, so this is the element just
            // read.
            boySounds.Remove(soundname);
        }
        else if(index == 1)
        {
            if (girlSounds.Count <= 0)
            {
                InitGirlSounds();
            }
            int ind = girlSounds.Count - 1;
            soundname = girlSounds[ind];
            girlSounds.Remove(soundname);
        }
        return soundname;
    }
    /// <summary>
    /// Resets the tap sequence and any staged BianPao, so the sequence starts over at clickCount 0
    /// when re-enabled.
    /// </summary>
    void OnDisable()
    {
        isplayed = false;
        clickCount = 0;
        bJuGong = false;
        bChunLian = false;
        SetBianPaoUnLock();
        DestroyBianPao();
        HuoChai.SetActive (false);
    }
    bool isReadyPao = false;
    void Update()
    {
        //当你前方准备鞭炮，且两个小朋友已经到位
        if (isReadyPao)
        {
            // Checked before any early return below, so HuoChai appears even while bBianPao blocks
            // input.
            if (nan.IsWaiting && nv.IsWaiting)
            {
                isReadyPao = false;
                HuoChai.SetActive (true);
            }
        }
        // During chuchang all input is ignored; the pair sound plays once the clip passes 40
        // percent.
        if (animator.GetCurrentAnimatorStateInfo(0).IsName("chuchang"))
        {
            if (animator.GetCurrentAnimatorStateInfo(0).normalizedTime > 0.4f && !isplayed)
            {
                isplayed = true;
                AudioManager.Instance.PlaySound("bainian_nannv");
            }
            return;
        }
        // Any selected UI object other than "UI Root" means the tap belongs to the UI, so the
        // scene ignores it.
        if (UICamera.selectedObject != null && !UICamera.selectedObject.name.Equals("UI Root"))
        {
            return;
        }


        //第一次锁死
                         
        if (bChunLian)
        {
            // ChunLian fires only after both children reach their parents' spots; until then every
            // other input is blocked.
            if (nan.IsWaiting && nv.IsWaiting)
            {
                nan.OnMsg_ChunLian(null);
                nv.OnMsg_ChunLian(null);
                bChunLian = false;
                ++clickCount;
            }
            return;
        }
       
        if (nan.IsLock && nv.IsLock)
        {
            return;
        }
        
        // While a BianPao waits to be lit, scene taps are ignored; DianHuo or SetBianPaoUnLock
        // clears the flag.
        if (bBianPao)
        {
            return;
        }


        //放大缩小
        //防止空判断
        if(Input.touchCount > 1)
        {
            isCanMove = false;
            return;
        }else if(Input.touchCount == 0)
        {
            isCanMove = true;
        }

        if(Input.GetMouseButtonUp(0) && isCanMove)
        {
            // Post-decrement: with bianpaoClick at 2, the next two releases return (2 and then 1
            // pass the test), and the third sees 0 and goes on.
            if(bianpaoClick-- > 0)
            {
                return;
            }
            RaycastHit hitInfo;
            if (Physics.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out hitInfo))
            {
                // Hitting a child runs its tap handler and, if that child is on layer 8, still
                // falls through to the move below.
                if (hitInfo.collider.gameObject == nv.gameObject)
                {
                    OnClickGirl();
                }
                if (hitInfo.collider.gameObject == nan.gameObject)
                {
                    OnClickBoy();
                }

                // Only layer 8 counts as walkable, the same layer Ji raycasts against for its play
                // area.
                if (hitInfo.collider.gameObject.layer != 8)
                {
                    return;
                }

                MoveTo_MsgData msg = new MoveTo_MsgData
                {
                    targetPos = hitInfo.point,
                    nextCmd = eCmd.Idle
                };
               

                // When GetBianPaoActive is true, both children get the ClickYH message. Otherwise
                // only the strictly nearer child walks and the other goes idle, so ties go to nv.
                if (UIManager.Instance.GetBianPaoActive())
                {
                    nan.OnMsg_ClickYH(msg);
                    nv.OnMsg_ClickYH(msg);


                }
                else if (Vector3.Distance(nan.transform.position, hitInfo.point) < Vector3.Distance(nv.transform.position, hitInfo.point))
                {
                    nan.OnMsg_MoveTo(msg);
                    nv.OnMsg_Idle(null);
                }
                else {
                    nv.OnMsg_MoveTo(msg);
                    nan.OnMsg_Idle(null);
                }
            }
        }

        //只能算语音
        if (bJuGong && nan.IsWaiting && nv.IsWaiting)
        {
            // JuGong is delivered once both children wait, with the shared clip "Click1", and
            // moves clickCount to 2.
            JuGong_MsgData juGongMData = new JuGong_MsgData
            {
                audioName = "Click1"
            };
            nan.OnMsg_JuGong(juGongMData);
            nv.OnMsg_JuGong(juGongMData);
            bJuGong = false;
            ++clickCount;
        }


     
    }

    /// <summary>
    /// Sends both children to their wait spots with YanHua as the follow-up only when idle, but
    /// always asks the camera to check its position.
    /// </summary>
    public  void PlayYanHua()
    {
        if(IsIdle)
            Play (eCmd.YanHua,string.Empty);
        CameraCtrl.Instance.CheckCameraPos(CameraCtrl.Instance.RealMaxDistance);
    }
    public void SetBianPaoUnLock()
    {
        bBianPao = false;
        bianpaoClick = 0;
    }
    /// <summary>
    /// Example: PlayBianPao("x") loads "Prefabs/E_bianpao_x" and names it "x", so DianHuo can play
    /// the sound of that name. HuoChai stays hidden until Update sees both children waiting.
    /// </summary>
    public void PlayBianPao(string bianpao)
    {
        if(IsIdle)
        {
            // Any earlier BianPao is cleared first, which also calls StopSound.
            DestroyBianPao();
            bBianPao = true;
            bianpaoClick = 2;
           
           
            //先放两个小孩为准


            GoToWait(nv, PosNv.position, PosNv.rotation);
            GoToWait(nan, PosNan.position, PosNan.rotation);

            BianPao = ObjectManager.GetObj("Prefabs/E_bianpao_" + bianpao);
            BianPao.name = bianpao;
            BianPao.transform.parent = PlayPos;
            BianPao.transform.localScale = Vector3.one;
            BianPao.transform.localPosition = Vector3.zero;
            BianPao.SetActive(true);
            HuoChai.transform.localPosition = HuoChaiInirPos;
            HuoChai.SetActive(false);

            isReadyPao = true;
            
            
        }
        CameraCtrl.Instance.CheckCameraPos(CameraCtrl.Instance.RealMaxDistance);
    }
    /// <summary>
    /// Reached from ClickMove when HuoChai touches CollidePlane. It starts the DestroyByCollide
    /// movement and sends both children a BianPao message lasting its UpTime plus 6 seconds.
    /// </summary>
    public void DianHuo()
    {
        
        if (BianPao)
        {
            AudioManager.Instance.PlaySound(BianPao.name, BianPao, true);
            DestroyByCollide byCollide = BianPao.GetComponentInChildren<DestroyByCollide>();
            byCollide.StartMove = true;
            BianPao_MsgData bmd = new BianPao_MsgData
            {
                time = byCollide.UpTime + 6f
            };
            nan.OnMsg_BianPao(bmd);
            nv.OnMsg_BianPao(bmd);
        }
        // Cleared even when no BianPao exists, so Update takes input again.
        bBianPao = false;
        HuoChai.SetActive(false);

    }
    public void DestroyBianPao()
    {
        AudioManager.Instance.StopSound();
        if (BianPao)
        {
            Destroy(BianPao);
            BianPao = null;
        }
        HuoChai.SetActive(false);
    }
    /// <summary>
    /// Sends each child to its own wait spot with cmd as the follow-up; bianpao travels as the
    /// message sender.
    /// </summary>
    void Play(eCmd cmd,string bianpao = "" )
    {
        MoveTo_MsgData msgnv = new MoveTo_MsgData
        {
            targetPos = PosNv.position,
            nextCmd = cmd,
            targetRot = PosNv.rotation,
            sender = bianpao
        };
        nv.OnMsg_MoveTo(msgnv);

        MoveTo_MsgData msgnan = new MoveTo_MsgData
        {
            targetPos = PosNan.position,
            nextCmd = cmd,
            targetRot = PosNan.rotation,
            sender = bianpao
        };
        nan.OnMsg_MoveTo(msgnan);
    }
    /// <summary>
    /// The first tap stages ChunLian, with both children returning to their parents' spots, and the
    /// second stages JuGong. Later taps play a boy line, then the girl's reply, whose name adds
    /// "_1" and whose start is delayed by the boy clip's length.
    /// </summary>
    void OnClickBoy()
    {
        if(clickCount == 0)
        {
            bChunLian = true;
            GoToWait(nv,nv.transform.parent.position,nv.transform.parent.rotation);
            GoToWait(nan,nan.transform.parent.position,nan.transform.parent.rotation);
        }
        else if(clickCount == 1)
        {
            JuGong();
        }
        else if(clickCount >= 2)
        {
            string soundname = GetChildSoundName(0);
            JuGong_MsgData jgmdBoy = new JuGong_MsgData
            {
                audioName = soundname
            };
            nan.OnMsg_JuGong(jgmdBoy);
            JuGong_MsgData jgmdGirl = new JuGong_MsgData
            {
                audioName = soundname + "_1",
                startTime = AudioManager.Instance.GetSoundLength(soundname)
            };
            nv.OnMsg_JuGong(jgmdGirl);
        }
    }
    /// <summary>
    /// Mirrors OnClickBoy, with nv speaking first from the girl list.
    /// </summary>
    void OnClickGirl()
    {
        if(clickCount == 0)
        {
            bChunLian = true;
            GoToWait(nv,nv.transform.parent.position,nv.transform.parent.rotation);
            GoToWait(nan,nan.transform.parent.position,nan.transform.parent.rotation);
        }
        else if(clickCount == 1)
        {
            JuGong();
        }
        else if(clickCount >= 2)
        {
            string soundname = GetChildSoundName(1);
            JuGong_MsgData jgmdGirl = new JuGong_MsgData
            {
                audioName = soundname
            };
            nv.OnMsg_JuGong(jgmdGirl);
            JuGong_MsgData jgmdBoy = new JuGong_MsgData
            {
                audioName =soundname + "_1",
                startTime = AudioManager.Instance.GetSoundLength(soundname)
            };
            nan.OnMsg_JuGong(jgmdBoy);
        }
    }
    /// <summary>
    /// Walks a child to pos and leaves it in Waiting, the state Update polls before firing staged
    /// actions.
    /// </summary>
    void GoToWait(Child child,Vector3 pos,Quaternion rot)
    {
        MoveTo_MsgData mtmd = new MoveTo_MsgData
        {
            targetPos = pos,
            nextCmd = eCmd.Waiting,
            targetRot = rot
        };
        child.OnMsg_MoveTo(mtmd);
    }
    /// <summary>
    /// The JuGong itself runs from Update once both children are waiting at their parents' spots.
    /// </summary>
    void JuGong()
    {
        bJuGong = true;
        MoveTo_MsgData mtmdNv = new MoveTo_MsgData
        {
            targetPos = nv.transform.parent.position,
            nextCmd = eCmd.Waiting,
            targetRot = nv.transform.parent.rotation
        };
        nv.OnMsg_MoveTo(mtmdNv);

        MoveTo_MsgData mtmdAn = new MoveTo_MsgData
        {
            targetPos = nan.transform.parent.position,
            nextCmd = eCmd.Waiting,
            targetRot = nan.transform.parent.rotation
        };
        nan.OnMsg_MoveTo(mtmdAn);
    }
}
