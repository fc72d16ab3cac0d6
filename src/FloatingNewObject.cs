using UnityEngine;

/// <summary>
/// Buoyancy: keeps the Rigidbody afloat on the level's water. The larger floatingArea.y, the
/// higher it floats: it settles with its centre floatingArea.y / 10 above the surface.
/// </summary>
[RequireComponent(typeof(Rigidbody))]
public class FloatingNewObject : MonoBehaviour
{
    public Vector3 floatingArea = new Vector3(4f, 4.97f, 1f);
    [Tooltip("浮力的弹性")]
    public float stiffness = 20f;
    [Tooltip("上下运动的阻尼")]
    public float damping = 9f;

    private Rigidbody body;
    private WaterTester water;

    void Start()
    {
        body = GetComponent<Rigidbody>();
        water = FindObjectOfType<WaterTester>();
    }

    void FixedUpdate()
    {
        if (water == null || body.isKinematic)
            return;
        float depth = water.SurfaceY + floatingArea.y / 10f - transform.position.y;
        if (depth <= 0)
            return;
        // Deeper than two units counts as fully under water.
        depth = Mathf.Min(depth, 2f);
        float lift = -Physics.gravity.y + depth * stiffness - body.velocity.y * damping;
        body.AddForce(Vector3.up * lift * body.mass);
    }
}
