/*
 * Controls the dimension-switch cloud layer: a button with an image and a label, plus four cloud
 * prefabs spawned beneath it. The button invokes MoveToDim by name. That stops the clouds and asks
 * MoveTowerDimension to go up or down depending on IsMoveUp. Hide and Show toggle the button's
 * input, the sprites and the cloud animation together. The first instance to wake becomes
 * Instance, and other code reads its cloud height.
 */
using UnityEngine;

public class CloudLayer : MonoBehaviour
{
	public const int maxCloudNum = 4;

	public	static CloudLayer
		             Instance = null;
	public	bool IsMoveUp
	{
		get		{ return isMoveUp; }
		set		{ isMoveUp = value; }
	}


	private	GameObject[] clouds = new GameObject[maxCloudNum];
	public	UIButton CloudBtn;
	public	tk2dSprite CloudImg;
	public	tk2dSprite CloudLabelBG;
	public	SpriteText CloudLable;
	private bool isMoveUp = true;

	private void Awake()
	{
		// Only the first layer to wake registers, and later ones never replace it.
		if( Instance == null ) { Instance = this; }
	}

	private void Start()
	{
		// The method is found by its name string, so renaming MoveToDim breaks the button
		// silently.
		CloudBtn.scriptWithMethodToInvoke = this;
		CloudBtn.methodToInvoke           = "MoveToDim";
		LoadClouds();
	}
	
	private void LoadClouds()
	{
		for (int i= 0; i < maxCloudNum; ++i) {
			clouds[i] = Instantiate(Resources.Load("Cloud")) as GameObject;
			clouds[i].transform.parent = transform;
			// When the layer is not at local y 0, each clone is moved to the layer's x and its
			// sprite is reset to originPos.
			if (transform.localPosition.y != 0.0f)
			{
				clouds[i].transform.localPosition = new Vector3(transform.localPosition.x, 0.0f, 0.0f);
				clouds[i].GetComponent<CloudActivity>().SetOriginPos();
			}
			if (clouds[i] == null) {
				Debug.LogError("Check prefab again!!");
				return;
			}
			if (clouds[i].GetComponent<CloudActivity>() != null)
				clouds[i].GetComponent<CloudActivity>().Stop();
		}
	}
	
	public void RemoveAll()
	{
		for (int i= 0; i < clouds.Length; ++i) {
			if ( clouds[i] != null )
				Destroy( clouds[i] );
		}
	}
	
	public float GetCloudHeight()
	{
		float height = 0.0f;
		if ( CloudImg != null )
		{
			height = CloudImg.GetMeshHeight();			
		}
		// For example, a mesh height of 2.2 gives 1.0. Elevator uses this value as the base y of
		// upper dimensions.
		return height/2.2f;
	}
	
	
	private void MoveToDim()
	{
		if ( true == isMoveUp )	//need to play all clouds for dim switch
		{
			MoveToNextDim();
		}
		else
		{
			MoveToPrevDim();
		}
	}
	
	private void StopAllClouds()
	{
		// Every slot must hold a cloud with a CloudActivity component, because the loop
		// dereferences each one without checks.
		for (int i= 0; i < clouds.Length; ++i)
		{
			clouds[i].GetComponent<CloudActivity>().Stop();
		}
	}
	
	private void PlayAllClouds()
	{
		for (int i= 0; i < clouds.Length; ++i)
		{
			clouds[i].GetComponent<CloudActivity>().Play();
		}		
	}	
	
	public void MoveToNextDim()
	{
		StopAllClouds();
		MoveTowerDimension.Instance.MoveUpTowerDImension();		
	}
	
	public void MoveToPrevDim()
	{
		StopAllClouds();
		MoveTowerDimension.Instance.MoveDownTowerDImension();
	}
	
	public void Hide(bool isHidden = true)
	{
		// IsHide reads this flag back, so the button's enabled state is the layer's visibility
		// state.
		CloudBtn.controlIsEnabled = !isHidden;
		CloudImg.Hide(isHidden);
		CloudLable.Hide(isHidden);
		CloudLabelBG.Hide(isHidden);
		
		if (clouds != null)
		{
			if (isHidden)
				StopAllClouds();
			else
				PlayAllClouds();
		}
	}
	
	public bool IsHide()
	{
		return !CloudBtn.controlIsEnabled;
	}
	
	public void SetLabel(string message)
	{
		CloudLable.Text = message;
	}
	
	public void Disable()
	{
		CloudImg.color = Color.gray;
		CloudLabelBG.color = Color.gray;
		CloudLable.SetColor(Color.gray);
	}
	
	public void Enable()
	{
		CloudImg.color = Color.white;
		CloudLabelBG.color = Color.white;
		CloudLable.SetColor(Color.white);
	}
	
	public void Show()
	{
		Hide(false);
	}
}
