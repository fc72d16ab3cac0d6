/*
 * A 2D-physics version of the boat. It caches a Rigidbody2D in Awake, then each LateUpdate applies
 * capped thrust, sets wave and smoke emission through reflection, and clamps rotation. Tilt
 * correction runs only while onSky is set; contact callbacks clear it while touching anything and
 * set it on leaving.
 */
using UnityEngine;
using System.Reflection;

public class Scene5Boat_collider2D : BaseBoatController
{
	bool onSky;
	Rigidbody2D rig;

	void Awake()
	{
		rig = GetComponent<Rigidbody2D>();
	}

	void LateUpdate()
	{
		if (Mathf.Abs(rig.velocity.x) < moveSpeed && canMove)
		{
			rig.AddForceAtPosition(transform.right * UserInput.horizontalFactor * acceleration,
				enginePos.position);
		}

		System.Type emissionModule = typeof(ParticleSystem.EmissionModule);
		PropertyInfo rateOverTimeProperty = emissionModule.GetProperty("rateOverTime");
		if (waveFX!=null)
		{
			// The wave rate is 40 × |input| with no floor, so an input of 0.5 gives 20.
			float val2 = accelerationDirection == 1 ? Mathf.Abs(UserInput.horizontalFactor) * 40 : 0;
			if (!canMove)
				val2 = 0;
            ParticleSystem.MinMaxCurve curver = new ParticleSystem.MinMaxCurve(val2);
			rateOverTimeProperty.SetValue(waveFX.emission, curver, null);
		}

        if (smokeFX != null)
        {
            float valSmoke = accelerationDirection == 1 ? Mathf.Abs(UserInput.horizontalFactor) * 7 + 3 : 0;
            if (!canMove)
                valSmoke = 0;
			
			ParticleSystem.MinMaxCurve curver = new ParticleSystem.MinMaxCurve(valSmoke);
			rateOverTimeProperty.SetValue(smokeFX.emission, curver, null);
        }

        if (canMove)
        {
            ClampBoatRotation();
        }

        // Grounded boats skip the tilt correction below.
        if (!onSky)
        {
            return;
        }

		if (this.transform.rotation.eulerAngles.z < 335)
		{
			if (this.transform.rotation.eulerAngles.z > 180)
			{
				// Uses the same angle bands as the 3D version: +1 torque between 180 and 335, −1
				// between 25 and 180.
				rig.AddTorque(1);
			}
		}

		if (this.transform.rotation.eulerAngles.z < 180)
		{
			if (this.transform.rotation.eulerAngles.z > 25)
			{
				rig.AddTorque(-1);
			}
		}	
	}

	protected void AddRandomForce()
	{
		// A random vertical force in ±exploreForce; an exploreForce of 3 gives −3..3.
		rig.AddForce(Vector3.up * Random.Range(-1f, 1f) * exploreForce);
	}
	/// <summary>
	/// The 2D body's contacts: touching anything counts as grounded, leaving it as in the air.
	/// </summary>
	void OnCollisionStay2D(Collision2D collision)
	{
		onSky = false;
	}

	void OnCollisionExit2D(Collision2D collision)
    {
        // Leaving any contact marks the boat airborne.
        onSky = true;
    }
}
