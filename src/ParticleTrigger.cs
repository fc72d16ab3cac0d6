/*
 * Each particle collision reported here shakes the linked boat's body.
 */
using UnityEngine;

public class ParticleTrigger : MonoBehaviour
{
    public Scene6Boat boat;

    private void OnParticleCollision(GameObject other)
    {
        boat.ShakeBoatBody();
    }
}
