/*
 * Sways the object by easing its local x and z angles toward a random tilt that is picked again
 * every changeFrequency seconds, after a strong initial torque; Start also sorts child hinge
 * joints into three lists by name.
 */
using UnityEngine;
using System.Collections.Generic;

public class ChandelierController : MonoBehaviour 
{
	public float speed;
	public float rotBound;

	public float changeFrequency;

	private Vector3 home;
	private Vector3 target;
	private Vector3 current;
	
	public List<HingeJoint> beads = new List<HingeJoint>();
	public List<HingeJoint> gems = new List<HingeJoint>();
	public List<HingeJoint> remains = new List<HingeJoint>();

	// Use this for initialization
	void Start () 
	{
		home = transform.position;
		current = home;
		// The first target is set 0.1 seconds in, so until then the target is zero and the object
		// eases toward level.
		InvokeRepeating ("SetNewTargetRotation", 0.1f, changeFrequency);
		GetComponent<Rigidbody>().AddTorque ((Vector3.forward * 10000000.0f));

		HingeJoint[] joints = GetComponentsInChildren<HingeJoint>();
		foreach(HingeJoint j in joints)
		{
			if(j.transform.name.Contains ("beads"))
			{
				beads.Add (j);
			}
			else if(j.transform.name.Contains("pyramid"))
			{
				gems.Add (j);
			}
			else
			{
				remains.Add(j);
			}
		}
	}
	
	// Update is called once per frame
	void Update () 
	{
		// LerpAngle takes the shorter way around, so a reading of 350 degrees eases toward a
		// target of -5 without a full spin.
		current.x = Mathf.LerpAngle(transform.localEulerAngles.x, target.x, speed * Time.deltaTime);
		current.y = 0.0f;
		current.z = Mathf.LerpAngle(transform.localEulerAngles.z, target.z, speed * Time.deltaTime);
		transform.localEulerAngles = current;
	}
	
	void SetNewTargetRotation()
	{
		target.x = Random.Range(-rotBound, rotBound);
		target.z = Random.Range(-rotBound, rotBound);
	}
}
