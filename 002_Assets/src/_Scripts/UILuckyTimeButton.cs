/*
 * Shows the lucky-time button with its frame sprite and countdown text, and slides it in or out.
 * On tap it pans the main camera to the entrance and then starts lucky time. Start hides
 * everything, finds the UICamera for layout, and records the resting position and both frame
 * sprite IDs that Production and Blink use. FocusEntrance ends by starting Blink, which flashes
 * the frame while LuckyTimeController reports play.
 */
using UnityEngine;
using System.Collections;

public class UILuckyTimeButton : Layout2D
{
	public AudioClip se;
	private tk2dSprite sprite;
	private UIButton button;
	private SpriteText time;
	private bool isHidden = false;
	private Vector3 basePos = Vector3.zero;
	private int spriteId1 = 0;
	private int spriteId2 = 0;
	private Camera renderCamera;

	public bool IsHidden { get { return this.isHidden; } }

	protected override void Awake()
	{
		base.Awake();
		if( this.sprite == null ) {
			this.sprite = GetComponent<tk2dSprite>();
		}
		if( this.button == null ) {
			this.button = myTransform.Find("Button").GetComponent<UIButton>();
		}
		if( this.time == null ) {
			this.time = myTransform.Find("Time").GetComponent<SpriteText>();
		}
	}

	void Start()
	{
		this.button.Setup(0.43f, 0.12f);
		this.button.scriptWithMethodToInvoke = this;
		this.button.methodToInvoke = "TapButton";
		Hide(true);
		// The first camera named UICamera is used; if none matches, renderCamera stays null.
		foreach( Camera camera in Camera.allCameras ) {
			if( camera != null && camera.name == "UICamera" ) {
				renderCamera = camera;
				break;
			}
		}
		SetPoint(renderCamera);
		this.basePos = myTransform.localPosition;
		this.spriteId1 = this.sprite.GetSpriteIdByName("lTimeFrame1");
		this.spriteId2 = this.sprite.GetSpriteIdByName("lTimeFrame2");
	}

	public void Hide(bool isHidden)
	{
		this.sprite.Hide(isHidden);
		this.button.Hide(isHidden);
		this.time.Hide(isHidden);
		this.isHidden = isHidden;
	}

	void TapButton()
	{
		// A tap starts the focus sequence only when lucky time is not already playing.
		if( LuckyTimeController.Instance != null && !LuckyTimeController.Instance.IsPlay ) {
			StartCoroutine(FocusEntrance());
		}
	}

	public IEnumerator Production(bool isAppearance)
	{
		Vector3 pos = myTransform.localPosition;
		float speed = 0.05f;
		if( isAppearance ) {
			pos.y += 0.12f;
			myTransform.localPosition = pos;
			Hide(false);
			// Appearing starts 0.12 above the resting height and drops 0.05 per frame until below
			// it. For example, +0.12 goes to +0.07, +0.02 and -0.03 over three frames, then the
			// position snaps to basePos.
			while( pos.y >= this.basePos.y ) {
				pos.y -= speed;
				myTransform.localPosition = pos;
				yield return null;
			}
			myTransform.localPosition = this.basePos;
		} else {
			// Disappearing waits half a second, steps upward by 0.05 per frame until past the
			// resting height, then snaps back to basePos and hides.
			yield return new WaitForSeconds(0.5f);
			while( pos.y <= this.basePos.y ) {
				pos.y += speed;
				myTransform.localPosition = pos;
				yield return null;
			}
			myTransform.localPosition = this.basePos;

			Hide(true);
		}
		yield return null;
	}

	/// <summary>
	/// value packs minutes and seconds as the decimal digits MMSS, so 1234 shows "12:34". Values
	/// above 9999 widen the first field: 12345 gives 12, 3, 4, 5 and shows "123:45".
	/// </summary>
	public void UpdateTime(int value)
	{
		if( this.time != null ) {
			int m10 = value / 1000;
			int m01 = (value % 1000) / 100;
			int s10 = (value % 100) / 10;
			int s01 = value % 10;

			this.time.Text = string.Format("{0:D}{1:D}:{2:D}{3:D}", m10, m01, s10, s01);
		}
	}

	public IEnumerator Blink(float blinkTime)
	{
		while( LuckyTimeController.Instance.IsPlay ) {
			// Alternates between the two frame sprites every blinkTime seconds; once play stops,
			// the first frame is restored.
			this.sprite.spriteId = ((this.sprite.spriteId == this.spriteId1) ? this.spriteId2 : this.spriteId1);
			yield return new WaitForSeconds(blinkTime);
		}
		this.sprite.spriteId = this.spriteId1;

		yield return null;
	}

	public IEnumerator FocusEntrance()
	{
		if( Camera.main != null ) {
			// Input stays disabled while the camera eases toward the entrance height, and is
			// re-enabled once the SmoothDamp velocity falls inside ±0.025. A camera already at the
			// target leaves the loop on the first pass, because its velocity stays 0.
			InfMobileInputManager.Instance.Disable();
			float targetY = EntranceController.FocusPosY;
			float yVelocity = 0f;
			float smoothTime = 0.025f;
			Transform trans = Camera.main.transform;
			if( trans != null ) {
				while( true ) {
					Vector3 pos = trans.position;
					pos.y = Mathf.SmoothDamp(pos.y, targetY, ref yVelocity, smoothTime);
					trans.position = pos;
					if( yVelocity > -0.025f && yVelocity < 0.025f ) {
						break;
					}
					yield return null;
				}
			}
			InfMobileInputManager.Instance.Enable();
		}
		if( LuckyTimeController.Instance != null ) {
			// The sound plays only when Play reports success, but Blink starts either way.
			if( LuckyTimeController.Instance.Play() ) {
				BriterenSoundManager.playSe(this.se, 1f, 1f, false, 1);
			}
			StartCoroutine(Blink(0.25f));
		}

		yield return null;
	}

	public void Enable()
	{
		if( this.button != null ) {
			this.button.controlIsEnabled = true;
		}
		if( this.sprite != null ) {
			this.sprite.color = Color.white;
		}
	}

	/// <summary>
	/// Disabling greys the frame and blocks button input; Enable restores white and input.
	/// </summary>
	public void Disable()
	{
		if( this.button != null ) {
			this.button.controlIsEnabled = false;
		}
		if( this.sprite != null ) {
			this.sprite.color = Color.gray;
		}
	}
}
