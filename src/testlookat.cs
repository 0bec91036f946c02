/*
 * Sends the object's local-to-world matrix to the native CBSetMatrixTest on Start. Each Update
 * then calls MoveFuc, which moves the object along m_vDir at Speed units per second while m_bMove
 * is true.
 */
using UnityEngine;
using System.Runtime.InteropServices;

public class testlookat : MonoBehaviour {

	public float Speed = 0.5f;

    public GameObject g_TargetA = null;
    public GameObject g_TargetB = null;
	private bool		m_bMove;


    [DllImport("CWExport")]
    private static extern void CBFoward(ref Vector3 vDir);
    [DllImport("CWExport")]
    private static extern void CBSetMatrixTest(ref Matrix4x4 mat);
    [DllImport("CWExport")]
    private static extern void CBGetMatrixTest(ref Matrix4x4 mat);
    [DllImport("CWExport")]
    private static extern void CBLookAt(Vector3 vPos);
    [DllImport("CWExport")]
    private static extern void CBGetRotateTest(ref Quaternion qv);
    [DllImport("CWExport")]
    private static extern void CBSetRotateTest(Quaternion qv);
    [DllImport("CWExport")]
    private static extern void CBTestMat(Vector3 vPos, ref Matrix4x4 mat);

    Matrix4x4 matrix = new Matrix4x4();
	Vector3 m_vDir = new Vector3();

	// Use this for initialization
	void Start () {
        matrix = transform.localToWorldMatrix;
        CBSetMatrixTest(ref matrix);
    }

	void MoveFuc() {
		if (m_bMove == false) {
			return;
		}

		Vector3 p = transform.position;
		// Scaling by deltaTime makes the step frame-rate independent: with direction (0,0,1),
		// speed 0.5 and a 0.02 s frame, the object moves 0.01 units.
		p += m_vDir * Time.deltaTime * Speed;
		transform.position = p;
	}

	void OnGUI () {
	}
	// Update is called once per frame
	void Update () {
        
        MoveFuc();	
	}
}
