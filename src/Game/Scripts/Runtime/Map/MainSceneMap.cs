/*
 * Holds a scene map's spawn point transform for other code to read.
 */
using UnityEngine;

public class MainSceneMap : MonoBehaviour
{
    public Transform spawnPoint;
}
