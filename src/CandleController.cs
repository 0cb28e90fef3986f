/*
 * At random intervals between the minimum and maximum times, relights the previously dimmed flame
 * and then turns off at most one randomly chosen flame, sometimes none.
 */
using UnityEngine;
using System.Collections.Generic;

public class CandleController : MonoBehaviour 
{
	public List<GameObject> flames;

	private float timer = 0.0f;
	private	float changeTime = 0.0f;
	
	public float minChangeTime = 3.0f;
	public float maxChangeTime = 15.0f;

	/// <summary>
	/// A value of -1 means no flame is currently off.
	/// </summary>
	private int lastCandle = -1;

	// Use this for initialization
	void Start () 
	{
		changeTime = Random.Range(minChangeTime, maxChangeTime);
	}
	
	// Update is called once per frame
	void Update () 
	{
		timer += Time.deltaTime;
		if(timer > changeTime)
		{
			if(lastCandle >=0)
				flames[lastCandle].SetActive(true);
			
			// The int upper bound is exclusive, so with 3 flames this gives 0 to 3, and a 3 leaves
			// every flame lit this round.
			int lightOff = Random.Range(0, flames.Count + 1);
			
			if(lightOff < flames.Count)
			{
				flames[lightOff].SetActive(false);
				lastCandle = lightOff;
			}
			else
			{
				lastCandle = -1;
			}
			
			timer = 0.0f;
			changeTime = Random.Range(minChangeTime, maxChangeTime);
		}
	}
}
