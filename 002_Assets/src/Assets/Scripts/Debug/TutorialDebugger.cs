/*
 * Lists every entry from TutorialLibrary in a 300×300 scroll view, each as a button labelled with
 * its key and end flag. Clicking an entry toggles that tutorial between finished and reset. Two
 * buttons below finish or reset all tutorials at once. The base class's mScrollPosition carries
 * the scroll offset from one draw to the next.
 */
using UnityEngine;

/// <summary>
/// Debug用表示処理.
/// </summary>
public class TutorialDebugger : ZDDebugger
{
    //-------------------------------------------------------------------------
    // メンバ関数

    /// <summary>
    /// コンストラクタ
    /// </summary>
    public TutorialDebugger()
    {
    }

    //-------------------------------------------------------------------------
    /**
	描画.
	*/
    //-------------------------------------------------------------------------
    public override void DebugDraw()
    {
        mScrollPosition = GUILayout.BeginScrollView(mScrollPosition, GUILayout.Width(300), GUILayout.Height(300));

        int tutorialCount = TutorialLibrary.Count;
        for (int i = 0; i < tutorialCount; i++)
        {
            TutorialData data = TutorialLibrary.GetData(i);
            // Null library entries are skipped, so gaps do not stop the list.
            if (data == null)
            {
                continue;
            }

            // End flags are looked up by data.Id, not by the loop index i.
            if (GUILayout.Button(string.Format("{0:S}: {1:D}", data.DataKey, TutorialManager.EndFlags[data.Id]), GUILayout.Height(25)))
            {
                if (TutorialManager.IsFinish(data.Id))
                {
                    TutorialManager.ResetFlag(data);
                }
                else
                {
                    TutorialManager.Finish(data);
                }
            }
        }

        GUILayout.EndScrollView();

        // 全チュートリエル終了
        if (GUILayout.Button("Tutorial Finish", GUILayout.Width(300), GUILayout.Height(50)))
        {
            TutorialManager.AllFinish();
        }

        if (GUILayout.Button("Tutorial Reset", GUILayout.Width(300), GUILayout.Height(50)))
        {
            TutorialManager.AllReset();
        }

    }
}
