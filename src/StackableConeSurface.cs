/*
 * Reuses stackable food surface behavior unchanged and adds no members.
 */
using UnityEngine;

public class StackableConeSurface : StackableFoodSurface
{
}
