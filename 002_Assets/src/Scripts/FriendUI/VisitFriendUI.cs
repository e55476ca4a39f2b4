using UnityEngine;
using GameTable;

public class VisitFriendUI : MonoBehaviour
{
}
