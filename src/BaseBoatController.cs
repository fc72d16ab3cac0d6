/*
 * Drives a physics boat from the shared UserInput factors and keeps its particles and tilt in step
 * with that input. Awake caches the Rigidbody, and Start schedules a random vertical nudge every
 * second beginning after 1 s. FixedUpdate pushes the boat sideways, sets the wave and smoke
 * emission rates and, while canMove is set, tilts the hull. MakeWaveFX briefly forces full wave
 * emission, MakeBoatHorizontal tweens the hull level and then clears UserInput.clampFactor, and
 * CreateCollectedFX shows a shrinking sprite at collectionFXPos.
 */
using UnityEngine;
using DG.Tweening;

public class BaseBoatController : MonoBehaviour
{
    [Tooltip("幼年霸王龙")]
    public Animator player;
    [Tooltip("在该位置施加力")]
    public Transform enginePos;
    [Tooltip("道具收集特效产生的位置")]
    public Transform collectionFXPos;
    [Tooltip("收集特效图片")]
    public Sprite collectionFXSprite;

    [Tooltip("船下方起泡粒子")]
    public ParticleSystem waveFX;
    [Tooltip("船顶烟斗粒子")]
    public ParticleSystem smokeFX;

    //粒子和音效
    [HideInInspector]
    public bool reduceTheWaveBubble;
    protected int hitNum = 0;
    public bool enterWater = false;
    protected float oldHorizontalFactor = 0;

    private bool isRotate = false;
    private float boatRotateZ;

    [Tooltip("加速度")]
    public float acceleration = 0.3f;
    [Tooltip("移动速度")]
    public float moveSpeed = 8;
    [Tooltip("上下浮动的力")]
    public float exploreForce = 3;
    [Tooltip("默认1，船的倾斜方向")]
    public int accelerationDirection = 1;
    [Tooltip("自动修正船的角度")]
    public bool autoFixBoatRotate = true;

    public bool canMove = true;

    protected Rigidbody iv;

    public float Speed
    {
        get
        {
            return iv.velocity.x;
        }
    }

    protected void Awake()
    {
        iv = GetComponent<Rigidbody>();
    }

    protected void Start()
    {
        InvokeRepeating("AddRandomForce", 1, 1);
    }

    protected void FixedUpdate()
    {
        //给船施加横向的力
        if (Mathf.Abs(iv.velocity.x) < moveSpeed && canMove)
        {
            // Force is added only while horizontal speed is below moveSpeed, which caps the speed
            // without braking. Because it is applied at enginePos and not at the centre of mass,
            // it also gives the hull some torque.
            iv.AddForceAtPosition(transform.right * UserInput.horizontalFactor * acceleration, enginePos.position);
        }

        //修改船下面水粒子效果
        System.Type t = typeof(ParticleSystem.EmissionModule);
        var rate = t.GetProperty("rateOverTime");

        if (waveFX != null )
        {
            // Example: a horizontalFactor of 0.5 gives 20 particles per second. A rate below 1 (a
            // factor under 0.025) or a stopped boat drops to 0, and enterWater overrides both with
            // 40.
            float newRate = accelerationDirection == 1 ? Mathf.Abs(UserInput.horizontalFactor) * 40 : 0;
            
            if (!canMove || newRate < 1)
            {
                newRate = 0;
            }

            if (enterWater)
            {
                newRate = 40;
            }

            var newValue = new ParticleSystem.MinMaxCurve(newRate);
            // The rate is written into the module's rateOverTime property by reflection, using the
            // PropertyInfo looked up above for both systems.
            rate.SetValue(waveFX.emission, newValue, null);
        }

        //修改船上烟斗粒子效果
        if (smokeFX != null)
        {
            // Smoke idles at 3 and reaches 6 at full input, and a boat whose accelerationDirection
            // is not 1 emits none.
            float newRate = accelerationDirection == 1 ? Mathf.Abs(UserInput.horizontalFactor) * 3 + 3 : 0;

            if (!canMove)
            {
                newRate = 0;
            }

            var newValue = new ParticleSystem.MinMaxCurve(newRate);
            rate.SetValue(smokeFX.emission, newValue, null);
        }

        if (canMove)
        {
            ClampBoatRotation();
        }
    }

    public void MakeWaveFX(float duration)
    {
        StartCoroutine(MakeWaveFx(duration));
    }

    System.Collections.IEnumerator MakeWaveFx(float duration)
    {
        enterWater = true;
        yield return new WaitForSeconds(duration);
        enterWater = false;
    }

    public void SetWaveFX(bool active)
    {
        if (active)
        {
            waveFX.gameObject.SetActive(true);
        }
        else
        {
            waveFX.gameObject.SetActive(false);
        }
    }

    public void MakeBoatHorizontal()
    {
        transform.DOLocalRotate(Vector3.zero, 0.5f).SetEase(Ease.Linear).OnComplete(() =>
        {
            UserInput.clampFactor = 0f;
            autoFixBoatRotate = true;
        });
    }

    //船按钮松开后倾斜度与按下时间成比例
    //其中倾斜角度固定正负方向
    protected void ClampBoatRotation()
    {
        if (!autoFixBoatRotate)
        {
            return;
        }

        if (UserInput.clampFactor > 0f)
        {
            // Tilt grows with the cube of clampFactor: 2 gives 8/8 = 1 degree, 4 gives 64/8 = 8
            // degrees, and higher values stay at 8. accelerationDirection then sets the sign.
            boatRotateZ = Mathf.Clamp(Mathf.Pow(UserInput.clampFactor, 3) / 8, 0, 8);
            transform.rotation = Quaternion.Euler(new Vector3(0, 0, boatRotateZ * accelerationDirection));
        }
        else if (UserInput.clampFactor <= 0f)
        {
            transform.rotation = Quaternion.Euler(new Vector3(0, 0, 0));
        }
    }

    //给船施加随机力
    protected void AddRandomForce()
    {
        // Random.Range(-1f, 1) returns a float, so the push can be anything between -exploreForce
        // and +exploreForce, which is up to 3 either way with the default.
        iv.AddForce(Vector3.up * Random.Range(-1f, 1) * exploreForce);
    }

    //收集道具时创建特效
    public void CreateCollectedFX()
    {
        GameObject fx = new GameObject("FX");
        fx.transform.SetParent(collectionFXPos);

        fx.transform.localPosition = Vector3.zero;
        fx.AddComponent<SpriteRenderer>().sprite = collectionFXSprite;
        fx.GetComponent<SpriteRenderer>().sortingOrder = 130;

        fx.transform.DOScale(0, 0.5f).OnComplete(() =>
        {
            Destroy(fx);
        });
    }
}
