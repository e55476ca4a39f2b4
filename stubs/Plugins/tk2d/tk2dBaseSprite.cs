// Stand-in for 2D Toolkit's tk2dBaseSprite with this game's Hide/IsHidden/GetMeshSize/GetMeshHeight additions: holds the sprite's state; nothing is drawn.
// With no art, the mesh size at scale one is meshWidth/meshHeight, set by a prefab description or the scene's maker (0 if unset).
using UnityEngine;

public abstract class tk2dBaseSprite : MonoBehaviour
{
	public tk2dSpriteCollectionData collection;
	public int spriteId;
	public Color color = Color.white;
	public Vector3 scale = Vector3.one;
	public float meshWidth;
	public float meshHeight;
	public BoxCollider boxCollider;

	[SerializeField] private bool hidden;

	void Awake()
	{
		if (boxCollider == null)
		{
			boxCollider = GetComponent<BoxCollider>();
		}
	}

	public void Hide(bool hide)
	{
		hidden = hide;
	}

	public bool IsHidden()
	{
		return hidden;
	}

	public int GetSpriteIdByName(string name)
	{
		if (collection == null)
		{
			collection = new tk2dSpriteCollectionData();
		}
		return collection.GetSpriteIdByName(name);
	}

	public void SwitchCollectionAndSprite(tk2dSpriteCollectionData newCollection, int newSpriteId)
	{
		collection = newCollection;
		spriteId = newSpriteId;
	}

	public void GetMeshSize(ref float width, ref float height)
	{
		width = meshWidth * scale.x;
		height = meshHeight * scale.y;
	}

	public float GetMeshHeight()
	{
		return meshHeight * scale.y;
	}
}
