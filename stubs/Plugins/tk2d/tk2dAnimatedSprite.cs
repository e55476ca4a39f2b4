// Stand-in for 2D Toolkit's tk2dAnimatedSprite: remembers whether its clip plays; no frames are stepped.
public class tk2dAnimatedSprite : tk2dSprite
{
	public bool Playing { get; private set; }

	public void Play()
	{
		Playing = true;
	}

	public void Stop()
	{
		Playing = false;
	}
}
