/*
 * Aims and runs a particle spray from finger events. A finger-down on or right of a marker point
 * starts the spawner and a 15-frame coroutine that steers toward the touch. Dragging keeps
 * steering, and finger-up stops the sound and, once finger 0 is up, the spawner. Each aim step
 * places ParticleTarget at the touch's world point plus up-and-right offsets that grow with
 * distance from (width/2, height/3). It then points the group box's velocity at that target and
 * eases the parent's z rotation toward that direction. mIsDownFinger links the three handlers.
 */
using UnityEngine;
using System.Collections;

public class WaterControl : MonoBehaviour
{
    public GameObject ParticleTarget;
    public float offset = 5f;

    private LPSpawner WaterSpwaner;
    public Camera TrsCamera;
    private LPParticleGroupBox WaterParticleGroupBox;

    private float timer = 0f;
    private int ToFireTime;

    private bool mIsDownFinger = false;
    private Vector2 mScreenPos;
    private GameObject mGo;
    private bool isWideScreen = false;
    void Awake()
    {
        // Only screens wider than 2:1 use the wide-screen constants; exactly 2:1 counts as normal.
        isWideScreen = (float)Screen.width / Screen.height > 2f ? true : false;
        WaterParticleGroupBox = GetComponent<LPParticleGroupBox>();
        WaterSpwaner = GetComponent<LPSpawner>();
        // The marker sits one unit right of this object, under the grandparent so the rotating
        // parent does not carry it; this needs a grandparent transform.
        mGo = new GameObject("mGo");
        mGo.transform.position = transform.position + Vector3.right;
        mGo.transform.parent = transform.parent.parent;
    }

    void OnFingerDown(FingerEvent gesture)
    {
        // A second finger-down is ignored until OnFingerUp resets this flag, which is set only
        // when the spray starts.
        if (mIsDownFinger)
        {
            return;
        }
        timer = 0f;
        // Integer range, so 2 to 5.
        ToFireTime = Random.Range(2, 6);

        Vector2 dialog_pos;

        dialog_pos = TrsCamera.WorldToScreenPoint(mGo.transform.position);
        // The boundary is 100 px left of the marker's screen x: with the marker at x = 500, a
        // touch at 401 starts the spray and one at 400 does not.
        if (FingerGestures.GetFinger(0).Position.x > dialog_pos.x - 100f)
        {
            mIsDownFinger = true;
            WaterSpwaner.StartSpawning();

            StartCoroutine(OnFingerTouch(gesture.Position));
        }
    }

    IEnumerator OnFingerTouch(Vector3 touchPos)
    {

        App.MgrAudio.Play("spray_water_start", false, 1f, 1f);
        // The looping clip is delayed 0.254 s behind the start clip.
        App.MgrAudio.Play("spray_water", true, 1f, 1f).PlayDelayed(0.254f);

        // touchPos is fixed, so each step recomputes the same target and only the parent's
        // rotation moves, 10% of the remaining angle per frame.
        for (int i = 0; i < 15; i++)
        {
            Vector3 targetpostoWorld = Camera.main.ScreenToWorldPoint(new Vector3(touchPos.x,
            touchPos.y,
            10));

            float rate;
            if (!isWideScreen)
            {
                // rate is 1 on a 2048-px-wide screen; on a 2048×1536 screen, a touch 200 px right
                // of centre and 100 px above a third of the height gives up = 0.5 + 1.0 = 1.5 and
                // right = 1.0 + 0.5 = 1.5 world units.
                rate = 2048 / (float)Screen.width;
                ParticleTarget.transform.position = targetpostoWorld + (Vector3.up * (Mathf.Abs(touchPos.y - Screen.height / 3f) / 1000f * 5f * rate)) + (Vector3.up * (Mathf.Abs(touchPos.x - Screen.width / 2f) / 1000f * 5f * rate)) + (Vector3.right * (Mathf.Abs(touchPos.x - Screen.width / 2f) / 1000f * 5f * rate)) + (Vector3.right * (Mathf.Abs(touchPos.y - Screen.height / 3f) / 1000f * 5f * rate));
            }
            else
            {
                rate = 2436 / (float)Screen.width;
                // The wide-screen branch scales by 2436/width and uses a factor of 7 instead of 5
                // for every term except the horizontal-distance push to the right.
                ParticleTarget.transform.position = targetpostoWorld + (Vector3.up * (Mathf.Abs(touchPos.y - Screen.height / 3f) / 1000f * 7f * rate)) + (Vector3.up * (Mathf.Abs(touchPos.x - Screen.width / 2f) / 1000f * 7f * rate)) + (Vector3.right * (Mathf.Abs(touchPos.x - Screen.width / 2f) / 1000f * 5f * rate)) + (Vector3.right * (Mathf.Abs(touchPos.y - Screen.height / 3f) / 1000f * 7f * rate));
            }

            // The water leaves toward the target, at the group box's speed.
            WaterParticleGroupBox.LinearVelocity = ((Vector2)(ParticleTarget.transform.position - transform.position)).normalized * WaterParticleGroupBox.LinearVelocity.magnitude;

            // Vector2.Angle is unsigned, 0–180°; only down-and-right velocities are negated, so
            // (-1, -1) stays at +135°.
            float angle = Vector2.Angle(new Vector2(WaterParticleGroupBox.LinearVelocity.x, WaterParticleGroupBox.LinearVelocity.y), new Vector2(1f, 0f));
            if (WaterParticleGroupBox.LinearVelocity.y < 0f & WaterParticleGroupBox.LinearVelocity.x > 0f)
            {
                angle = -angle;
            }

            // LerpAngle takes the short way around 360°.
            float tmpZ = Mathf.LerpAngle(transform.parent.localEulerAngles.z, angle, 0.1f);
            transform.parent.localEulerAngles = new Vector3(0f, 0f, tmpZ);

            yield return null;
        }
    }

    void OnFingerUp(FingerEvent figerEvent)
    {
        App.MgrAudio.DestroyAudio("spray_water_start", 0f, false);
        App.MgrAudio.DestroyAudio("spray_water", 0f, false);
        App.MgrAudio.Play("spray_water_stop", false, 1f, 1f);

        // Sound stops on any lift, but the spray and the flag reset only when finger 0 is no
        // longer down.
        if (!FingerGestures.GetFinger(0).IsDown)
        {
            mIsDownFinger = false;
            WaterSpwaner.StopSpawning();
        }

    }

    public void OnDrag(DragGesture gesture)
    {
        if (mIsDownFinger)
        {

            timer += Time.deltaTime;
            // timer resets after passing ToFireTime and a new limit of 5–10 s is drawn.
            if (timer > ToFireTime)
            {
                timer = 0f;
                ToFireTime = Random.Range(5, 11);
            }

            Vector2 dialog_pos;

            dialog_pos = TrsCamera.WorldToScreenPoint(mGo.transform.position);
            // Uses >=, unlike the > at finger-down, so a touch exactly on the boundary keeps
            // steering but cannot start the spray.
            if (gesture.Fingers[0].Position.x >= dialog_pos.x - 100f)
            {
                Vector3 targetpostoWorld = Camera.main.ScreenToWorldPoint(new Vector3(gesture.Fingers[0].Position.x, gesture.Fingers[0].Position.y, 10));
                float rate;

                if (!isWideScreen)
                {
                    rate = 2048f / (float)Screen.width;
                    // The target point comes from finger 0, while the offsets use
                    // gesture.Position.
                    ParticleTarget.transform.position = targetpostoWorld + (Vector3.up * (Mathf.Abs(gesture.Position.y - Screen.height / 3f) / 1000f * 5f * rate)) + (Vector3.up * (Mathf.Abs(gesture.Position.x - Screen.width / 2f) / 1000f * 5f * rate)) + (Vector3.right * (Mathf.Abs(gesture.Position.x - Screen.width / 2f) / 1000f * 5f * rate)) + (Vector3.right * (Mathf.Abs(gesture.Position.y - Screen.height / 3f) / 1000f * 5f * rate));
                }
                else
                {
                    rate = 2436f / Screen.width;
                    // Unlike finger-down, these wide-screen offsets use fixed factors of 7.5, 6, 5
                    // and 7 per 1000 px with no width scaling.
                    ParticleTarget.transform.position = targetpostoWorld + (Vector3.up * (Mathf.Abs(gesture.Position.y - Screen.height / 3f) / 1000f * 7.5f)) + (Vector3.up * (Mathf.Abs(gesture.Position.x - Screen.width / 2f) / 1000f * 6f)) + (Vector3.right * (Mathf.Abs(gesture.Position.x - Screen.width / 2f) / 1000f * 5f)) + (Vector3.right * (Mathf.Abs(gesture.Position.y - Screen.height / 3f) / 1000f * 7f));
                }

                WaterParticleGroupBox.LinearVelocity = ((Vector2)(ParticleTarget.transform.position - transform.position)).normalized * WaterParticleGroupBox.LinearVelocity.magnitude;
                float angle = Vector2.Angle(new Vector2(WaterParticleGroupBox.LinearVelocity.x, WaterParticleGroupBox.LinearVelocity.y), new Vector2(1f, 0f));
                if (WaterParticleGroupBox.LinearVelocity.y < 0f & WaterParticleGroupBox.LinearVelocity.x > 0f)
                {
                    angle = -angle;
                }

                float tmpZ = Mathf.LerpAngle(transform.parent.localEulerAngles.z, angle, 0.1f);
                // Each drag call eases the parent 10% toward the aim, so the turning speed follows
                // the rate of drag events.
                transform.parent.localEulerAngles = new Vector3(0f, 0f, tmpZ);
            }
        }
    }
}
