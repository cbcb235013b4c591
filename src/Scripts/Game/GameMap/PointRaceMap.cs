/*
 * Game map that hands out revive positions at random. Each chosen point is removed for one second,
 * so players who revive close together land at different points.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PointRaceMap : GameMap
{
    [Header("积分赛复活点")]
    public List<Transform> revivePlayerPositions;

    private List<Vector3> revivePositions;

    protected override void Start()
    {
        base.Start();
        InitRevivePlayerPos();
    }

    private void InitRevivePlayerPos()
    {
        revivePositions = new List<Vector3>();
        foreach (var item in revivePlayerPositions)
        {
            revivePositions.Add(item.transform.position);
        }
    }

    public override Vector3 GetRandomRevivePlayerPos()
    {
        var length = revivePositions.Count;
        // When every point is cooling down, the current position of any configured transform is
        // returned. So a 4th revive within a second on a 3-point map may reuse a point.
        if (length == 0)
        {
            return revivePlayerPositions[Random.Range(0, revivePlayerPositions.Count)].position;
        }
        var i = Random.Range(0, length);
        var pos = revivePositions[i];
        revivePositions.RemoveAt(i);
        StartCoroutine(CoolDown());
        return pos;

        IEnumerator CoolDown()
        {
            yield return new WaitForSeconds(1);
            revivePositions.Add(pos);
        }
    }
}
