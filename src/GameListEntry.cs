/*
 * Empty component base class; GameList finds grid rows by this type.
 */
using UnityEngine;

public class GameListEntry : MonoBehaviour
{
}
