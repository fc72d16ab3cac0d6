/*
 * Each frame casts rays into the particle world; any particle hit asks the status singleton to
 * play Fennu, which applies its own cooldown.
 */
using UnityEngine;

/// <summary>
/// 伏击龙射线投射
/// </summary>
public class FujielongRayCaster : FireRayCaster {

	private void Update() {
		RaycastWorld();
		for (int i = 0; i < hits.Length; i++)
		{
			if (hits[i].WhatDidIHit == LPRayCastHitType.LPParticle)
			{
				FujielongStatus._instance.PlayFennuAnimator();
			}
		}
	}

	// Use this for initialization
	void Start () {
		lpman = FindObjectOfType<LPManager>();
	}
}
