/*
 * Plain serializable record that pairs a floor ID string with an integer value.
 */
using System;

[Serializable]
public class TutorialFloorData
{
    public string floorId;
    public int num;
}
