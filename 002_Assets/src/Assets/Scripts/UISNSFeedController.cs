/*
 * Declares a UISubController subtype that adds no members.
 */
using UnityEngine;

public class UISNSFeedController : UISubController 
{
}
