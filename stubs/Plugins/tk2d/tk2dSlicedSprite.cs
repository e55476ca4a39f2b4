// Stand-in for 2D Toolkit's tk2dSlicedSprite: a nine-sliced sprite; its state lives in tk2dBaseSprite.
public class tk2dSlicedSprite : tk2dBaseSprite
{
}
