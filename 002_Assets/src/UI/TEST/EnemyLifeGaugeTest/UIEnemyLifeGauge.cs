/*
 * Draws a life gauge in which the front bar shows the current value and a background bar trails
 * behind it. The Volume setter snaps the background to the bar's old scale before setting the new
 * one, and Update then shrinks the background toward the bar frame by frame.
 */
using UnityEngine;

public class UIEnemyLifeGauge : MonoBehaviour {

    public Transform barTransform;
    public Transform barBgTransform;
    
    private Transform trans;

    public Transform Trans { get { return trans; } }

	void Awake() {
        trans = this.transform;
	}

    void Start()
    {
    
    }

    void Update()
    {
        // Each frame the background shrinks by 10% of the gap, but by at least 0.02, and never
        // below the bar. For example, with a background of 1.0 and a bar of 0.5, the step is 0.05
        // and the background becomes 0.95.
        float a = barBgTransform.localScale.x - barTransform.localScale.x;
        float toScaleX = Mathf.Max(barTransform.localScale.x, barBgTransform.localScale.x - Mathf.Max(0.1f * a, 0.02f));
        barBgTransform.localScale = new Vector3(toScaleX, 1f, 1f);
    }

    public void InitSetting()
    {
        if (barTransform != null)
            barTransform.localScale = Vector3.one;
        if (barBgTransform != null)
            barBgTransform.localScale = Vector3.one;
    }

    public bool Disp { set { gameObject.SetActiveRecursively(value); } }

    public float Volume {
        set {
            barBgTransform.localScale = barTransform.localScale;
            barTransform.localScale = new Vector3(value, 1f, 1f);
        }
    }
}
