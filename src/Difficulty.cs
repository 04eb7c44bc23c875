/*
 * Three difficulty levels, Simple, Medium and Troubles, valued 0 to 2.
 */
using UnityEngine;

public enum Difficulty
{
    Simple,
    Medium,
    Troubles
}
