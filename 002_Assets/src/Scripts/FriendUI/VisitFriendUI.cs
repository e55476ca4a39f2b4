/*
 * Declares an empty component with no fields or behaviour.
 */
using UnityEngine;
using GameTables;

public class VisitFriendUI : MonoBehaviour
{
}
