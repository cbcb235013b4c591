/*
 * Empty SceneObject subclass; every behaviour comes from SceneObject.
 */
using UnityEngine;

public class MarathonTargetArea : SceneObject
{
    
}
