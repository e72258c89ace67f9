/*
 * Draws a pie-shaped mesh covering percent of a circle split into splitPiece slices, and rebuilds
 * it only when the number of slices shown changes. Because percentPrev starts at 0, a nonzero
 * starting percent builds the mesh on the first Update.
 */
using System.Collections.Generic;
using UnityEngine;

public class TimerVertices : MonoBehaviour
{
    public int splitPiece = 36; // pieces to split a circle
    public float percent = 100f; // use as param to adjust vertices count
    private Mesh mesh;
    private float percentPrev = 0f;

    private void Start()
    {
        this.mesh = this.gameObject.AddComponent<MeshFilter>().mesh;    
    }

    private void Update()
    {
        float eachAngle = 360f / splitPiece;
        percent = Mathf.Clamp(percent, 0f, 100f);
        // With 36 pieces, each slice spans 10°. So 25 percent gives ceil(9) = 9 slices, and 26
        // percent gives ceil(9.36) = 10.
        int newPart = Mathf.CeilToInt(360 * percent / 100f / eachAngle); // new parts
        int previouslyPart = Mathf.CeilToInt(360 * percentPrev / 100f / eachAngle); // previous parts

        if (newPart != previouslyPart)
        {
            mesh.Clear();
            List<Vector3> vertices = new List<Vector3>();
            List<Vector2> uv = new List<Vector2>();
            List<int> triangles = new List<int>();

            // center point
            vertices.Add(Vector3.zero);
            uv.Add(Vector2.zero);

            // Slice 0 ends at the top (90°), and each later slice sits one step further clockwise.
            // Each slice adds its own two rim vertices, giving 1+2n vertices and n triangles
            // fanned from the centre. The UVs reuse the vertices' x and y.
            for (int i = 0; i < newPart; i++)
            {
                Vector3 start = new Vector3(Mathf.Cos(Mathf.Deg2Rad * ((splitPiece - i - 1) * eachAngle + 90)), Mathf.Sin(Mathf.Deg2Rad * ((splitPiece - i - 1) * eachAngle + 90)), 0);
                Vector3 end = new Vector3(Mathf.Cos(Mathf.Deg2Rad * ((splitPiece - i) * eachAngle + 90)), Mathf.Sin(Mathf.Deg2Rad * ((splitPiece - i) * eachAngle + 90)), 0);

                vertices.Add(start);
                vertices.Add(end);

                uv.Add(start);
                uv.Add(end);

                triangles.Add(0);
                triangles.Add(vertices.Count - 2);
                triangles.Add(vertices.Count - 1);
            }

            mesh.vertices = vertices.ToArray();
            mesh.uv = uv.ToArray();
            mesh.triangles = triangles.ToArray();
        }


        this.percentPrev = percent;
    }
}
