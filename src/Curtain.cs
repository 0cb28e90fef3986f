/*
 * Serializable data that pairs a CurtainSetUp with max and min force and randomness vectors.
 */
using UnityEngine;

[System.Serializable]
public class Curtain {

	public CurtainSetUp curtainSetUp;
	public Vector3 forceMax;
	public Vector3 forceMin;
	public Vector3 randMax;
	public Vector3 randMin;

}
