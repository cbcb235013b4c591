/*
 * Tutorial01Mannequin exposing its Rigidbody so explosions can push it with impulses.
 */
using UnityEngine;
using Utils;

public class Tutorial03Mannequin : Tutorial01Mannequin
{
    [HideInSubClassAttribute]
    public Rigidbody body;
}
