using UnityEngine;

/// <summary>
/// Casts through the water world across this object. A fire that the water reaches goes out: the
/// object is destroyed.
/// </summary>
public class FireRayCaster : MonoBehaviour
{
    protected LPManager lpman;
    protected LPRayCastHit[] hits = new LPRayCastHit[0];

    [Tooltip("射线的半长")]
    public float halfHeight = 1f;

    void Start()
    {
        lpman = FindObjectOfType<LPManager>();
    }

    void Update()
    {
        RaycastWorld();
        if (hits.Length > 0)
        {
            Destroy(gameObject);
        }
    }

    /// <summary>
    /// Fills hits with the water particles on a vertical segment through this object.
    /// </summary>
    protected void RaycastWorld()
    {
        if (lpman == null)
        {
            hits = new LPRayCastHit[0];
            return;
        }
        Vector3 half = Vector3.up * halfHeight;
        hits = lpman.RayCast(transform.position - half, transform.position + half);
    }
}
