/*
 * Swings this object back and forth about its Y axis between startAngle and endAngle, turning
 * ladyParent 180 degrees at each reversal.
 */
using UnityEngine;

public class WalkinWoman : MonoBehaviour 
{
    public GameObject ladyParent;
    public float startAngle;
    public float endAngle;
    public float angularVelocity;

    /// <summary>
    /// Starts at -1, so the first swing heads toward startAngle.
    /// </summary>
    int dir = -1;

	// Use this for initialization
	void Start () 
    {
	    
	}
	
	// Update is called once per frame
	void Update () 
    {

        transform.Rotate(0, dir * angularVelocity * Time.deltaTime, 0);
        // eulerAngles.y is reported from 0 to 360.
        float angle = transform.eulerAngles.y;

        if (dir > 0 && angle >= endAngle)
        {
            dir *= -1;
            ladyParent.transform.Rotate(0, 180, 0);
        }
        else if (dir < 0 && angle <= startAngle)
        {
            dir *= -1;
            ladyParent.transform.Rotate(0, 180, 0);
        }
	}
}
