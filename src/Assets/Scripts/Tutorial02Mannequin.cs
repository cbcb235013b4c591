/*
 * Subclasses Tutorial01Mannequin without adding members.
 */
using UnityEngine;

public class Tutorial02Mannequin : Tutorial01Mannequin
{
}
