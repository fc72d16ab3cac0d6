/*
 * Drives the player boat in scene 2 on top of BaseBoatController. FixedUpdate pushes the boat
 * along its right axis from the static UserInput factor and sets the wave and smoke emission rates
 * through reflection. It also picks the engine sound for the current throttle band and, while
 * onSky, applies torque that keeps the hull tilt near ±25°. Update scales the propeller Animator
 * from throttle and Speed. Collision and trigger callbacks keep onSky current, and onSky blocks
 * the push force while airborne. Scene2Manager calls SetFeiyuStatus, SetWaveFX and
 * SetBoatCanSpawnWater.
 */
using UnityEngine;
/// <summary>
/// 船体控制脚本
/// </summary>
public class Scene2Boat : BaseBoatController {
    /// <summary>
    /// 飞鱼Animator
    /// </summary>
    [Tooltip("飞鱼Animator")]
    public BaseAnimalAnimation feiyu;
    /// <summary>
    /// Second wave effect, switched together with the inherited waveFX and given its own emission
    /// formula in FixedUpdate.
    /// </summary>
    public ParticleSystem waveFX2;
    /// <summary>
    /// 是否可以喷水
    /// </summary>
    [Tooltip("是否可以喷水")]
    public bool canSpawnWater;
    /// <summary>
    /// 喷水粒子发射组件
    /// </summary>
    [Tooltip("喷水粒子发射组件")]
    public GameObject particleSpawner;

    public Animator luoxuanjiang;

    /// <summary>
    /// Set when the hull leaves the "Guidao" collider; cleared by any collision, by staying inside
    /// "WaterPlane", or by Scene2Manager after the railway.
    /// </summary>
    public bool onSky = false;

    /// <summary>
    /// Never cleared in this class, so type 0 moves the fish onto the boat at most once per
    /// instance.
    /// </summary>
    bool onBoatFlag = false;
    // Use this for initialization
    void Start() {
        // This Start hides the base one, so the base setup only runs through this explicit call.
        base.Start();
    }

    /// <summary> 设置飞鱼的状态
    /// 
    /// </summary>
    public void SetFeiyuStatus(int type)
    {
        if (feiyu == null)
            return;
        // The renderer is switched on before the type check, so even a repeated or unknown type
        // makes the fish visible.
        feiyu.GetComponent<MeshRenderer> ().enabled = true;
        // 登上船
        if (type == 0) {
            if (onBoatFlag)
                return;
            if (null != feiyu )
				feiyu.MoveToBoat ();

            onBoatFlag = true;
        }
        else if(type == 1)
        {
            // 离开船
            if (null != feiyu)
                feiyu.MoveAwayFromBoat();
        }
    }

    public void SetWaveFX(bool active)
    {
        if (active) {
            waveFX.gameObject.SetActive(true);
            waveFX2.gameObject.SetActive(true);
        } else {
            waveFX.gameObject.SetActive(false);
            waveFX2.gameObject.SetActive(false);
        }
    }

    protected new void FixedUpdate()
    {
        #region 外部力方式,驱动船体
        // Example: horizontalFactor 0.5 and acceleration 1.5 give a force of 0.75 along
        // transform.right at enginePos; no force is added once |velocity.x| reaches moveSpeed or
        // while airborne.
        if (Mathf.Abs(iv.velocity.x) < moveSpeed && canMove && !onSky)
        {
            // 水平速度小于最大速度的情况下,给船体施加一个沿船头方向的外力,大小为hf*a
            iv.AddForceAtPosition((transform.right * UserInput.horizontalFactor) * acceleration, enginePos.position);
        }
        #endregion

        #region 修改建立参数
        // The PropertyInfo is taken from the emission module type, so any of the three systems
        // may be unassigned; it is reused for waveFX2 and smokeFX because all three share that type.
        var emission = typeof(ParticleSystem.EmissionModule);
        // 回去rateOverTime属性的反射
        var prop = emission.GetProperty("rateOverTime");
        // Front spray rate is |clampFactor| × 10 only while accelerating forward, 0 when the boat
        // can't move, and 40 on enterWater. Rates under 10 are then dropped: clampFactor 0.8 gives
        // 8 and then 0, while enterWater's 40 survives because the cutoff runs last.
        if (waveFX != null)
        {
            // 仅在正向加速时喷雾
            float emitValue = accelerationDirection == 1 ? Mathf.Abs(UserInput.clampFactor) * 10 : 0;
            if (!canMove) { emitValue = 0; };
            if (enterWater) { emitValue = 40.0f; }
            if (emitValue < 10) { emitValue = 0; }
            ParticleSystem.MinMaxCurve curvRate = new ParticleSystem.MinMaxCurve(emitValue);
            prop.SetValue(waveFX.emission, curvRate, null);
        }

        // No cutoff here: horizontalFactor 0.5 gives 20 particles per second, and enterWater still
        // forces 40.
        if (waveFX2 != null)
        {
            float emitValue = accelerationDirection == 1 ? Mathf.Abs(UserInput.horizontalFactor) * 40 : 0;
            if (!canMove) { emitValue = 0; };
            if (enterWater) { emitValue = 40.0f; }
            ParticleSystem.MinMaxCurve curvRate = new ParticleSystem.MinMaxCurve(emitValue);
            prop.SetValue(waveFX2.emission, curvRate, null);
        }

        // Smoke keeps a floor of 3 while moving forward, so horizontalFactor 0.5 gives 6.5;
        // enterWater does not affect it.
        if (smokeFX != null)
        {
            float emitValue = accelerationDirection == 1 ? Mathf.Abs(UserInput.horizontalFactor) * 7 + 3 : 0;
            if (!canMove) { emitValue = 0; };
            ParticleSystem.MinMaxCurve curvRate = new ParticleSystem.MinMaxCurve(emitValue);
            prop.SetValue(smokeFX.emission, curvRate, null);
        }
        #endregion

        // ================ 音效 ================
        if (canMove) 
            ClampBoatRotation();
        

        // Engine sound bands: strictly between 0.1 and 1, power-up or power-down plays by
        // comparison with last step's value, and an equal value only stops idle and high speed.
        // Below 0.1 idle loops, and exactly 1 loops high speed. Exactly 0.1 matches no band and
        // leaves the sounds as they were.
        if (Mathf.Abs(UserInput.horizontalFactor) > 0.1f && Mathf.Abs(UserInput.horizontalFactor) < 1.0f)
        {
            App.MgrAudio.DestroyAudio("player_boat_high_speed");
            App.MgrAudio.DestroyAudio("player_boat_idle");
            if (Mathf.Abs(UserInput.horizontalFactor) > Mathf.Abs(oldHorizontalFactor))
            {
                App.MgrAudio.Play("player_boat_power_up");
            }
            else if (Mathf.Abs(UserInput.horizontalFactor) < Mathf.Abs(oldHorizontalFactor))
            {
                App.MgrAudio.Play("player_boat_power_down");
            }
        }
        else if (Mathf.Abs(UserInput.horizontalFactor) < 0.1f)
        {
            App.MgrAudio.DestroyAudio("player_boat_high_speed");
            App.MgrAudio.DestroyAudio("player_boat_power_up");
            App.MgrAudio.DestroyAudio("player_boat_power_down");
            App.MgrAudio.Play("player_boat_idle", true);
        }
        else if (Mathf.Abs(UserInput.horizontalFactor) == 1.0f)
        {
            App.MgrAudio.DestroyAudio("player_boat_idle");
            App.MgrAudio.DestroyAudio("player_boat_power_up");
            App.MgrAudio.DestroyAudio("player_boat_power_down");
            App.MgrAudio.Play("player_boat_high_speed", true);
        }
        // Stored after the comparison, so the next physics step compares against this one.
        oldHorizontalFactor = UserInput.horizontalFactor;

        // The tilt correction below only runs in the air.
        if (!onSky)
            return;

        // Euler z lies in 0–360, so 180–335 is a tilt beyond −25° and gets positive torque, while
        // 25–180 is a tilt beyond +25° and gets negative torque.
        if (transform.rotation.eulerAngles.z < 335f && transform.rotation.eulerAngles.z > 180)
        {
            iv.AddTorque(Vector3.forward);
        }

        if (transform.rotation.eulerAngles.z < 180 && transform.rotation.eulerAngles.z > 25)
        {
            iv.AddTorque(-Vector3.forward);
        }
    }


    void Update()
    {
        // Example: horizontalFactor 0.3 and Speed 2.1 give 0.3 + 0.3 = 0.6; sums above 1 are
        // clamped to 1, and sums up to 0.1 stop the propeller.
        if (Mathf.Abs(UserInput.horizontalFactor) + Mathf.Abs(Speed) / 7f > 0.1f)
        {
            luoxuanjiang.speed = Mathf.Clamp(Mathf.Abs(UserInput.horizontalFactor) + Mathf.Abs(Speed) / 7f, 0, 1);

        }
        else
        {
            luoxuanjiang.speed = 0f;
        }
    }

    /// <summary>
    /// 设置船体是否可以喷水
    /// </summary>
    /// <param name="canSpawn">是否可以喷水</param>
    public void SetBoatCanSpawnWater(bool canSpawn)
    {
        if (canSpawn)
        {
            particleSpawner.SetActive(true);
        }
        else if (!canSpawn)
        {
            particleSpawner.SetActive(false);
        }
    }


    void OnCollisionStay(Collision collision)
    {
        // Any contact clears onSky, including contact with the rail itself.
        onSky = false;
        return;
    }

    void OnCollisionExit(Collision collision)
    {
        // Only leaving the object named "Guidao" marks the boat as airborne; leaving other
        // colliders does not.
        if (collision.transform.name == "Guidao")
        {
            onSky = true;
        }
    }

    void OnTriggerStay(Collider other)
    {
        if (other.name == "WaterPlane")
        {
            onSky = false;
        }
    }
}
