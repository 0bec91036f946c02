/*
 * Declares an empty CWBehaviour subclass with no fields or methods of its own.
 */
using UnityEngine;
using CyraLio;

public class CWWorldList : CWBehaviour {
}
