/*
 * Drives a named float property on a material from an animation curve over time, in edit mode as
 * well as in play.
 */
using UnityEngine;

[ExecuteInEditMode]
public class _2DC_ShaderLerpDemo : MonoBehaviour {

    public Material mat;
    public string variable;
    public float Mul=1;
    public float Speed = 1f;
    public AnimationCurve anm;

    // Use this for initialization
    void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
	    if (this.mat!=null)
	    {
	        // The curve is read at Time.time times Speed and scaled by Mul; with Speed at 2, at
	        // 1.5 seconds it is read at 3.
	        this.mat.SetFloat(this.variable,this.anm.Evaluate(Time.time*this.Speed)*Mul);
	    }
	}
}
