/*
 * Keeps one scene-wide instance and builds line objects from the DrawLine prefab. CreatePoints
 * fills a new copy's mesh with the given vertices, colors and line-strip indices and parents it
 * under this manager, and AddLod can then give such an object a LOD group that switches it by
 * on-screen size.
 */
using UnityEngine;

public class LineManager : MonoBehaviour {




    public GameObject DrawLine;
 
    private Mesh Orbitmesh;
    private static LineManager _instance;

    public static LineManager Instance { get { return _instance; } }


    void Awake()
    {
        if (_instance != null && _instance != this)
        {
            Destroy(this.gameObject);
        }
        else
        {
            _instance = this;
        }
    }



    public GameObject CreatePoints(Vector3[] points, int[] indicies, Color[] col)
    {

        GameObject newDrawLine = Instantiate(DrawLine);
        newDrawLine.transform.SetParent(gameObject.transform);


        //Mesh drawing from points
        Orbitmesh = newDrawLine.GetComponent<MeshFilter>().mesh;
        Orbitmesh.vertices = points;
        // Indices list vertex order along the strip; colors needs one entry per vertex.
        Orbitmesh.SetIndices(indicies, MeshTopology.LineStrip, 0, false);
        Orbitmesh.colors = col;

        newDrawLine.GetComponent<MeshFilter>().mesh = Orbitmesh;

        return newDrawLine;
    }


    public void AddLod(GameObject obj)
    {


        // Only the first LOD gets a renderer, using the default LOD layout; a new group's LODs
        // have empty renderer arrays.
        LOD[] orbitLods = obj.AddComponent<LODGroup>().GetLODs();
        orbitLods[0].renderers = new Renderer[] { obj.GetComponent<MeshRenderer>() };
        //Sets them back
        obj.GetComponent<LODGroup>().SetLODs(orbitLods);
        // Bounds are recalculated first, then reference point and size are overridden so switching
        // is judged against a fixed 0.75-unit object at the local origin.
        obj.GetComponent<LODGroup>().RecalculateBounds();
        obj.GetComponent<LODGroup>().localReferencePoint = Vector3.zero;
        obj.GetComponent<LODGroup>().size = .75f;




    }
}
