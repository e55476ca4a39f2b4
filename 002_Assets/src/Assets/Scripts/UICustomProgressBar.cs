// The game's own progress bar of the raid skill buttons: EZ GUI's UIProgressBar (its Value and Hide) under the game's name.
public class UICustomProgressBar : UIProgressBar
{
}
