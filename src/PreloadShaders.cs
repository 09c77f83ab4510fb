/*
 * Builds one small quad mesh in Awake and shares it across child objects, one for each listed
 * shader name that Shader.Find resolves, each drawing the mesh with a new material of that shader.
 * Names that fail to resolve are logged as errors and skipped, so the rest still load.
 */
using UnityEngine;
using System.Collections.Generic;


public class PreloadShaders : MonoBehaviour
{
    // this is a list of shaders that we want to preload at start here.

    public List<string> shaders;

    // Here we create a rectangle with two facing sides and give each listed shader
    // its own object drawing it, so the shader is loaded up front.

    private void Awake()
    {
        // This single mesh instance is assigned to every spawned child, so any change to it shows
        // on all of them.
        Mesh mesh = new Mesh();        
        mesh.name = "generated rectangle";
        // Eight corners span -1 to 1 in x and y, in two sets of four at z = +0.01 and z = -0.01,
        // each set with matching UVs from (0,0) to (1,1).
        mesh.vertices = new Vector3[] {
            new Vector3(-1, -1, .01f),
            new Vector3(-1, 1, .01f),
            new Vector3( 1, 1, .01f),
            new Vector3( 1, -1, .01f),
            new Vector3(-1, -1, -.01f),
            new Vector3(-1, 1, -.01f),
            new Vector3( 1, 1, -.01f),
            new Vector3( 1, -1, -.01f)
        };
        mesh.uv = new Vector2[] {
            new Vector2 (0, 0),
            new Vector2 (0, 1),
            new Vector2(1, 1),
            new Vector2 (1, 0),
            new Vector2 (0, 0),
            new Vector2 (0, 1),
            new Vector2(1, 1),
            new Vector2 (1, 0)
        };
        // The first two triangles wind 0-1-2 and 2-3-0, and the last two reuse corners 0 to 3 in
        // reverse winding, so the quad shows from both sides.
        mesh.triangles = new int[] { 
            0, 1, 2, 
            2, 3, 0,
            0, 2, 1, 
            2, 0, 3
        };
        mesh.RecalculateNormals();
        mesh.RecalculateBounds();
        
        for( int i = 0 ; i < shaders.Count ; i ++ )
        {
            // Shader.Find returns null when no shader of that name is available, which the branch
            // below reports.
            Shader shader = Shader.Find(shaders[i]);
            
            if( shader == null )
            {
                Debug.LogError("Can not Find Shader " + shaders[i]);
            }
            else                    
            {
                GameObject go = new GameObject( shader.name );            
                MeshFilter mf = go.AddComponent<MeshFilter>();
                mf.mesh = mesh;            
                Material mat = new Material(shader);            
                MeshRenderer mr = go.AddComponent<MeshRenderer>();            
                mr.material = mat;            
                                        
                // Every child sits at this object's origin with unit scale, so all quads overlap
                // in one spot and go away with this object.
                go.transform.parent = transform;
                go.transform.localPosition = Vector3.zero;
                go.transform.localScale = Vector3.one;                
            }
        }
    }
}
