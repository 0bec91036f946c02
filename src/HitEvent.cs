/*
 * Put on the weapon cube of the hero's model: marks the part whose collider takes the hits.
 */
using UnityEngine;

public class HitEvent : MonoBehaviour
{
}
