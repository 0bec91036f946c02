/*
 * The tip message panel of the practice map; it is shown by activating its object.
 */
using UnityEngine;

public class CWTipMessage : MonoBehaviour
{
}
