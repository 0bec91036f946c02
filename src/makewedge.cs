/*
 * Writes integer vertex tables for the rotated copies of a fixed 24-vertex wedge. On Start, each
 * vertex is turned by each child's localRotation, rounded to integers and written as a
 * brace-wrapped C-style text line into a fixed line buffer, headed by the child's name. All lines
 * are then written to arraytext.txt, a path resolved against the working directory.
 */
using UnityEngine;
using System.IO;

public class makewedge : MonoBehaviour
{
    /// <summary>
    /// Six groups of four vertices; the output closes a group after every fourth vertex and the
    /// whole set after the 24th.
    /// </summary>
    Vector3[] vertices = { 
	  new Vector3(1f,1f,0f),
	  new Vector3(1f,0f,0f),
	  new Vector3(0f,1f,0f),
	  new Vector3(0f,0f,0f),

	  new Vector3(1f,1f,0f),
	  new Vector3(1f,0f,1f),
	  new Vector3(0f,1f,0f),
	  new Vector3(0f,0f,1f),

	  new Vector3(1f,1f,0f),
	  new Vector3(1f,0f,1f),
	  new Vector3(1f,1f,0f),
	  new Vector3(1f,0f,0f),

	  new Vector3(0f,1f,0f),
	  new Vector3(0f,0f,1f),
	  new Vector3(0f,1f,0f),
	  new Vector3(0f,0f,0f),

	  new Vector3(1f,1f,0f),
	  new Vector3(1f,1f,0f),
	  new Vector3(0f,1f,0f),
	  new Vector3(0f,1f,0f),

	  new Vector3(1f,0f,1f),
	  new Vector3(1f,0f,0f),
	  new Vector3(0f,0f,1f),
	  new Vector3(0f,0f,0f) };

    void Start()
    {
        // Each child uses 39 lines: a header, one outer "{", six groups of 6 lines and one closing
        // "},". 35000 lines therefore hold 897 children.
        string[] szText = new string[35000];
        int count = 0;
        for (int k = 0; k < transform.childCount; ++k)
        {
            Transform t = transform.GetChild(k);
            szText[count++] = "//////// " + t.name + "////////";
            int nCount = 0;
            foreach (Vector3 v in vertices)
            {
                // For a child turned 90 degrees about y, (1,0,0) becomes (0,0,-1), which is
                // written as "{0,0,-1},".
                Vector3 newv = t.localRotation * v;
                if (nCount % 24 == 0)
                    szText[count++] += "{";
                if (nCount % 4 == 0)
                    szText[count++] += "{";

                // Rounding snaps results such as 0.99999 from the rotation to whole numbers.
                int ix = Mathf.RoundToInt(newv.x);
                int iy = Mathf.RoundToInt(newv.y);
                int iz = Mathf.RoundToInt(newv.z);
                szText[count] = szText[count] + "{";
                szText[count] = szText[count] + ix.ToString();
                szText[count] = szText[count] + ",";
                szText[count] = szText[count] + iy.ToString();
                szText[count] = szText[count] + ",";
                szText[count] = szText[count] + iz.ToString();
                szText[count] = szText[count] + "},";
                ++count;
                if (nCount % 4 == 3)
                    szText[count++] = "},";
                if (nCount % 24 == 23)
                    szText[count++] += "},";
                ++nCount;
            }
        }

        StreamWriter sw = new StreamWriter("arraytext.txt");
        for (int a = 0; a < count; ++a)
        {
            sw.WriteLine(szText[a]);
        }

        sw.Flush();
        sw.Close();

    }
    // Update is called once per frame
    void Update()
    {

    }
}
