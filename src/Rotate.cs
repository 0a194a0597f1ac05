/*
 * Spins the object by adding RotateDir degrees per second to each Euler angle, in edit mode too.
 */
using UnityEngine;

[ExecuteInEditMode]
public class Rotate : MonoBehaviour
{
	public Vector3 RotateDir;
	
	void Update ()
	{
		this.gameObject.transform.eulerAngles = new Vector3(this.gameObject.transform.eulerAngles.x + RotateDir.x * Time.deltaTime, this.gameObject.transform.eulerAngles.y + RotateDir.y * Time.deltaTime, this.gameObject.transform.eulerAngles.z + RotateDir.z * Time.deltaTime);
	}
}
