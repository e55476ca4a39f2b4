using UnityEngine;

/// <summary>
/// Very basic sprite mesh.
/// </summary>

public class UISimpleSprite : Layout2D
{
    // Cached variables.
    private Mesh mesh;								// Generated mesh. Triangles + vertex positions.
    private Vector3[] meshVertices;
    private Vector3[] meshNormals;
    private Vector4[] meshTangents;
    private Color[] meshColors;
    private float wMesh;
    private float hMesh;

    /// <summary>
    /// Players can use this color to tint the mesh.
    /// </summary>

    [SerializeField]
    protected Color _color = Color.white;

    /// <summary>
    /// Players can use this scale to scale the mesh.
    /// </summary>

    [SerializeField]
    protected Vector3 _scale = new Vector3(1f, 1f, 1f);
    private Vector2[] uvs = new Vector2[4];
    public int[] indices = new int[] { 0, 3, 1, 2, 3, 0 };

    private Vector3[] _positions = new Vector3[4];
    public UISimpleSprite()
    {
    }

    /// <summary>
    /// Mesh's width. Does not take scale into account.
    /// </summary>

    public float MeshWidth { get { return wMesh; } }

    /// <summary>
    /// Mesh's height. Does not take scale into account.
    /// </summary>

    public float MeshHeight { get { return hMesh; } }

    //
    // Mesh calculation & building functions.
    //

    /// <summary>
    /// Sets the texture and builds the sprite's mesh. Takes anchoring into account.
    /// </summary>

    public void SetTexture(Texture tex, EAnchor anchor = EAnchor.eMiddle_Center)
    {
        renderer.material.mainTexture = tex;

        if (tex != null) {	// Don't waste our time if there's no texture.
            float pixelSize = 0.0020833334f;
            float wDiv2 = tex.width * pixelSize;
            float hDiv2 = tex.height * pixelSize;

            switch (anchor) {
                case EAnchor.eUpper_Left:
                    _positions[0] = new Vector3(0, -hDiv2, 0);
                    _positions[1] = new Vector3(wDiv2, -hDiv2, 0);
                    _positions[2] = new Vector3(0, 0, 0);
                    _positions[3] = new Vector3(wDiv2, 0, 0);
                    break;
                case EAnchor.eUpper_Center:
                    _positions[0] = new Vector3(-wDiv2 / 2, -hDiv2, 0);
                    _positions[1] = new Vector3(wDiv2 / 2, -hDiv2, 0);
                    _positions[2] = new Vector3(-wDiv2 / 2, 0, 0);
                    _positions[3] = new Vector3(wDiv2 / 2, 0, 0);
                    break;
                case EAnchor.eUpper_Right:
                    _positions[0] = new Vector3(-wDiv2, -hDiv2, 0);
                    _positions[1] = new Vector3(0, -hDiv2, 0);
                    _positions[2] = new Vector3(-wDiv2, 0, 0);
                    _positions[3] = new Vector3(0, 0, 0);
                    break;
                case EAnchor.eMiddle_Left:
                    _positions[0] = new Vector3(0, -hDiv2 / 2, 0);
                    _positions[1] = new Vector3(wDiv2, -hDiv2 / 2, 0);
                    _positions[2] = new Vector3(0, hDiv2 / 2, 0);
                    _positions[3] = new Vector3(wDiv2, hDiv2 / 2, 0);
                    break;
                case EAnchor.eMiddle_Center:
                    _positions[0] = new Vector3(-wDiv2 / 2, -hDiv2 / 2, 0);
                    _positions[1] = new Vector3(wDiv2 / 2, -hDiv2 / 2, 0);
                    _positions[2] = new Vector3(-wDiv2 / 2, hDiv2 / 2, 0);
                    _positions[3] = new Vector3(wDiv2 / 2, hDiv2 / 2, 0);
                    break;
                case EAnchor.eMiddle_Right:
                    _positions[0] = new Vector3(-wDiv2, -hDiv2 / 2, 0);
                    _positions[1] = new Vector3(0, -hDiv2 / 2, 0);
                    _positions[2] = new Vector3(-wDiv2, hDiv2 / 2, 0);
                    _positions[3] = new Vector3(0, hDiv2 / 2, 0);
                    break;
                case EAnchor.eLower_Left:
                    _positions[0] = new Vector3(0, 0, 0);
                    _positions[1] = new Vector3(wDiv2, 0, 0);
                    _positions[2] = new Vector3(0, hDiv2, 0);
                    _positions[3] = new Vector3(wDiv2, hDiv2, 0);
                    break;
                case EAnchor.eLower_Center:
                    _positions[0] = new Vector3(-wDiv2 / 2, 0, 0);
                    _positions[1] = new Vector3(wDiv2 / 2, 0, 0);
                    _positions[2] = new Vector3(-wDiv2 / 2, hDiv2, 0);
                    _positions[3] = new Vector3(wDiv2 / 2, hDiv2, 0);
                    break;
                case EAnchor.eLower_Right:
                    _positions[0] = new Vector3(-wDiv2, 0, 0);
                    _positions[1] = new Vector3(0, 0, 0);
                    _positions[2] = new Vector3(-wDiv2, hDiv2, 0);
                    _positions[3] = new Vector3(0, hDiv2, 0);
                    break;
                default:
                    break;
            }

            wMesh = wDiv2;
            hMesh = hDiv2;

            Build();
        }
    }

    protected override void Awake()
    {
        base.Awake();

        mesh = new Mesh();
        GetComponent<MeshFilter>().mesh = mesh;
    }

    /// <summary>
    /// Generate the sprite's mesh.
    /// </summary>

    public void Build()
    {

        meshVertices = new Vector3[GetNumVertices()];
        meshColors = new Color[GetNumVertices()];
        meshNormals = new Vector3[0];
        meshTangents = new Vector4[0];

        SetPositions(meshVertices, meshNormals, meshTangents);
        SetColors(meshColors);

        // Load the UV's, positions, normals, colors, and indices into our mesh.
        if (mesh != null) {
            mesh.Clear();
            mesh.vertices = meshVertices;
            mesh.normals = meshNormals;
            mesh.tangents = meshTangents;
            mesh.colors = meshColors;

            uvs[0] = new Vector2(0, 0);
            uvs[1] = new Vector2(1, 0);
            uvs[2] = new Vector2(0, 1);
            uvs[3] = new Vector2(1, 1);

            mesh.uv = uvs;
            mesh.triangles = indices;
        }
    }

    /// <summary>
    /// Number of vertices this spriteMesh is meant to have.
    /// </summary>

    protected int GetNumVertices() { return 4; }

    /// <summary>
    /// Number of indices this spriteMesh is meant to have.
    /// </summary>

    protected int GetNumIndices() { return 6; }

    /// <summary>
    /// Sets the vertex positions, applying the scale.
    /// </summary>

    protected void SetPositions(Vector3[] positions, Vector3[] normals, Vector4[] tangents)
    {
        int last = GetNumVertices();

        for (int i = 0; i < last; ++i) {
            positions[i].x = _positions[i].x * _scale.x;
            positions[i].y = _positions[i].y * _scale.y;
            positions[i].z = _positions[i].z * _scale.z;
        }
    }

    /// <summary>
    /// Sets the vertex colors to the tint color.
    /// </summary>

    protected void SetColors(Color[] dest)
    {
        Color c = _color;

        for (int i = 0, imax = GetNumVertices(); i < imax; ++i) {
            dest[i] = c;
        }
    }
    public void Hide(bool isHidden)
    {
        renderer.enabled = !isHidden;
    }

    void OnDestroy()
    {
        if (mesh != null)
        {
            DestroyImmediate(mesh);
        }
    }

}
