// Stand-in for the liquid physics plug-in, which is a physics engine and is not rebuilt: water
// particles fly under gravity from a spawner with the velocity of the group box beside it and
// expire; a ray cast through the manager reports the particles on a segment.
using System.Collections.Generic;
using UnityEngine;

public enum LPRayCastHitType { LPParticle }

public struct LPRayCastHit
{
    public LPRayCastHitType WhatDidIHit;
    public Vector3 Position;
}

public class LPManager : MonoBehaviour
{
    public float particleLifetime = 3f, particleRadius = 0.3f;
    internal readonly List<(Vector3 pos, Vector3 vel, float age)> particles = new List<(Vector3, Vector3, float)>();

    public int ParticleCount => particles.Count;

    void FixedUpdate()
    {
        float dt = Time.fixedDeltaTime;
        for (int i = particles.Count - 1; i >= 0; i--)
        {
            var (pos, vel, age) = particles[i];
            vel += Physics.gravity * dt;
            if (age + dt > particleLifetime) particles.RemoveAt(i);
            else particles[i] = (pos + vel * dt, vel, age + dt);
        }
    }

    /// <summary>The particles within particleRadius of the segment from one point to the other.</summary>
    public LPRayCastHit[] RayCast(Vector3 from, Vector3 to)
    {
        var hits = new List<LPRayCastHit>();
        Vector2 a = from, ab = (Vector2)to - a;
        foreach (var (pos, _, _) in particles)
        {
            float t = ab.magnitude < 1e-6f ? 0 : Mathf.Clamp01(Vector2.Dot((Vector2)pos - a, ab) / Vector2.Dot(ab, ab));
            if (Vector2.Distance(a + ab * t, pos) <= particleRadius)
                hits.Add(new LPRayCastHit { WhatDidIHit = LPRayCastHitType.LPParticle, Position = pos });
        }
        return hits.ToArray();
    }
}

public class LPParticleGroupBox : MonoBehaviour
{
    public Vector2 LinearVelocity = new Vector2(10, 0);
}

public class LPSpawner : MonoBehaviour
{
    public float spawnInterval = 0.05f;
    public bool spawnOnStart;
    bool spawning;
    float next;

    void Start() { spawning |= spawnOnStart; }

    public void StartSpawning() { spawning = true; }
    public void StopSpawning() { spawning = false; }

    void FixedUpdate()
    {
        if (!spawning || Time.time < next) return;
        next = Time.time + spawnInterval;
        var manager = FindObjectOfType<LPManager>();
        var box = GetComponent<LPParticleGroupBox>();
        if (manager != null)
            manager.particles.Add((transform.position, box != null ? (Vector3)box.LinearVelocity : Vector3.zero, 0f));
    }
}

public class LPParticleSpawner : LPSpawner { }
