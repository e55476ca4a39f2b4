/*
 * Base for debug panels: subclasses override the empty DebugDraw to draw GUILayout controls and
 * share a label name and a stored scroll position.
 */
using UnityEngine;

/// <summary>
/// Debug用表示処理.
/// </summary>
public class ZDDebugger : MonoBehaviour
{
    //-------------------------------------------------------------------------
    // メンバ変数
    public string LabelName { get { return this.labelName; } set { this.labelName = value; } }
    protected string labelName = string.Empty;

    protected Vector2 mScrollPosition = new Vector2(0, 0);

    void Awake()
    {
    }

    //-------------------------------------------------------------------------
    /**
	描画.
	*/
    //-------------------------------------------------------------------------
    public virtual void DebugDraw()
    {
    }
}
