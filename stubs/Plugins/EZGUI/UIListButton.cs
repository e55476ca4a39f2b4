// Stand-in for EZ GUI's UIListButton and UIListItem: a button held by a UIScrollList; a tap selects it in its list.
public class UIListButton : UIButton
{
	public int Index { get; internal set; }
	public UIScrollList List { get; internal set; }

	protected override void Activated()
	{
		if (List != null)
		{
			List.SetSelectedItem(Index);
		}
		base.Activated();
		if (List != null)
		{
			List.ItemSelected();
		}
	}
}

public class UIListItem : UIListButton
{
}
