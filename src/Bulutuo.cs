/*
 * Drives a clickable animated character that, on enable, plays a birth animation and then one of
 * three timed routines picked at random. Each routine queues animations, sounds and spawned effect
 * objects as GameUtils.Delay callbacks. Clicking the character restarts it with a routine other
 * than the last one, and tapping the ground plane makes it turn and walk to that point. The third
 * routine also walks by itself to random screen points. On each arrival, Update calls OnArrive,
 * which spawns the arrival objects of the routine picked last. Spawned objects collect in
 * tempObjList so StopAction and each new routine can destroy them, and the camera's AdapterOffset
 * is held at 3 while enabled and restored on disable.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class Bulutuo : MonoBehaviour, IPointerClickHandler
{
    /// <summary>
    /// Delays in seconds written as n/30, e.g. 33/30 = 1.1 s; only some of these constants are read
    /// by the routines below.
    /// </summary>
    const float birthTime = 33f/30f;
    const float idleTime = 48f/30f;

    const float newyear1Time = 27f/30;
    const float newyear2Time = 30f/30;
    const float newyear3Time = 29f/30;

    const float barkTime = 2f;

    const float sit1Time = 20/30f;
    const float sit2Time = 70/30f;
    const float sit3Time = 18/30f;

    const float redpacketTime = 40/30f;
    const float redpacketiderTime = 48/30f;

    const float smell1Time = 14/30f;
    const float smell2Time = 132/30f;
    const float smell3Time = 11/30f;

    const float walkTime = 32/30f;

    /// <summary>
    /// speed is in world units per second for walking; rotateSpeed is the most radians per second
    /// the turn in Update may rotate.
    /// </summary>
    float speed = 1;
	float rotateSpeed = 4;

    /// <summary>
    /// Offsets after which each routine's closing phase is scheduled, e.g. Action3 starts walking
    /// at delayTime + 9.624 + 1.
    /// </summary>
    const float huawaiying1Time = 9.744f;
    const float huawaiying2Time = 9.432f;
    const float huawaiying3Time = 9.624f;
    public Transform hongbaoParent;
    public Transform yuanbaoParent;
    private GameObject hongbao;

    Animator animator;
    /// <summary>
    /// Set when a routine starts and cleared 2 s after its first step; OnPointerClick ignores
    /// clicks while it is set.
    /// </summary>
    bool isPlaying;
    bool moving;
    /// <summary>
    /// rotatingBegin turns toward a tapped point and then sets moving; rotatingEnd turns toward the
    /// camera's ground point after an arrival; moving steps toward target.
    /// </summary>
    bool rotatingBegin;
    bool rotatingEnd;
    bool clickToggle = true;
    /// <summary>
    /// Kept at y = 0. Walking and turning use the convention that transform.forward points from
    /// target to the character, so moving subtracts forward.
    /// </summary>
    Vector3 target;
    float sourceAdapterOffset;
    Vector3 relativeCamera;
    /// <summary>
    /// Lets OnPointerClick avoid repeating the previous routine.
    /// </summary>
    int lastAction = -1;
    /// <summary>
    /// Objects owned by the current routine, destroyed together by ClearTempGameObject.
    /// </summary>
    private List<GameObject> tempObjList = new List<GameObject>();
    /// <summary>
    /// Screen-pixel point last tried by RandomPos, used to keep each new pick more than 100 px
    /// away.
    /// </summary>
    private Vector3 lastRandomPos;
    private GameObject birthFx;

    /// <summary>
    /// Saves the camera's offset once, before OnEnable first overrides it, so OnDisable can restore
    /// the value from before this component took over.
    /// </summary>
    void Awake()
    {
        if (CameraCtrl.Instance != null)
        {
            sourceAdapterOffset = CameraCtrl.Instance.AdapterOffset;
            CameraCtrl.Instance.AdapterOffset = 3;
        }

        animator = GetComponent<Animator>();

        if (animator == null)
        {
            Debug.LogError("can't find animator component");
            return;
        }
    }

    /// <summary>
    /// Also sets the offset here because OnDisable restores it, and a later re-enable must apply 3
    /// again. Each enable resets the pose and starts over with Birth.
    /// </summary>
    void OnEnable()
    {
        if (CameraCtrl.Instance != null)
        {
            CameraCtrl.Instance.AdapterOffset = 3;
        }

        transform.position = new Vector3(0, 0, 1);
        transform.rotation = Quaternion.identity;

        Birth();
    }

    /// <summary>
    /// Stops all routines and destroys their objects, so nothing scheduled earlier keeps playing
    /// while disabled.
    /// </summary>
    void OnDisable()
    {
        GameObject.Destroy(birthFx);
        StopAction();
        ClearTempGameObject();

        if (CameraCtrl.Instance != null)
        {
            CameraCtrl.Instance.AdapterOffset = sourceAdapterOffset;
        }
    }

    void Birth()
    {
        if (animator != null)
        {
            animator.Play("birth");

            birthFx = ObjectManager.GetObj("Effects/E_chuxian2");

            GameObject.Destroy(birthFx, 10);

            AudioManager.Instance.PlaySound("birth");

            int index = UnityEngine.Random.Range(0, 3);
            // The routine waits until birth and idle have played: 33/30 + 48/30 = 2.7 s.
            PlayAction(index, birthTime+idleTime);
        }
    }

    /// <summary>
    /// Resets the pose to the spawn point and starts a new routine at once, with no delay.
    /// </summary>
    public void OnPointerClick(PointerEventData eventData)
    {
        if (isPlaying == true)
        {
            return;
        }

        StopAction();
        this.transform.position = new Vector3(0, 0, 1);
        this.transform.rotation = Quaternion.identity;

        int index = UnityEngine.Random.Range(0, 3);

        // Rerolls until the index differs from the last routine; with three values each roll has a
        // 2-in-3 chance of ending the loop.
        while (lastAction == index)
        {
            index = UnityEngine.Random.Range(0, 3);
        }

        GameObject birthobj = ObjectManager.GetObj("Effects/E_chuxian2");
        GameObject.Destroy(birthobj,10);

        PlayAction(index, 0);
    }

    /// <summary>
    /// Records the index both for the no-repeat rule and for OnArrive, which chooses arrival
    /// objects by currentActionIndex.
    /// </summary>
    private void PlayAction(int index, float delayTime)
    {
        lastAction = index;
        this.currentActionIndex = index;
        if (index == 0)
        {
            Action1(delayTime);
        }
        else if(index == 1)
        {
            Action2(delayTime);
        }
        else
        {
            Action3(delayTime);
        }
    }

    /// <summary>
    /// Routine 0. With delayTime d and newyear1Time 0.9 s, newyear3 starts at d + 1.1, barks follow
    /// at about d + 2.07 and d + 5.77, and the closing bark is at d + 10.644.
    /// </summary>
    void Action1(float delayTime)
    {
        isPlaying = true;
        ClearTempGameObject();

        // The voice clip plays on its own temporary object, which is listed in tempObjList so it
        // is destroyed along with the routine.
        GameUtils.Delay(this, delayTime, delegate
        {
            animator.Play("newyear1");
            GameObject huawaiyin1 = new GameObject();
            huawaiyin1.AddComponent<AudioSource>();
            AudioManager.Instance.PlaySound("huawaiyin1", huawaiyin1);
            tempObjList.Add(huawaiyin1);
        });
        GameUtils.Delay(this, delayTime + 2, delegate 
        {
            this.isPlaying = false;
        });

        GameUtils.Delay(this, delayTime + newyear1Time + 0.2f, delegate
        {
            animator.Play("newyear3");
            // Nested delays count from when the outer callback runs, not from the routine start.
            GameUtils.Delay(this, newyear3Time, delegate
            {
                animator.Play("bark");
                AudioManager.Instance.PlaySound("bark", gameObject);
            });
        });

        GameUtils.Delay(this, delayTime + newyear1Time + 4.872f, delegate
        {
            animator.Play("bark");
            AudioManager.Instance.PlaySound("bark", gameObject);
        });

        // Times in this block count from d + 10.644: the sack appears at +2 s, its sound plays at
        // +2.55 s and the next sound at +2.65 s.
        GameUtils.Delay(this, delayTime + newyear1Time + huawaiying1Time, delegate
        {
            animator.Play("bark");
            AudioManager.Instance.PlaySound("bark");
            GameUtils.Delay(this, 60 / 30f, delegate
            {
                GameObject fudaiObj = ObjectManager.GetObj("Prefabs/E_fudai");
                tempObjList.Add(fudaiObj);
                fudaiObj.transform.position = new Vector3(0, 0, -1.5f);
            });
            GameUtils.Delay(this, 76.5f / 30f, delegate
            {
                AudioManager.Instance.PlaySound("fudai");
            });

            GameUtils.Delay(this, 79.5f / 30f, delegate
            {
                AudioManager.Instance.PlaySound("yuanbaobengchu",gameObject);
            });

        });
    }

    /// <summary>
    /// Routine 1. Unlike routine 2, it never starts walking by itself; walking comes only from a
    /// ground tap.
    /// </summary>
    void Action2(float delayTime)
    {
        isPlaying = true;
        ClearTempGameObject();

        GameUtils.Delay(this, delayTime, delegate
        {
            animator.Play("SIT1");
            GameObject huawaiyin2 = new GameObject();
            huawaiyin2.AddComponent<AudioSource>();
            tempObjList.Add(huawaiyin2);
            AudioManager.Instance.PlaySound("huawaiyin2", huawaiyin2);
        });

        GameUtils.Delay(this, delayTime + sit1Time, delegate
        {
            AudioManager.Instance.PlaySound("bark", gameObject, true,0,null,0.5f);
        });
        GameUtils.Delay(this, delayTime + 2, delegate 
        {
            this.isPlaying = false;
        });

        // At d + 10.432, SIT3 starts and the looping bark begun at d + 0.667 is stopped by
        // stopping this object's sounds.
        GameUtils.Delay(this, delayTime + huawaiying2Time + 1, delegate
        {
            animator.Play("SIT3");
            AudioManager.Instance.StopSound(gameObject);
        });

        GameUtils.Delay(this, delayTime + huawaiying2Time + 1 + 18 / 30f, delegate
        {
            AudioManager.Instance.PlaySound("bark");
        });


        GameUtils.Delay(this, delayTime + huawaiying2Time + 1, delegate
        {
            GameObject tianjianghongbao = ObjectManager.GetObj("Prefabs/E_tianjianghongbao");
            tempObjList.Add(tianjianghongbao);
            tianjianghongbao.transform.position = Vector3.zero;

            AudioManager.Instance.PlaySound("tianjianghongbao");
        });

        // The packet is parented with zeroed local position and angles so it sits exactly on
        // hongbaoParent. It is also kept in hongbao so StopAction can hide it and the end turn can
        // show it again.
        GameUtils.Delay(this, delayTime + huawaiying2Time + 2, delegate
        {
            GameObject hongbaochuxian = ObjectManager.GetObj("Prefabs/E_hongbaochuxian");
            tempObjList.Add(hongbaochuxian);
            hongbao = hongbaochuxian;
            hongbaochuxian.transform.SetParent(hongbaoParent);
            hongbaochuxian.transform.localEulerAngles = Vector3.zero;
            hongbaochuxian.transform.localPosition = Vector3.zero;
            AudioManager.Instance.PlaySound("tuhongbao");
        });

        // Fires at d + 10.432 + 0.6 + 2 + 1.333, about d + 14.37 s.
        GameUtils.Delay(this, delayTime + huawaiying2Time + 1 + 18 / 30f + 2 + redpacketTime, delegate
        {
            AudioManager.Instance.PlaySound("yaotouhuangnao", gameObject, true);
        });
    }

    /// <summary>
    /// Routine 2: sniffing, then walking from d + 10.624 onward. Each arrival reaches
    /// OnArriveAction3, which schedules another walk, so the cycle repeats until StopAction.
    /// </summary>
    void Action3(float delayTime)
    {
		if (CameraCtrl.Instance!=null)
		{
			relativeCamera = CameraCtrl.Instance.transform.position - this.transform.position;
		}

        isPlaying = true;
        ClearTempGameObject();

        GameUtils.Delay(this, delayTime, delegate
        {
            animator.Play("smell1");
            AudioManager.Instance.PlaySound("smell",gameObject, true);
            GameObject huawaiyin3 = new GameObject();
            huawaiyin3.AddComponent<AudioSource>();
            tempObjList.Add(huawaiyin3);
            AudioManager.Instance.PlaySound("huawaiyin3", huawaiyin3);
        });

        GameUtils.Delay(this, delayTime + 2, delegate
        {
            this.isPlaying = false;
        });

        GameUtils.Delay(this, delayTime + huawaiying3Time + 1, delegate 
        {
            this.moving = true;
            AudioManager.Instance.StopSound(gameObject);
            animator.Play("walk");
            AudioManager.Instance.PlaySound("walk", gameObject, true);
            target = RandomPos();
            // Sets moving directly without the rotatingBegin turn, so the character snaps to face
            // the new target.
            transform.forward = transform.position - target;
        });

    }

    /// <summary>
    /// Called at the start of every routine, so effects from a previous routine vanish when a new
    /// one begins.
    /// </summary>
    private void ClearTempGameObject()
    {
        for (int i = 0; i < tempObjList.Count; i++)
        {
            Destroy(tempObjList[i]);
        }
        tempObjList.Clear();
    }


    /// <summary>
    /// Only drops the list's references; it does not call Destroy on the entries.
    /// </summary>
    private void OnDestroy()
    {
        tempObjList.Clear();
    }

    /// <summary>
    /// Each frame handles, in order: the start turn, the end turn, walking, and a left-click ground
    /// tap.
    /// </summary>
    void Update()
    {
        if (rotatingBegin)
        {
            Vector3 to = transform.position - target;
            float df = Vector3.Dot(to.normalized, transform.forward.normalized);
            // Turns at most rotateSpeed × deltaTime radians per frame. At 4 rad/s and 60 fps that
            // is about 3.8° per frame.
            Vector3 v = Vector3.RotateTowards(transform.forward, to, rotateSpeed * Time.deltaTime, 0);
            transform.rotation = Quaternion.LookRotation(v);
            // A dot product of 0.99 means within about 8.1°. The remaining angle is snapped so the
            // walk heads exactly at target.
            if(df >= 0.99f)
            {
                transform.rotation = Quaternion.LookRotation(to);
                rotatingBegin = false;
                moving = true;
            }
        }

        if(rotatingEnd)
        {
            Vector3 to =transform.position - target;
            float df = Vector3.Dot(to.normalized, transform.forward.normalized);
            Vector3 v = Vector3.RotateTowards(transform.forward, to, rotateSpeed * Time.deltaTime, 0);
            transform.rotation = Quaternion.LookRotation(v);
            if (df >= 0.99f)
            {
                transform.rotation = Quaternion.LookRotation(to);
                rotatingEnd = false;
                animator.Play("bark");
                AudioManager.Instance.PlaySound("bark");
                // Shows the packet hidden by StopAction(false) when the tap began the walk.
                // Unity's overloaded null check also treats a destroyed packet as null.
                if (hongbao != null)
                {
                    hongbao.SetActive(true);
                }
            }
        }

        if (moving)
        {
            // Uses the distance from before this frame's step. At speed 1 a step is only speed ×
            // deltaTime, so in most frames the character stops short of target and the snap below
            // finishes the move.
            float df = Vector3.Distance(transform.position, target);
            if (df > 0.1f)
            {
                transform.position -= transform.forward * speed * Time.deltaTime;
            }
            // Arrival fires once the distance before this step is under 0.15, also when the walk
            // starts within 0.1 of the target or a long frame stepped past the band above 0.1.
            if (df < 0.15f)
            {
                this.transform.position = target;
                moving = false;
                OnArrive();
            }
        }

        if (Input.GetMouseButtonDown(0) && clickToggle && !UICamera.isOverUI)
        {
            Vector3 mousePos = Input.mousePosition;
            Ray ray = Camera.main.ScreenPointToRay(mousePos);
            RaycastHit hitInfo;
            int layer = LayerMask.NameToLayer("Bulutuo");
            // Only hits on the layer named Bulutuo within 10000 units count, and only when the hit
            // object is called Plane.
            if (Physics.Raycast(ray, out hitInfo,10000, 1 << layer) && hitInfo.transform.name == "Plane")
            {
                // Passing false keeps the current routine's spawned objects but cancels the
                // pending state and hides the packet.
                StopAction(false);
                this.target = new Vector3(hitInfo.point.x, 0, hitInfo.point.z);
                GameObject jiantou = ObjectManager.GetObj("Effects/E_jiantou");
                jiantou.transform.position = target;
                GameObject.Destroy(jiantou, 1);
                animator.Play("walk");
                // Walking begins only after the start turn lines up; arrival then runs OnArrive
                // for whichever routine was last picked.
                rotatingBegin = true;
            }
        }
    }

    int currentActionIndex;
    private void OnArrive()
    {
        if (currentActionIndex == 0)
        {
            OnArriveAction1();
        }
        else if (currentActionIndex == 1)
        {
            OnArriveAction2();
        }
        else
        {
            OnArriveAction3();
        }
    }
    /// <summary>
    /// Spawns the sack at the arrival point, then sets target to the camera's ground point so the
    /// end turn faces it.
    /// </summary>
    private void OnArriveAction1()
    {
        GameObject walkFudai = ObjectManager.GetObj("Prefabs/E_walkfudai");
        tempObjList.Add(walkFudai);
        walkFudai.transform.position = target;

        yuanbao yb = walkFudai.GetComponentInChildren<yuanbao>();
        if (yb != null)
        {
            // Range(1, 4) is an int range that excludes its upper bound, so the count is 1 to 3.
            yb.yuanbaocount = UnityEngine.Random.Range(1, 4);
        }

        Vector3 pos = Camera.main.transform.position;
        target = new Vector3(pos.x, 0, pos.z);
        rotatingEnd = true;
    }

    private void OnArriveAction2()
    {
        GameObject walkFudai = ObjectManager.GetObj("Prefabs/E_walkhongbao");
        tempObjList.Add(walkFudai);
        walkFudai.transform.position = target;

        yuanbao yb = walkFudai.GetComponentInChildren<yuanbao>();
        if (yb != null)
        {
            yb.yuanbaocount = UnityEngine.Random.Range(1, 4);
        }

        Vector3 pos = Camera.main.transform.position;
        target = new Vector3(pos.x, 0, pos.z);
        rotatingEnd = true;
    }


    /// <summary>
    /// Spawns up to three bursts of yuanbao. count is shared by the three callbacks, so each burst
    /// is limited by the bursts before it.
    /// </summary>
    void OnArriveAction3()
    {
        AudioManager.Instance.StopSound(gameObject);

        int count = 0;

        animator.Play("smell4");
        AudioManager.Instance.PlaySound("smell",gameObject);
       
        GameObject yb;
        // First burst: Range(0, 6) gives 0 to 5; 0 spawns nothing.
        AudioManager.Instance.PlaySound("",null, false, smell1Time, delegate 
        {
            count = UnityEngine.Random.Range(0, 6);
            if (count>0)
            {
                yb = ObjectManager.GetObj("Prefabs/E_xiuchuyuanbao");
                tempObjList.Add(yb);
                yuanbao xiuchuyuanbao = yb.GetComponentInChildren<yuanbao>();
                xiuchuyuanbao.yuanbaocount = count;
                yb.transform.position = new Vector3(yuanbaoParent.position.x, 0, yuanbaoParent.position.z);
                AudioManager.Instance.PlaySound("xiuchuyuanbao" + count);
            }
        });

        // Second burst: Range(0, 6 - count) keeps the running total at 5 or less; e.g. count 3
        // allows 0 to 2.
        AudioManager.Instance.PlaySound("",null, false, 1.717f, delegate
        {
            int count1 = UnityEngine.Random.Range(0, 6 - count);
            count = count + count1;
            if (count1 > 0)
            {
                yb = ObjectManager.GetObj("Prefabs/E_xiuchuyuanbao");
                tempObjList.Add(yb);
                yuanbao xiuchuyuanbao = yb.GetComponentInChildren<yuanbao>();
                xiuchuyuanbao.yuanbaocount = count1;
                yb.transform.position = new Vector3(yuanbaoParent.position.x, 0, yuanbaoParent.position.z);
                AudioManager.Instance.PlaySound("xiuchuyuanbao" + count1);
            }
        });

        // Third burst: if nothing has appeared yet, the range starts at 1, so at least one always
        // appears; e.g. after 2 and 1, Range(0, 3) gives 0 to 2.
        AudioManager.Instance.PlaySound("",null, false, 3.717f, delegate
        {
            int count2 = 0;
            if (count == 0)
            {
                count2 = UnityEngine.Random.Range(1, 6 - count);
            }
            else{
                count2 = UnityEngine.Random.Range(0, 6 - count);
            }

            if (count2 > 0)
            {
                yb = ObjectManager.GetObj("Prefabs/E_xiuchuyuanbao");
                tempObjList.Add(yb);
                yuanbao xiuchuyuanbao = yb.GetComponentInChildren<yuanbao>();
                xiuchuyuanbao.yuanbaocount = count2;
                yb.transform.position = new Vector3(yuanbaoParent.position.x, 0, yuanbaoParent.position.z);
                AudioManager.Instance.PlaySound("xiuchuyuanbao" + count2);
            }
        });

        GameUtils.Delay(this, 5.034f,delegate 
        {
            AudioManager.Instance.PlaySound("bark");
        });

        // Starts the next random walk about 8.8 s after arriving, continuing the routine-2 cycle.
        GameUtils.Delay(this, 8.834001f, delegate 
        {
            this.moving = true;
            animator.Play("walk");
            AudioManager.Instance.PlaySound("walk", gameObject, true);
            target = RandomPos();
            transform.forward = transform.position - target; ;
        });
    }

    /// <summary>
    /// Tries random screen points until one is more than 100 px from the last try and its ray hits
    /// a collider. The hit is flattened to y = 0.
    /// </summary>
    Vector3 RandomPos()
    {
        bool pos = true;
        int count = 0;

        int screenWidth = Screen.width;
        int screenHeight = Screen.height;
        while (pos)
        {
            count++;
            // Horizontal 1/5 to 4/5 and vertical 2/5 to 4/5 of the screen. At 1920×1080 that gives
            // x 384 to 1535 and y 432 to 863.
            int width = UnityEngine.Random.Range(screenWidth/5,screenWidth*4/5);  
            int height = UnityEngine.Random.Range(screenHeight*2 / 5, screenHeight*4/5);  

            Vector3 mouse = new Vector3(width, height, 0);
            // lastRandomPos is updated before the raycast, so a miss still moves the point the
            // next try must avoid.
            if (Vector3.Distance(mouse, lastRandomPos) > 100)
            {
                lastRandomPos = mouse;
                RaycastHit hitInfo;

                if (Physics.Raycast(Camera.main.ScreenPointToRay(mouse), out hitInfo))
                {
                    return new Vector3(hitInfo.point.x, 0, hitInfo.point.z);
                }
                else
                {
                    Debug.LogError("something error!");
                }
            }
        }

        return Vector3.zero;
    }

    /// <summary>
    /// Clears every motion flag and stops this component's coroutines and all AudioManager sounds.
    /// </summary>
    private void StopAction(bool clear = true)
    {
        moving = false;
        isPlaying = false;
        rotatingBegin = false;
        rotatingEnd = false;
        StopAllCoroutines();

        // Requires an AudioSource on this object.
        GetComponent<AudioSource>().Stop();

        if (AudioManager.Instance != null)
        {
            AudioManager.Instance.StopAll();
        }

        if (hongbao != null)
        {
            hongbao.SetActive(false);
        }

        // The tap-to-walk path passes false so spawned objects stay; clicks and disabling use the
        // default and destroy them.
        if (clear)
        {
            ClearTempGameObject();
        }
    }
}
